/*
 * Loads a comma-separated key table on the first getKey call, once only, into a dictionary that
 * holds only the column for the language current at that moment, and answers lookups from it. The
 * static GetKey does the reverse lookup, value to key, on any dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// ディクショナリに置換用ID(string)、置換される文字(string)を格納
/// 置換用IDからDictionaryのValueを取得する
/// 有効な文字列は、カンマ区切りのテキストファイルから読み込み
/// </summary>
public class localization : InitSingleton<localization>
{
	public string mResult;
	private Dictionary<string,string> TextDataListIdx;
	public class cKey
	{
		public string mKeyName;

		public string JPN;
		public string CHT;
		public string CHS;
		public string ENG;
	};

	public enum mLanguage {
		JPN,
		CHT,
		CHS,
		ENG,
	};

	/// <summary>
	/// SetDatData reads this only while it builds the table, so changing it later does not rebuild
	/// the table.
	/// </summary>
	public static mLanguage mNowLanguage = mLanguage.CHT;

	public static string ResDataPath = "Assets/The Lock/Resources/Data/";

	public static string path = "Data/51Ctc/Ctc_key_info";

	private static readonly localization instance = new localization();

	public mLanguage getNowLang()
	{
		return mNowLanguage;
	}

	public static localization GetInstance()
	{
		return instance;
	}

	public string getKey( string mkey  )
	{
		if ( TextDataListIdx == null) {
			SetDatData();
		}
		string Value;
		if ( TextDataListIdx.TryGetValue ( mkey, out Value ) ) {
			mResult =  Value;
		}
		return mResult;
	}

	private void SetDatData() {
		var cKeyds = new List<cKey>() ;
		System.IO.Stream stream = TextAssetUtility.OpenStream(path);
		using( StreamReader sr = new StreamReader( stream ) )
		{
			while( !sr.EndOfStream ){
				string line = sr.ReadLine();
				// Plain Split with no quoting: each line needs at least three fields (key, JPN,
				// CHT), a comma inside text starts a new field, and any further columns are
				// ignored.
				string[] items = line.Split( ',' );
				int itemCount = 0;
				cKey cktmp = new cKey();
				cktmp.mKeyName  = items[itemCount++];
				cktmp.JPN = items[itemCount++];
				cktmp.CHT = items[itemCount++];
				cKeyds.Add( cktmp );
			}
		}

		TextDataListIdx = new Dictionary<string,string>();
		for ( int i = 0 ; i < cKeyds.Count ; i++ ) {
			if ( !TextDataListIdx.ContainsKey( cKeyds[i].mKeyName ) ) {
				switch ( mNowLanguage ) {
					case mLanguage.CHT:
						TextDataListIdx.Add( cKeyds[i].mKeyName, cKeyds[i].CHT );
						break;
					case mLanguage.JPN:
						TextDataListIdx.Add( cKeyds[i].mKeyName, cKeyds[i].JPN );
						break;
				}
			} else {
				// A key that appears twice in the file stops the whole load with an exception
				// naming that key.
				throw new System.Exception( string.Format("Key {0} " , cKeyds[i].mKeyName ) );	//対非公開
			}
		}
	}

	/// <summary>
	/// ValueからDictionaryのKeyを取得
	/// </summary>
	public static TKey GetKey<TKey, TValue>(Dictionary<TKey, TValue> dictionary, TValue Value)
	{
		// Dictionaryの要素数回ループ
		List<TKey> oKey = new List<TKey>(dictionary.Keys);
		// Scans a copy of the keys in dictionary enumeration order and returns the first key whose
		// value Equals the argument, or default(TKey), which is null for reference types and 0 for
		// int, when none matches.
		foreach(TKey item in oKey)
		{
			TValue tValue = dictionary[item];
			if(tValue.Equals(Value))
			{
				return item;
			}
		}
		return default(TKey);
	}
}
