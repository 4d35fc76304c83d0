/*
 * The characters under the names the messenger's log menu uses for them.
 */

public static class CharacterMan
{
    /// <summary>
    /// キャラクターの種類 (UIDef.Chara の別名)
    /// </summary>
    public static class CharacterType
    {
        public const UIDef.Chara Oniyama = UIDef.Chara.Haruto;
    }
}
