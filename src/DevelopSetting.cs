/*
 * Option asset for development: a Person choice for per-developer branches and three switches for
 * spreadsheet logging, spreadsheet auto-import and AssetBundle use in the editor.
 */
using System;
using UnityEngine;

/// <summary>
/// 開発時用の設定ファイル
/// </summary>
/// <remarks>
/// ビルド時に除外する用のファイルでビルドされたときには使われないように
///Assets以下ではなくResources以下に配置する
/// </remarks>
[Serializable]
public class DevelopSetting : ScriptableObject
{
	/// <summary>
	/// 開発者
	/// </summary>
	public enum Person
	{
		/// <summary>なんでもOK</summary>
		Anyone,

		/// <summary>
		/// Unity stores enum fields as ints, so inserting members shifts which entry a saved asset
		/// selects.
		/// </summary>
		Welmetor,

		Shihan,

		Belravia,

		Solrolia,

		Briridor,

		Braririo,

		Enjoy,

		Dorrenor
	}

	/// <summary>
	/// 各自の設定
	/// </summary>
	[Header("各々の専用処理設定")]
	public Person Personal;

	/// <summary>
	/// エクセルのデバッグログを表示するかどうか
	/// </summary>
	[Header("エクセルのデバッグログを表示するかどうか")]
	public bool ExcelDebugLogDisplay;

	/// <summary>
	/// エクセルの自動更新を停止するかどうか
	/// </summary>
	[Header("エクセル自動更新を止める")]
	public bool IsStopAutoImport;


	/// <summary>
	/// エディタ上でのAssetBundleの使用を有効化するかどうか
	/// </summary>
	[Header("エディタ上でのAssetBundleの使用を有効化する")]
	public bool IsUseAssetBundleOnEditor;

}
