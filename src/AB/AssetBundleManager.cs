/*
 * The game's asset access. Assets are loaded by resource path (Resources); a downloaded content
 * bundle is a file named after its product ID in the AssetBundles folder of the save storage.
 */
using System.IO;
using UnityEngine;

namespace AB
{
    public static class AssetBundleManager
    {
        /// <summary>
        /// ダウンロードしたバンドルの保存先
        /// </summary>
        public static string BundlePath
        {
            get { return Path.Combine(Application.persistentDataPath, "AssetBundles"); }
        }

        public static Object LoadAsset(string path)
        {
            return Resources.Load(path);
        }

        public static T LoadAsset<T>(string path) where T : Object
        {
            return Resources.Load<T>(path);
        }

        public static T[] LoadAllAsset<T>(string path) where T : Object
        {
            return Resources.LoadAll<T>(path);
        }

        public static bool IsExistBundle(string name)
        {
            return !string.IsNullOrEmpty(name) && File.Exists(Path.Combine(BundlePath, name));
        }
    }
}
