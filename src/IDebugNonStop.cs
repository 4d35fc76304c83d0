/*
 * Marks debug components and objects that keep running while the game is paused: PauseManager
 * leaves every INonPause alone.
 */

/// <summary>
/// デバッグ用　ポーズで止めない
/// </summary>
public interface IDebugNonStop : INonPause
{
}
