/*
 * Holds one saved-game version under a state key, with its CloudData and native pointer fields.
 * Also defines a list type that gathers such versions under a key of its own, as filled in by a
 * conflict load.
 */
using System;

namespace NativePlugin.Cloud
{
    /// <summary>
    /// クラウドストレージ内のバージョン情報を扱うためのクラス
    /// </summary>
    public class CloudVersion
    {
        public UInt32 mStateKey;
        public CloudData mCloudData;
        public NativeVersion mNativeVersion;
        
        /* state_keyは引数なしのデフォルトコンストラクタを使わないこと */
        public CloudVersion() {}
        
        /// <summary>
        /// state_keyを指定し保存先のバージョンを指定する場合に使用する
        /// </summary>
        /// <param name="stateKey">保存先のState_key</param>
        public CloudVersion(uint stateKey)
        {
            mStateKey = stateKey;
            // A new CloudData is built here, so creating a version needs CloudStorage.Instance;
            // the parameterless constructor leaves mCloudData null.
            mCloudData = new CloudData();
        }

        /// <summary>
        /// Keyを返す
        /// </summary>
        public uint getStateKey() { return mStateKey; }
        
        /// <summary>
        /// クラウドストレージデータを返す
        /// </summary>
        public CloudData getCloudData() { return mCloudData; }
    }

    /// <summary>
    /// CloudVersionのリストを生成
    /// </summary>
    public class CloudVersions : System.Collections.Generic.List<CloudVersion>
    {
        /// <summary>
        /// Kept apart from the items: setting StateKey changes no CloudVersion's mStateKey.
        /// </summary>
        private UInt32 mStateKey;
        public CloudVersions() {}

        /// <summary>
        /// UInt32型で保持したstateKeyにアクセス
        /// </summary>
        public UInt32 StateKey
        {
            get
            {
                return mStateKey;
            }
            set
            {
                mStateKey = value;
            }
        }
    }
    
    /// <summary>
    /// ネイティブ側のバージョン情報
    /// </summary>
    public class NativeVersion
    {
        /// <summary>SaveGame内で保持しているPointer(保険)</summary>
        public System.IntPtr entry;
        
        /// <summary>バージョン名が格納されているポインタ</summary>
        public System.IntPtr fileVersion;
        /// <summary>
        /// Leaves both pointers at IntPtr.Zero.
        /// </summary>
        public NativeVersion() {}
    }
}
