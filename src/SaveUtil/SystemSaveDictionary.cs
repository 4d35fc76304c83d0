/*
 * Registers the system-wide save types the same way, one FastPrefs file each under the folder
 * prefix from GetSaveFolderPath, all at version 1.
 */
using System;
using UnityEngine;
using Preference;

namespace SaveUtil
{
	public class SystemSaveDictionary : SaveDictionaryBase
	{
		//引数無しのコンストラクタは捨てる
		//とりあえずゲームで通常使うやつも一応デフォルト引数を持たせておいて上書きし忘れないように
		public SystemSaveDictionary() : base() { }
		public SystemSaveDictionary(string name) : base(name) {}


		//初期化(初めて使うデータのインスタンスとその初めて使うデータのパスが入ったクラスのペアを追加する事)
		//※こっちはハッシュテーブルをアプリケーション内で使用する型専用にします
		protected override void Init(string name = "")
		{
			//セーブファイルを保存する場所
			string folderPath = GetSaveFolderPath(name);
			
			
			// System Data
			Add(typeof(Save.Option), new SaveSet(new Save.Option(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "Option",
				Version	= 1
			})));
			Add(typeof(Save.SystemData), new SaveSet(new Save.SystemData(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "SystemData",
				Version	= 1
			})));
			Add(typeof(Save.GalleryData), new SaveSet(new Save.GalleryData(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "GalleryData",
				Version	= 1
			})));
			// Only the purchase records pass a cipher key, the value from
			// DeviceIdentifier.GetIdentifier, to encoding and decoding. They also block
			// overwriting: after a failed read, Flush writes nothing until SetRecovered clears the
			// failure flag.
			Add(typeof(Save.InPurchaseData), new SaveSet(new Save.InPurchaseData(), new FastPrefs(new FastPrefs.InitializeData(){
				Name						= folderPath + "InPurchaseData",
				Pass						= Device.DeviceIdentifier.GetIdentifier(),
				IsNotAllowOverwriteWhenBroken= true,
				Version						= 1
			})));
			Add(typeof(Save.SystemAllowance), new SaveSet(new Save.SystemAllowance(), new FastPrefs(new FastPrefs.InitializeData(){
				Name	= folderPath + "SystemAllowance",
				Version	= 1
			})));
		}

	}
}
