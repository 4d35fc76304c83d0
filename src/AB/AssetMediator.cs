/*
 * The list of resources the loaders preload: animation clips, UI and NPC textures and each
 * character's textures, read from Data/ResourceList (JSON) once and kept until ResetResourceList.
 */
using System;
using System.Collections.Generic;

namespace AB
{
    public static class AssetMediator
    {
        [Serializable]
        public class ResourceList
        {
            public List<string> AnimList = new List<string>();
            public List<string> UITexList = new List<string>();
            public List<string> NpcTexList = new List<string>();
            public List<string> HarutoTexList = new List<string>();
            public List<string> AoiTexList = new List<string>();
        }

        const string ResourceListPath = "Data/ResourceList";

        static ResourceList _ResourceList;

        public static ResourceList GetResourceList()
        {
            if (_ResourceList == null)
            {
                _ResourceList = TextAssetUtility.OpenAsset<ResourceList>(ResourceListPath) ?? new ResourceList();
            }
            return _ResourceList;
        }

        public static List<string> GetResourceTexList(UIDef.Chara chara)
        {
            var list = GetResourceList();
            return chara == UIDef.Chara.Aoi ? list.AoiTexList : list.HarutoTexList;
        }

        /// <summary>
        /// ダウンロード後に一覧を読み直す
        /// </summary>
        public static void ResetResourceList()
        {
            _ResourceList = null;
        }
    }
}
