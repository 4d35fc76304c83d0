/*
 * Wraps one NativeData as the unit of save data that CloudStorage reads and writes: a raw buffer
 * plus a header holding system version, app version, data size, modification time and model.
 * Construction allocates the buffer and stamps the header with the running versions.
 */
using UnityEngine;

namespace NativePlugin.Cloud
{
    /// <summary>
    /// クラウドストレージに読み書きされるデータを管理する
    /// </summary>
    public class CloudData
    {
        public NativeData mNativeData;

        public CloudData() { initialize(); }
        public CloudData(uint bufSize) { initialize(bufSize); }

        /// <summary>
        /// 初期化
        /// </summary>
        public void initialize(uint bufSize = 0)
        {
            // CloudStorage.Instance must already exist, since the header takes the current system
            // and app versions from it; allocation and clear run first, so the stamp is applied
            // after them.
            allocBuffer(bufSize);
            mNativeData.mHeader.systemVersion = CloudStorage.Instance.getSystemVersion();
            mNativeData.mHeader.appVersion = CloudStorage.Instance.AppVersion;
        }

        /// <summary>
        /// バッファの確保
        /// </summary>
        public void allocBuffer(uint bufSize)
        {
            // The NativeData object is created once and then reused; every call runs alloc and
            // clear on it.
            if(mNativeData == null) {
                mNativeData = new NativeData();
            }
            mNativeData.alloc(bufSize);
            mNativeData.clear();
        }

        /// <summary>
        /// バッファのクリア
        /// </summary>
        public void clearBuffer()
        {
            mNativeData.clearBuffer();
        }
        
        /// <summary>
        /// バッファの容量を返す
        /// </summary>
        public uint getBufferSize()
        {
            return mNativeData.mRawDataSize;
        }
        
        /// <summary>
        /// データの書き込み
        /// </summary>
        public bool setData(byte[] pData, uint dataSize)
        {
            // The buffer is reallocated only when dataSize exceeds its capacity: with the default
            // 0-byte buffer, setData(bytes, 512) allocates 512 first. The header records the
            // caller's dataSize, which RequestSave checks against the quota, and the method always
            // returns true.
            clearBuffer();
            
            if(dataSize > getBufferSize())
            {
                allocBuffer(dataSize);
            }
            
            mNativeData.write(pData);
            mNativeData.mHeader.dataSize = dataSize;
            
            return true;
        }

        /// <summary>
        /// データの取得
        /// </summary>
        public byte[] getData()
        {
            return mNativeData.mRawData;
        }
        
        /// <summary>
        /// データ時のシステムバージョンを返す
        /// </summary>
        /// <return>データ時のシステムバージョン</return>
        public uint getSystemVersion()
        {
            return mNativeData.mHeader.systemVersion;
        }
        
        /// <summary>
        /// データ時のアプリバージョンを返す
        /// </summary>
        /// <return>データ時のアプリバージョン</return>
        public uint getAppVersion()
        {
            return mNativeData.mHeader.appVersion;
        }
        
        /// <summary>
        /// データのサイズを返す
        /// </summary>
        /// <return>データサイズ[バイト]</return>
        public uint getDataSize()
        {
            return mNativeData.mHeader.dataSize;
        }
        
        /// <summary>
        /// 最終保存日時を返す
        /// </summary>
        /// <return>最終保存日時</return>
        public string getLastModifiedTime()
        {
            return mNativeData.mHeader.lastModifiedTime;
        }
        
        /// <summary>
        /// データを保存した端末のモデル名を返す
        /// </summary>
        /// <return>データを保存した端末のモデル名</return>
        public string getModel()
        {
            return mNativeData.mHeader.model;
        }
        
        /// <summary>
        /// ヘッダを返す
        /// </summary>
        public HEADER getHeader()
        {
            return mNativeData.mHeader;
        }
    }
}
