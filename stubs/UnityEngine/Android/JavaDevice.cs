// Stand-in for the Java classes of Android and of Unity's player that the game reaches (not their
// code): the player's current activity, the device's SDK level, files and folders, runtime
// permissions. Names are the Java ones, so that the bridge finds them by name. The device runs
// Android 9; the app is installed with its expansion file and holds the storage permission.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Android
{
    /// <summary>com.unity3d.player.UnityPlayer.</summary>
    public static class UnityPlayer
    {
        static Activity _Activity;

        /// <summary>The running activity, of the class that Host.MainActivity names.</summary>
        public static Activity currentActivity
        {
            get
            {
                if (_Activity == null) _Activity = (Activity)JavaVM.New(JavaVM.FindClass(JavaVM.MainActivity), new object[0]);
                return _Activity;
            }
        }

        internal static void Reset() { _Activity = null; }
    }

    /// <summary>android.os.Build$VERSION.</summary>
    public static class BuildVersion
    {
        /// <summary>Android 9, as SystemInfo.operatingSystem reports.</summary>
        public static readonly int SDK_INT = 28;
    }

    /// <summary>java.io.File.</summary>
    public class JavaFile
    {
        readonly string _Path;
        public JavaFile(string path) { _Path = path; }
        public string getPath() { return _Path; }
        public string getAbsolutePath() { return Path.GetFullPath(_Path); }
    }

    /// <summary>android.content.ContextWrapper: the app's folders, under Application.persistentDataPath.</summary>
    public class ContextWrapper
    {
        /// <summary>The version code of the installed app, which names its expansion file.</summary>
        const int VersionCode = 1;

        public string getPackageName() { return Application.identifier; }

        public JavaFile getFilesDir() { return new JavaFile(Application.persistentDataPath); }

        /// <summary>The expansion files' folder, holding the main expansion file that the store installed with the app.</summary>
        public JavaFile getObbDir()
        {
            var dir = Path.Combine(Application.persistentDataPath, "Android", "obb", getPackageName());
            var main = Path.Combine(dir, "main." + VersionCode + "." + getPackageName() + ".obb");
            Directory.CreateDirectory(dir);
            if (!File.Exists(main)) File.WriteAllBytes(main, new byte[0]);
            return new JavaFile(dir);
        }
    }

    /// <summary>android.app.Activity (the player's UnityPlayerActivity): runtime permissions.</summary>
    public class Activity : ContextWrapper
    {
        public const int PERMISSION_GRANTED = 0;
        public const int PERMISSION_DENIED = -1;

        readonly HashSet<string> _Granted = new HashSet<string> { "android.permission.READ_EXTERNAL_STORAGE", "android.permission.WRITE_EXTERNAL_STORAGE" };

        public int checkSelfPermission(string permission) { return _Granted.Contains(permission) ? PERMISSION_GRANTED : PERMISSION_DENIED; }

        /// <summary>The player answers the system's permission dialog by allowing.</summary>
        public void requestPermissions(string[] permissions, int requestCode)
        {
            foreach (var p in permissions) _Granted.Add(p);
        }
    }
}
