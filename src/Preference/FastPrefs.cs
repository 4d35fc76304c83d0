using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using Cryptgraphy;

using UnityEngine;


namespace Preference
{
	/// <summary>
	/// PlayerPrefsより軽いよ
	/// </summary>
	public class FastPrefs
	{
		#region Constants

		private const string PARAM_SEPARATOR		= " / ";		//パラメータの区切り文字
		private const string K_V_SEPARATOR			= " , ";		//Keyとvalueの区切り文字
		private const string _BASE_FILEPATH			= "/storage";	//保存先
		private const string _FILE_EXTENSION		= "dat";		//拡張子
		private const string _DICTIONARY_KEY_PREFIX	= "JSON_DICT_";	//ディクショナリ型はjsonで読み書きする事にしました
		internal const string _PREFERENCE_IDENTIFIER	= "FP";		//バイナリファイルの先頭に書かれる識別用の文字列
		private const string _VERSION_FORMAT			= "00";		//バージョンフォーマット

		#endregion

		#region Structs

		/// <summary>
		/// セーブデータ初期化パラメータ構造体
		/// </summary>
		public struct InitializeData
		{
			/// <summary>
			/// セーブデータ名
			/// </summary>
			public string Name;

			/// <summary>
			/// セーブデータバージョン
			/// </summary>
			public int    Version;

			/// <summary>
			/// セーブデータ暗号化用パス
			/// </summary>
			public string Pass;

			/// <summary>
			/// セーブデータがデシリアライズ失敗してる場合上書き保存をロックするか
			/// </summary>
			public bool IsNotAllowOverwriteWhenBroken;

			/// <summary>
			/// バージョンが変わってた時に呼ばれるイベント
			/// </summary>
			public Action<int, FastPrefs> VersionUnmatchEvent;

			/// <summary>
			/// デシリアライズに失敗した時に呼ばれるイベント
			/// </summary>
			public Action OnDeserializationFailed;

			/// <summary>
			/// シリアライズに失敗した時呼ばれるイベント
			/// </summary>
			public Action OnSerializationFailed;
		}

		#endregion

		#region Variables

		/* 一般変数 General Properties */

		protected static string _AndroidSavePath = string.Empty;	//Android保存先



		/* 継承用変数 For Inherit */

		protected string				_PreferenceName	= "Data";	//セーブファイル名
		protected string				_SecurityPass;				//セーブファイル暗号化に使用するキー
		protected int					_Version;					//セーブデータバージョン
		/// <summary>
		/// 最後にデシリアライズに失敗したか
		/// </summary>
		protected bool _LastDeserializationFailed;
		/// <summary>
		/// 読み込みに失敗した際にそのセーブデータを上書きしないようにするかどうか
		/// ---
		/// 初期化時にデシリアライズに失敗した場合、プレイヤーがそのセーブデータを他で修復していた場合長くやってる上で中々辛いと思ったので用意。<br />
		/// 継承先が独自に開発しているツール専用のタグ（検索用のセーブデータ名に含まれる文字列）等を確保しておきたい方用、他、破損してても上書きされたらちょっと困る
		/// </summary>
		protected bool _IsNotAllowOverwriteWhenBroken;
		/// <summary>
		/// 書き込みに失敗時呼ばれるイベント
		/// </summary>
		protected Action _OnSerializationFailed;

		/// <summary>
		/// セーブファイルとして必要なdictionaryを格納しておく
		/// </summary>
		protected Hashtable				_PrefsTable=new Hashtable();
		protected bool					_IsChanged		= true;		//セーブ変更監視用

		#endregion

		#region Properties

		public static string _Path
		{
			get
			{
				return SavePath() + _BASE_FILEPATH;
			}
		}


		protected string _PreferenceNameWithExtension { get{ return GetFileNameWithExtension(_PreferenceName); } }

		public string PreferenceNameWithExtension { get{ return _PreferenceNameWithExtension; } }

		public string SecurityPass { get{ return _SecurityPass; } }

		/// <summary>
		/// 最後にデシリアライズに失敗したか
		/// </summary>
		public bool LastDeserializationFailed { get{ return _LastDeserializationFailed; } }


		#endregion





		#region Con/Destructor

		public FastPrefs( InitializeData data )
		{
			Initialize( data );


			CheckValidVersion( data.Version, data.VersionUnmatchEvent );
		}

		#endregion



		/// <summary>
		/// 正常な初期化が行える様、初期化前に初期化データを調整する<br />
		/// ※protectedな機能は本クラス、派生先クラスからのみ呼び出せます。
		/// </summary>
		public void FixInitializeData( InitializeData data )
		{
			//-1は直に弄ったんだから自己責任だよ👍 おk？それと、Nameは嘘ついてないからね👍 🐧👍🐧👍🐧👍🐧👍🍖🍣👍👍
			if( data.Version < 0 )
			{
				//バグてる？ならはやくファック...
				data.Version = _Version;
			}

			//nameないならもうパスもいらんので初期化にはパス投げちゃだめや👍
			if( string.IsNullOrEmpty( data.Name ) ) data.Pass = null;
		}

		/// <summary>
		/// ★★★★★★初期化。コンストラクタで呼び出してね。どうしても気になるならコンストラクタから呼び出して下さい。<br />
		/// ※protectedな機能は本クラス、派生先クラスからのみ呼び出せます。
		/// </summary>
		protected void Initialize( InitializeData data )
		{
			//★★★初期化データ整理
			FixInitializeData( data );

			//★★★ファイル名とセキュリティキーの指定
			if( data.Name != null ) {
				_PreferenceName = data.Name;
			}
			if( data.Pass != null ) {
				_SecurityPass = data.Pass;
			}
			_IsNotAllowOverwriteWhenBroken	= data.IsNotAllowOverwriteWhenBroken;
			_OnSerializationFailed			= data.OnSerializationFailed;

			//★★★指定されたファイルが存在する場合デシリアライズ
			StreamReader stream = null;
			if( File.Exists( _Path + "/" + _PreferenceNameWithExtension ) )
			{
				stream = new StreamReader( _Path + "/" + _PreferenceNameWithExtension );

				Deserialize( stream.ReadLine(), data.OnDeserializationFailed );

				stream.Close();
			}
			//200317 地味にバグってたから品質Upにて修正した...ファイルいないなら初期化データのバージョン仕込むでしょ...
			else
			{
				_Version = data.Version;
			}
		}


		#region Serialize Deserialize

		/// <summary>
		/// ☆☆☆☆☆☆PlayerPrefsの様なものを作るよ。Serialize（シリアライズ）はフォーマットされたデータ文字列を繋げて出来た一つのデータ文字列の作成です。<br />
		/// ※protectedな機能は本クラス、派生先クラスからのみ呼び出せます。
		/// </summary>
		protected string Serialize()
		{
			IDictionaryEnumerator enumerator = _PrefsTable.GetEnumerator();
			string stream = string.Empty;

			while( enumerator.MoveNext() )
			{
				//stream == 空でないならparam毎の区切り文字つけますよ
				if( stream != string.Empty ) stream += PARAM_SEPARATOR;
				//Key名　区切り文字＋表記名（int,string.etc...)区切り文字
				stream += Escape( enumerator.Key.ToString() ) + K_V_SEPARATOR + Escape( enumerator.Value.ToString() ) + K_V_SEPARATOR + enumerator.Value.GetType();
			}

			bool success = false;
			//コンピュータからはどうにかされていないようだ（暗号化）
			stream		 = Cipher.Encode( out success, stream, _SecurityPass );
			if( success == false )
			{
				Debug.LogError( "FastPrefs Serialize : Encryption failed!!" );
				if( _OnSerializationFailed != null )
					_OnSerializationFailed();

				return string.Empty;
			}

			//セーブデータバージョン書き込み
			stream		 = WriteVersion( stream );


			return stream;
		}

		private string WriteVersion( string stream )
		{
			if( string.IsNullOrEmpty( stream ) ) return stream;

			string versionString = _Version.ToString(_VERSION_FORMAT);
			stream = _PREFERENCE_IDENTIFIER + versionString + stream;


			return stream;
		}

		/// <summary>
		/// ★★★★★★Serializeでシリアライズしたデータ文字列を分解して保存。☆おおよそPreferenceで参照、読み込みされたらこれが簡単に行われていると思えば良い。<br />
		/// ※protectedな機能は本クラス、派生先クラスからのみ呼び出せます。
		/// </summary>
		protected void Deserialize( string data, Action onDeserializeFailed=null )
		{
			string decoded = ReadVersion( data );
			if( string.IsNullOrEmpty( decoded ) ) return;

			bool successDecrypt = false;
			//公開されているファイルからの暗号化解除
			decoded = Cipher.Decode( out successDecrypt, decoded, _SecurityPass );
			if( successDecrypt == false )
			{
				Debug.LogError( "FastPrefs Deserialize : Decryption failed!! : "+_PreferenceName );
				_LastDeserializationFailed = true;

				if( onDeserializeFailed!=null )
					onDeserializeFailed();

				return;
			}

			//まず第一に PARAM_SEPARATOR で分解
			string[] statements = decoded.Split( new string[]{ PARAM_SEPARATOR }, StringSplitOptions.None );
			//パラメータ数分繰り返して分解
			foreach( string statement in statements )
			{
				string[] elements = statement.Split( new string[]{ K_V_SEPARATOR }, StringSplitOptions.None );
				//パラメータの分解が上手くいってないじゃないか
				if( elements.Length != 3 )
				{
					Debug.LogWarning( "FastPrefs Deserialize : Invalid elements length - skipped reading ; " + statement );
					continue;
				}
				//これでようやく　ひとつぶんの辞書完成
				_PrefsTable.Add( Capture( elements[0] ), ConvertType( elements[2], Capture( elements[1] ) ) );
			}

			//完
		}


		//バージョンの読み込みを行う
		private string ReadVersion( string data )
		{
			//識別文字列 + バージョン文字列の長さ
			int acceptableSize = _PREFERENCE_IDENTIFIER.Length + _VERSION_FORMAT.Length;

			//データが空、またはデータの長さが最低値に満たない場合以下略
			if ( string.IsNullOrEmpty( data ) || data.Length < acceptableSize )
				return string.Empty;

			//先頭で判別
			string headStr = data.Substring( 0, _PREFERENCE_IDENTIFIER.Length );

			//先頭が正しい識別文字列じゃないよ
			if ( headStr != _PREFERENCE_IDENTIFIER )
				return string.Empty;

			//先頭の識別文字群分を切って取り出して取得したり
			string versionStr = data.Substring( _PREFERENCE_IDENTIFIER.Length, _VERSION_FORMAT.Length );

			//数値として取得
			int value=0;
			if( int.TryParse( versionStr, out value ) == false )
			{
				return string.Empty;
			}
			_Version = value;

			//識別文字列とバージョン分を切って返します
			return data.Substring( acceptableSize );
		}


		/// <summary>
		/// ※protectedな機能は本クラス、派生先クラスからのみ呼び出せます。
		/// </summary>
		protected static string Escape( string s )
		{
			return s.Replace( K_V_SEPARATOR, K_V_SEPARATOR.Insert( 1, "\\" ) ).Replace( PARAM_SEPARATOR, PARAM_SEPARATOR.Insert( 1, "\\" ) );
		}

		/// <summary>
		/// ※protectedな機能は本クラス、派生先クラスからのみ呼び出せます。
		/// </summary>
		protected static string Capture( string s )
		{
			return s.Replace( K_V_SEPARATOR.Insert( 1, "\\" ), K_V_SEPARATOR ).Replace( PARAM_SEPARATOR.Insert( 1, "\\" ), PARAM_SEPARATOR );
		}



		//文字列を保存出来る様に型キャストする
		/// <summary>
		/// ※protectedな機能は本クラス、派生先クラスからのみ呼び出せます。
		/// </summary>
		protected static object ConvertType( string typeName, string value )
		{
			//文字列→調査した分数値型に変更する
			switch( typeName )
			{
			case "System.String":	return value.ToString();
			case "System.Int32"	:	return Convert.ToInt32(value);
			case "System.Boolean":	return Convert.ToBoolean(value);
			case "System.Single":	return Convert.ToSingle(value);
			default				:	Debug.LogError( "FastPrefs ConvertType : Undefined type detected!! -> " + typeName ); return null;
			}
		}

		#endregion



		/// <summary>
		/// 指定された名前から拡張子付きの名前を返します
		/// </summary>
		public static string GetFileNameWithExtension( string name )
		{
			return name + "." + _FILE_EXTENSION;
		}

		/// <summary>
		/// 指定したパス文字列にデータの保存場所のパス文字列を足して返す
		/// </summary>
		public static string GetStoragePath( string path="" ) { return string.IsNullOrEmpty(path)? _Path: Path.Combine( _Path, path ); }


		/// <summary>
		/// データの保存先のパスを返すメソッド
		/// </summary>
		private static string SavePath()
		{
			string path = string.Empty;

#if UNITY_EDITOR || DEFINE_DEBUG || DEFINE_RELEASE
			if ( !string.IsNullOrEmpty( _AndroidSavePath ) )
			{
				path = _AndroidSavePath;
			}
			else
			{
				try
				{
					IntPtr ClsHandle = AndroidJNI.FindClass("android/content/ContextWrapper");
					IntPtr MethodID = AndroidJNIHelper.GetMethodID(ClsHandle, "getFilesDir", "()Ljava/io/File;");
					// CurrentActivityを取得する
					using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					using (var activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
					{
						// filesDirを取得する
						IntPtr FileObj = AndroidJNI.CallObjectMethod(activity.GetRawObject(), MethodID, new jvalue[]{});

						IntPtr FileCls = AndroidJNI.FindClass("java/io/File");
						IntPtr AbsPathMethodID = AndroidJNIHelper.GetMethodID(FileCls, "getAbsolutePath", "()Ljava/lang/String;");

						// 絶対パスを取得する
						
						path = AndroidJNI.CallStringMethod(FileObj, AbsPathMethodID, new jvalue[]{});
						if ( path == null )
						{
							Debug.Log( "FastPrefs SavePath is Using fallback path!!".Red() );
							path = Application.persistentDataPath;
						}
						else
						{
							Debug.Log("SavePath Decision:" + path);
							_AndroidSavePath = path;
						}
					}
				}
				catch( Exception e )
				{
					Debug.Log( "FastPrefs is Exception:".Red() + e.ToString() );
					path = Application.persistentDataPath;
				}
			}
			return path;
			
#elif UNITY_IOS
		//iOSの場合
		return Application.persistentDataPath;
#else
		//UnityエディタとPC
		return Application.dataPath;
#endif


		}

		/// <summary>
		/// 任意の場所のディレクトリが有るか確認する
		/// </summary>
		public static bool IsExistDirectory( string path="" )
		{
			path = GetStoragePath( path );
			return Directory.Exists( path );
		}


		//指定ディレクトリにファイルがあるか確認する
		public static bool IsExistFile( string name, string path="" )
		{
			if( string.IsNullOrEmpty( name ) )
			{
				Debug.LogError ("FastPrefs IsExistFile : Invalid file name detected!!");
				return false;
			}

			path = Path.Combine( GetStoragePath(path), name );
			return File.Exists( path );
		}


		//新規ディレクトリを作成する
		public static bool CreateDirectory( string path )
		{
			if( string.IsNullOrEmpty( path ) )
			{
				Debug.LogError( "FastPrefs CreateDirectory : Directory creation failed!! - Directory was duplicated. -> " + path);
				return false;
			}
			path = GetStoragePath( path );
			
			//既にディレクトリがある場合は作らない
			if( Directory.Exists( path ) )
			{
				Debug.LogError( "FastPrefs CreateDirectory : Directory creation failed!! - Directory was duplicated. -> " + path );
				return false;
			}
			
			//ディレクトリの作成
			try
			{
				Directory.CreateDirectory( path );
			}
			catch( Exception e )
			{
				Debug.LogError( "FastPrefs CreateDirectory : " + e );
				return false;
			}
			
			return true;
		}

		//ファイルコピー
		public static bool CopyFile( string src, string dst, string srcPath="", string dstPath="", bool overwrite=false )
		{
			if( string.IsNullOrEmpty( src ) || string.IsNullOrEmpty( dst ) )
			{
				Debug.LogError( "FastPrefs CopyFile : Invalid file name detected!!" );
				return false;
			}

			//データ保存先への絶対パスに変換する
			srcPath = GetStoragePath( srcPath );
			dstPath = GetStoragePath( dstPath );

			File.Copy( Path.Combine( srcPath, src ), Path.Combine( dstPath, dst ), overwrite );

			return true;
		}


		//ファイル削除
		public static bool DeleteFile( string fileName, string path="" )
		{
			if( string.IsNullOrEmpty( fileName ) )
			{
				Debug.LogError( "FastPrefs DeleteFile : File name is null!!" );
				return false;
			}

			//データ保存先への絶対パスに変換する
			path = GetStoragePath( path );
			path = Path.Combine( path, fileName );
			if( !File.Exists( path ) )
			{
				Debug.LogError( "FastPrefs DeleteFile : File is not found!! -> " + path );
				return false;
			}

			File.Delete( path );

			return true;
		}

		//ディレクトリ削除
		public static bool DeleteDirectory( string path="" )
		{
			//データ保存先への絶対パスに変換する
			path = GetStoragePath( path );
			if( !Directory.Exists( path ) )
			{
				Debug.LogError( "FastPrefs DeleteDirectory : Directory is not found!! -> " + path );
				return false;
			}

			Directory.Delete( path, true );

			return true;
		}


		/// <summary>
		/// ファイルをリネームするよ
		/// </summary>
		/// <param name="src">大元の名前</param>
		/// <param name="dst">保管後の名前</param>
		/// <param name="path">以前に記載の通り</param>
		public static bool RenameFile( string src, string dst, string path="" )
		{
			if( string.IsNullOrEmpty( src ) || string.IsNullOrEmpty(dst)  )
			{
				Debug.LogError( "FastPrefs RenameFile : File name is null!!" );
				return false;
			}

			//データ保存先への絶対パスに変換する
			path = GetStoragePath( path );
			src  =  Path.Combine( path, src );
			if ( !File.Exists( src ) )
			{
				Debug.LogError( "FastPrefs RenameFile : File is not found!! -> " + src );
				return false;
			}

			dst = Path.Combine( path, dst );
			File.Move( src, dst );

			return true;
		}

		/// <summary>
		/// ディレクトリをリネームするよ
		/// </summary>
		/// <param name="src">大元の名前</param>
		/// <param name="dst">保管後の名前</param>
		/// <param name="path">以前に記載の通り</param>
		public static bool RenameDirectory( string src, string dst, string path="" )
		{
			if( string.IsNullOrEmpty(src) || string.IsNullOrEmpty(dst) )
			{
				Debug.LogError( "FastPrefs RenameDirectory : Directory name is null!!" );
				return false;
			}
			
			//データ保存先への絶対パスに変換する
			path = GetStoragePath( path );
			src  = Path.Combine( path, src );
			if( !Directory.Exists( src ) )
			{
				Debug.LogError( "FastPrefs RenameDirectory : Directory is not found!! -> "+src );
				return false;
			}
			
			dst = Path.Combine( path, dst );
			Directory.Move( src, dst );

			return true;
		}


		#region Gettter Setter

		/// <summary>
		/// 指定したキーに対し対応する値を_PrefsTable(Hashtable)にセットする。
		/// </summary>
		public void SetString( string key, string value )
		{
			if ( HasKey( key ) )
				_PrefsTable[key] = value;
			else
				_PrefsTable.Add( key, value );
			_IsChanged = true;
		}
		/// <summary>
		/// 指定したキーに対し対応する値を_PrefsTable(Hashtable)にセットする。
		/// </summary>
		public void SetInt( string key, int value )
		{
			if ( HasKey( key ) )
				_PrefsTable[key] = value;
			else
				_PrefsTable.Add( key, value );
			_IsChanged = true;
		}
		/// <summary>
		/// 指定したキーに対し対応する値を_PrefsTable(Hashtable)にセットする。
		/// </summary>
		public void SetFloat( string key, float value )
		{
			if ( HasKey( key ) )
				_PrefsTable[key] = value;
			else
				_PrefsTable.Add( key, value );
			_IsChanged = true;
		}
		/// <summary>
		/// 指定したキーに対し対応する値を_PrefsTable(Hashtable)にセットする。
		/// </summary>
		public void SetBool( string key, bool value )
		{
			if ( HasKey( key ) )
				_PrefsTable[key] = value;
			else
				_PrefsTable.Add( key, value );
			_IsChanged = true;
		}
		/// <summary>
		/// ディクショナリ型の対応。<br />
		/// JSON文字列として書き込みます。
		/// </summary>
		public void SetDictionary<TKey,TValue>( string key, JsonDictionary<TKey,TValue> dictionary )
		{
			key = _DICTIONARY_KEY_PREFIX + key;

			string val = string.Empty;
			if ( dictionary != null )
				val = JsonUtility.ToJson( dictionary );

			if ( HasKey( key ) )
				_PrefsTable[key] = val;
			else
				_PrefsTable.Add( key, val );

			_IsChanged = true;
		}


		/// <summary>
		/// 指定したキーに対し、それに対応した値を_PrefsTable(Hashtable)から取得する。<br />
		/// ただしキーが存在しなかった場合、defaultValueで指定した値を返す。
		/// </summary>
		public string GetString ( string key, string defaultValue="" )
		{
			if ( HasKey( key ) )
				return _PrefsTable[key].ToString ();
			else
				return defaultValue;
		}
		/// <summary>
		/// 指定したキーに対し、それに対応した値を_PrefsTable(Hashtable)から取得する。<br />
		/// ただしキーが存在しなかった場合、defaultValueで指定した値を返す。
		/// </summary>
		public int    GetInt    ( string key, int    defaultValue=0     )
		{
			if( HasKey( key ) )
				return (int)_PrefsTable[key];
			else
				return defaultValue;
		}
		/// <summary>
		/// 指定したキーに対し、それに対応した値を_PrefsTable(Hashtable)から取得する。<br />
		/// ただしキーが存在しなかった場合、defaultValueで指定した値を返す。
		/// </summary>
		public float  GetFloat  ( string key, float  defaultValue=0f    )
		{
			if ( HasKey( key ) )
				return (float)_PrefsTable[key];
			else
				return defaultValue;
		}
		/// <summary>
		/// 指定したキーに対し、それに対応した値を_PrefsTable(Hashtable)から取得する。<br />
		/// ただしキーが存在しなかった場合、defaultValueで指定した値を返す。
		/// </summary>
		public bool   GetBool   ( string key, bool   defaultValue=true  )
		{
			if ( HasKey( key ) )
				return (bool)_PrefsTable[key];
			else
				return defaultValue;
		}
		/// <summary>
		/// ディクショナリ型の対応。<br />
		/// 指定したキーに対し、それに対応した値を_PrefsTable(Hashtable)から取得する。<br />
		/// ただしキーが存在しなかった場合、defaultValueで指定した値を返す。
		/// </summary>
		public JsonDictionary<TKey,TValue> GetDictionary<TKey,TValue>( string key, JsonDictionary<TKey,TValue> defaultValue=null )
		{
			key = _DICTIONARY_KEY_PREFIX + key;

			if( HasKey( key ) )
			{
				string str = _PrefsTable[key].ToString();

				return JsonUtility.FromJson<JsonDictionary<TKey,TValue>>( str );
			}
			else
				return defaultValue != null? defaultValue: new JsonDictionary<TKey,TValue>();
		}

		#endregion

		#region Utility Functions


		/// <summary>
		/// セーブデータのバージョンを書き換える
		/// </summary>
		/// <param name="requiredVersion">書き換え先バージョン</param>
		public void UpdateVersion( int requiredVersion )
		{
			_Version = requiredVersion;
		}

		//指定したバージョンが_Versionよりも最新ならTrue,古い場合はfalse
		public bool IsObsoleteVersion( int requiredVersion )
		{
			return _Version < requiredVersion;
		}
		//バージョンの確認、古い場合はイベントを呼んでfalseを返す
		public bool CheckValidVersion( int requiredVersion, Action<int, FastPrefs> versionUnmatchEvent=null )
		{
			if( IsObsoleteVersion( requiredVersion ) )
			{
				if( versionUnmatchEvent!=null )
					versionUnmatchEvent( _Version, this );

				return false;
			}

			return true;
		}


		/// <summary>
		/// 指定された正規表現にヒットするキーを配列で返します。
		/// </summary>
		public string[] GetMatchesKeys( string regex )
		{
			Regex rx = new Regex ( regex );
			IEnumerable<string> keys = _PrefsTable.Keys.Cast<string> ().Where ( k => rx.IsMatch ( k ) );
			return keys.ToArray ();
		}
		/// <summary>
		/// 指定された正規表現にヒットするキーを消去し、ヒットしたキーの数を返す
		/// </summary>
		public int DeleteKeyStartsWith( string key )
		{
			string[] keys	= GetMatchesKeys ( "^" + key + ".*" );
			int count		= keys.Length;
			
			foreach ( string matchKey in keys )
				DeleteKey ( matchKey );
			
			return count;
		}
		/// <summary>
		/// 指定された正規表現にヒットするキーを消去し、ヒットしたキーの数を返す
		/// </summary>
		public int DeleteKeyContains( string key )
		{
			string[] keys	= GetMatchesKeys ( ".*" + key + ".*" );
			int count		= keys.Length;

			foreach ( string matchKey in keys )
				DeleteKey ( matchKey );

			return count;
		}
		/// <summary>
		/// 指定された正規表現にヒットするキーを消去し、ヒットしたキーの数を返す
		/// </summary>
		public int DeleteKeyEndsWith( string key )
		{
			string[] keys	= GetMatchesKeys ( ".*" + key + "$" );
			int count		= keys.Length;
			
			foreach ( string matchKey in keys )
				DeleteKey ( matchKey );
			
			return count;
		}

		/// <summary>
		/// 指定したキーが_PrefsTable(Hashtable)にあるか調べる。<br />
		/// あった場合true、なかった場合falseを返す
		/// </summary>
		public bool HasKey ( string key ) { return _PrefsTable.ContainsKey ( key ); }

		/// <summary>
		/// 指定したキーを_PrefsTable(Hashtable)から削除する。
		/// </summary>
		public void DeleteKey ( string key )
		{
			_PrefsTable.Remove ( key );
			_IsChanged = true;
		}
		/// <summary>
		/// _PrefsTable(Hashtable)に含まれているデータを全て削除します。
		/// </summary>
		public void DeleteAll ()
		{
			_PrefsTable.Clear ();
			_IsChanged = true;
		}

		#endregion



		#region Dead Recover Function

		/// <summary>
		/// 読み込み失敗状態フラグを解除するよ
		/// </summary>
		public void SetRecovered()
		{
			_LastDeserializationFailed = false;

			_IsChanged = true;
		}
		/// <summary>
		/// 復帰した上でフラッシュするよ
		/// </summary>
		public void FlushWithRecovered( string path="" )
		{
			SetRecovered();
			Flush( path );
		}

		#endregion



		#region Flush Functions

		/// <summary>
		/// セーブデータの保存を行います。<br />
		/// あなたが手動でコールするのは、セーブデータの破損が濃厚になったセーブデータの名前を機能付けで改竄予定で、<br />
		/// 手動で変えられるように作る場合に、制作段階で一回だけ使うと幸せになると思います。<br />
		/// それも嫌なら各々がスクリプトで作る事になってしまいますねぇ...
		/// </summary>
		public void Flush( string path="" )
		{
			if ( !_IsChanged ) return;

			//読み込みに失敗してたり上書きしたら困るときは書き込まない
			if( _LastDeserializationFailed && _IsNotAllowOverwriteWhenBroken ) return;

			if ( string.IsNullOrEmpty(path) )
				path = _Path;
			else
				path = GetStoragePath( path );

			FlushWithPath( path );
		}
		/// <summary>
		/// 任意の位置にファイルを生成する
		/// </summary>
		public void FlushWithPath( string path )
		{
			//データのシリアライズを行う
			string stream = Serialize();
			if( string.IsNullOrEmpty( stream ) && _PrefsTable.Count > 0 ) return;

			//SaveData書き出し
			if( !Directory.Exists( path ) ) Directory.CreateDirectory( path );

			StreamWriter writeFile = null;
			using( writeFile = File.CreateText( path + "/" + _PreferenceNameWithExtension ) )
			{
				if( writeFile == null )
				{
					Debug.LogError( "FastPrefs FlushWithPath : File creation failed!!" );
					return;
				}
				writeFile.WriteLine( stream );

				writeFile.Close();
			}
		}

		#endregion




	}
}
