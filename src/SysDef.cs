/*
 * System-wide definitions: how a change into the game starts, and the scenario's saved state.
 */
public static class SysDef
{
    /// <summary>
    /// ゲーム開始の種類
    /// </summary>
    public enum InGameStartState
    {
        NONE,
        NEW_GAME,
        CONTINUE,
    }

    /// <summary>
    /// シナリオの状態
    /// </summary>
    public enum ScenarioState
    {
        None,
    }
}
