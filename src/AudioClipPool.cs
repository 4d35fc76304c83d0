/*
 * Caches sound clips by name. LoadClipSE replaces the whole SE set: it unloads the old clips,
 * loads each name from the asset bundles, then rebuilds a name-to-position index. Split BGM clips
 * are added one at a time, and the index is rebuilt after each add. Lookups go through these index
 * dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;

// AssetBundleを使ったアセットローダー
public class AudioClipPool : Singleton<AudioClipPool>
{
    List<AudioClip> _SELoadCache = new List<AudioClip>();
    Dictionary<string, int> _SECacheIndex = new Dictionary<string, int>();
    List<AudioClip> _SplitBGMLoadCache = new List<AudioClip>();
    Dictionary<string, int> _SplitBGMCacheIndex = new Dictionary<string, int>();

    public void LoadClipSE(string[] seFileNames)
    {
        // Old clips are unloaded before loading, so clips fetched earlier from this pool no longer
        // hold their data.
        CacheClear(ref _SELoadCache);

        for (int i = 0, Max = seFileNames.Length; i < Max; ++i)
        {
            LoadAndCacheSE(seFileNames[i]);
        }

        // Built after all loads; names that failed to load are missing, so GetSEClip logs an error
        // and returns null for them.
        CreateIndexSE();
    }

    public bool IsExistSE(string fileName)
    {
        return _SELoadCache.Exists(c => c.name == fileName);
    }

    public AudioClip GetSEClip(string fileName)
    {
        if (!_SECacheIndex.ContainsKey(fileName))
        {
            Debug.LogError("キャッシュが見つかりませんでした。");
            return null;
        }
        return _SELoadCache[_SECacheIndex[fileName]];
    }

    void CacheClear(ref List<AudioClip> cache)
    {
        foreach (AudioClip c in cache)
        {
            if (c != null)
            {
                Resources.UnloadAsset(c);
            }
        }
        cache.Clear();
    }

    void LoadAndCacheSE(string seName)
    {
        // Skips names already loaded in this call by comparing clip names, which matches only when
        // a clip is named like its file.
        if (IsExistSE(seName)) { return;}

        AudioClip aClip = AB.AssetBundleManager.LoadAsset<AudioClip>("Sound/SE/" + seName);
        if (aClip == null)
        {
            Debug.LogError("読み込み失敗 " + "Sound/SE/" + seName);
            return;
        }
        _SELoadCache.Add(aClip);
    }

    void CreateIndexSE()
    {
        _SECacheIndex = new Dictionary<string, int>();
        for (int i = 0; i < _SELoadCache.Count; i++)
        {
            _SECacheIndex.Add(_SELoadCache[i].name, i);
        }
    }

    public bool IsCachedBGM(string name)
    {
        return _SplitBGMCacheIndex.ContainsKey(name);
    }

    public AudioClip GetBGM(string name)
    {
        // An unknown name throws KeyNotFoundException, so check IsCachedBGM first.
        return _SplitBGMLoadCache[_SplitBGMCacheIndex[name]];
    }

    public void AddBGM(AudioClip bgmclip)
    {
        if (IsCachedBGM(bgmclip.name))
        {
            // A clip with a cached name is not appended; the error is logged.
            Debug.LogError("分割ＢＧＭキャッシュ登録　すでにあるかも！");
            return;
        }
        _SplitBGMLoadCache.Add(bgmclip);
        CreateIndexBGM();
    }

    void CreateIndexBGM()
    {
        _SplitBGMCacheIndex = new Dictionary<string, int>();
        for (int i = 0; i < _SplitBGMLoadCache.Count; i++)
        {
            _SplitBGMCacheIndex.Add(_SplitBGMLoadCache[i].name, i);
        }
    }
}
