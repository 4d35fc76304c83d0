/*
 * Registers the in-game save types, pairing each one with a new instance and its own encrypted
 * key-value file under a shared folder prefix. Every FastPrefs built here reads its file during
 * construction, so Init loads all nineteen files at once, and a missing file starts at version 1.
 * ClassNames lists the same names in the same order as the files created in Init.
 */
using System;
using UnityEngine;
using Preference;

namespace SaveUtil
{
	public class InGameSaveDictionary : SaveDictionaryBase
	{
		//引数無しのコンストラクタは捨てる
		//とりあえずゲームで通常使うやつも一応デフォルト引数を持たせておいて上書きし忘れないように
		public InGameSaveDictionary() : base() {}
		public InGameSaveDictionary(string name) : base(name)
		{

		}


		//セーブデータで使うクラスの名前一覧
		static private string[] _ClassNames =
		{
			"Scenario",
			"Tutorial",
			"PlayerTag",
			"TopicData",
			"TopicLog",
			"TimeLineLog",
			"Accumulation",
			"BackLog",
			"MainMenu",
			"PlayerFlag",
			"ItemData",
			"NewVisitData",
			"NewTelData",
			"MonitorQuestData",
			"MonitorGiftData",
			"AdventureData",
			"Dream",
			"Present",
			"Allowance"
	};

		/// <summary>
		/// Returns the stored array itself, not a copy, so a caller writing into it changes the
		/// list for every user; keep it in step with the files added in Init.
		/// </summary>
		static public string[] ClassNames{ get { return _ClassNames; } }


		//初期化(初めて使うデータのインスタンスとその初めて使うデータのパスが入ったクラスのペアを追加する事)
		//※こっちはハッシュテーブルをアプリケーション内で使用する型専用にします
		protected override void Init(string name = "")
		{
			//セーブファイルを保存する場所
			string folderPath = GetSaveFolderPath(name);

			// Save Data
			Add(typeof(Save.Scenario), new SaveSet(new Save.Scenario(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "Scenario",
				Version	= 1
			})));
			// No Pass is given for these files, so their security pass is left unset. No
			// VersionUnmatchEvent is set either, so an older stored version is kept as read and
			// nothing is notified.
			Add(typeof(Save.Tutorial), new SaveSet(new Save.Tutorial(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "Tutorial",
				Version	= 1
			})));
			// Version 1 is the required version here. A stored header of FP00 reads as version 0
			// and fails CheckValidVersion, while with no file the version is simply set to 1.
			Add(typeof(Save.PlayerTag), new SaveSet(new Save.PlayerTag(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "PlayerTag",
				Version	= 1
			})));
			Add(typeof(Save.TopicData), new SaveSet(new Save.TopicData(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "TopicData",
				Version	= 1
			})));
			Add(typeof(Save.TopicLog), new SaveSet(new Save.TopicLog(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "TopicLog",
				Version	= 1
			})));
			Add(typeof(Save.TimeLineLog), new SaveSet(new Save.TimeLineLog(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "TimeLineLog",
				Version	= 1
			})));
			Add(typeof(Save.Accumulation), new SaveSet(new Save.Accumulation(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "Accumulation",
				Version	= 1
			})));
			Add(typeof(Save.BackLog), new SaveSet(new Save.BackLog(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "BackLog",
				Version	= 1
			})));
			Add(typeof(Save.MainMenu), new SaveSet(new Save.MainMenu(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "MainMenu",
				Version	= 1
			})));
			Add(typeof(Save.PlayerFlag), new SaveSet(new Save.PlayerFlag(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "PlayerFlag",
				Version	= 1
			})));
			Add(typeof(Save.ItemData), new SaveSet(new Save.ItemData(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "ItemData",
				Version	= 1
			})));
			Add(typeof(Save.NewVisitData), new SaveSet(new Save.NewVisitData(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "NewVisitData",
				Version	= 1
			})));
			Add(typeof(Save.NewTelData), new SaveSet(new Save.NewTelData(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "NewTelData",
				Version	= 1
			})));
			Add(typeof(Save.MonitorQuestData), new SaveSet(new Save.MonitorQuestData(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "MonitorQuestData",
				Version	= 1
			})));
			Add(typeof(Save.MonitorGiftData), new SaveSet(new Save.MonitorGiftData(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "MonitorGiftData",
				Version	= 1
			})));
			Add(typeof(Save.AdventureData), new SaveSet(new Save.AdventureData(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "AdventureData",
				Version	= 1
			})));
			Add(typeof(Save.Dream), new SaveSet(new Save.Dream(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "Dream",
				Version	= 1
			})));
			Add(typeof(Save.Present), new SaveSet(new Save.Present(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "Present",
				Version	= 1
			})));
			// ClassNames mirrors this list, so a type added here stays absent from it unless it is
			// added there too.
			Add(typeof(Save.Allowance), new SaveSet(new Save.Allowance(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "Allowance",
				Version	= 1
			})));
		}
	}
}
