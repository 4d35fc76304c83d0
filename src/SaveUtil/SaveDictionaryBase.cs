/*
 * Maps each save record type to its SaveSet; subclasses fill Dict by overriding Init, which both
 * constructors call, and register through Add, where a repeated type replaces the earlier set.
 */
using System;
using System.Collections.Generic;
using Preference;
using UnityEngine;

namespace SaveUtil
{
    public class SaveDictionaryBase
    {
        public const string CHARA_DELIMITER = "_";

        public System.Collections.Generic.Dictionary<System.Type, SaveSet> Dict = new System.Collections.Generic.Dictionary<System.Type, SaveSet>();

        public SaveDictionaryBase()
        {
            Init();
        }

        public SaveDictionaryBase(string characterName)
        {
            Init(characterName);
        }

        protected virtual void Init(string name = "")
        {

        }

        /// <summary>
        /// キャラ名をセーブファイル用の保存フォルダ名へ変換
        /// </summary>
        public static string GetSaveFolderPath(string name)
        {
            string saveFolderName = string.Empty;
            // A name such as "Abc" gives the prefix "Abc_"; a null or empty name gives an empty
            // prefix.
            if (!string.IsNullOrEmpty(name))
            {
                saveFolderName = name + CHARA_DELIMITER;
            }
            return saveFolderName;
        }

        protected void Add(System.Type key, SaveSet set)
        {
            Dict.AddOrUpdate(key, set);
        }
    }
}
