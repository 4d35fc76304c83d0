// The start program's part of the Android stand-in: the game's own Java classes (named by the game's
// constants) are registered to the stand-ins in stubs/, and the game's activity is the one the player runs.
using NativePlugin;
using NativePlugin.Cloud;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class JavaSide
{
    public static void Register()
    {
        Host.RegisterJavaClass(NativeGooglePlay.GameHelperPackage, typeof(GameHelper));
        Host.RegisterJavaClass(ACSDefine.SaveGame, typeof(SavedGames));
        Host.RegisterJavaClass(ACSDefine.OverrideActivity, typeof(SignInActivity));
        Host.MainActivity = ACSDefine.OverrideActivity;
    }
}
