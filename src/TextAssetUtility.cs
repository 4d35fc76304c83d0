/*
 * Opens the game's text data by resource path: OpenStream gives the text asset's bytes as a
 * stream, OpenAsset reads a JSON text asset into an object.
 */
using System.IO;
using UnityEngine;

public static class TextAssetUtility
{
    public static Stream OpenStream(string path)
    {
        var asset = AB.AssetBundleManager.LoadAsset<TextAsset>(path);
        if (asset == null)
        {
            Debug.LogError("[TextAssetUtility] " + path + " がありません");
            return new MemoryStream();
        }
        return new MemoryStream(asset.bytes);
    }

    public static T OpenAsset<T>(string path)
    {
        var asset = AB.AssetBundleManager.LoadAsset<TextAsset>(path);
        if (asset == null)
        {
            Debug.LogError("[TextAssetUtility] " + path + " がありません");
            return default(T);
        }
        return JsonUtility.FromJson<T>(asset.text);
    }
}
