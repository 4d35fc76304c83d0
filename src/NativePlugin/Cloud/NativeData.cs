/*
 * Holds one save record as a fixed-layout system-info struct, a header struct and a raw payload,
 * and converts it to and from a single byte array. Pack marshals both structs to their binary
 * layout and appends the payload. Unpack reverses this, using the header size stored inside the
 * system-info block to find where the payload starts. alloc and write resize the payload and keep
 * mRawDataSize equal to its length.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Linq;

namespace NativePlugin.Cloud
{ 
    public class NativeData
    {
        public const uint NATIVEDATA_VERSION = 0;

        public SYSTEM_INFO    mSysInfo;             //!< ネイティブデータのシステム情報
        public HEADER       mHeader;                //!< ネイティブデータのヘッダ
        [HideInInspector]
        public byte[]       mRawData;               //!< ヘッダを除いたネイティブデータのペイロード
        [HideInInspector]
        public uint         mRawDataSize;           //!< mRawDataのバイトサイズ

        /// <summary>
        /// SYSTEM-INFOの構造体サイズ
        /// </summary>
        private static uint?    _SysInfoSize;
        /// <summary>
        /// The marshal size of SYSTEM_INFO is computed on the first read and cached; Unpack uses it
        /// as the offset where the header starts.
        /// </summary>
        public static uint SysInfoSize {
            get {
                if (_SysInfoSize.HasValue) return _SysInfoSize.Value;
                return (_SysInfoSize = (uint)Marshal.SizeOf(typeof(SYSTEM_INFO))).Value;
            }
        }

        public NativeData()
        {
            InitializeSysInfo();
            mHeader = new HEADER();
            mRawData = null;
            mRawDataSize = 0;
        }

        private void InitializeSysInfo()
        {
            mSysInfo = new SYSTEM_INFO();
            // Stores the marshal size of HEADER in the data itself, and Unpack reads it back to
            // find where the payload begins.
            mSysInfo.headerSize         = (uint)Marshal.SizeOf(typeof(HEADER));
            mSysInfo.nativeDataVersion  = NATIVEDATA_VERSION;
        }

        /// <summary>
        /// Resizes the payload and keeps the first min(old, new) bytes: going from 8 to 4 keeps
        /// bytes 0-3, and going from 4 to 8 keeps them and zero-fills bytes 4-7. A null buffer has
        /// size 0, so nothing is copied from it.
        /// </summary>
        public void alloc(uint size)
        {
            // The same size keeps the existing array and its contents.
            if (mRawDataSize == size) return;
            byte[]  tmp     = mRawData;
            mRawData        = new byte[size];
            for (int i=0, num=Mathf.Min((int)size, (int)mRawDataSize); i<num; i++)
            {
                mRawData[i] = tmp[i];
            }
            mRawDataSize    = size;
        }

        public const string DATE_FORMAT = "yy/MM/dd HH:mm:ss";

        /// <summary>
        /// Zeroes the header versions and size, stamps the current time and device model, and
        /// zeroes the payload without changing its length.
        /// </summary>
        public void clear()
        {
            mHeader.systemVersion = 0u;
            mHeader.appVersion = 0u;
            mHeader.dataSize = 0;
            mHeader.lastModifiedTime = DateTime.Now.ToString(DATE_FORMAT);
            mHeader.model = SystemInfo.deviceModel;
            clearBuffer();
        }

        public void clearBuffer()
        {
            if (mRawData == null) return;
            for (int i=0, num=mRawData.Length; i<num; ++i)
            {
                mRawData[i] = 0;
            }
        }

        /// <summary>
        /// Marshals the struct into unmanaged memory of its marshal size and copies those bytes
        /// out, which gives its fixed binary layout; the memory is freed before returning.
        /// </summary>
        public byte[] SysInfoToBytes()
        {
            int length  = Marshal.SizeOf(typeof(SYSTEM_INFO));
            IntPtr ptr = Marshal.AllocHGlobal(length);
            Marshal.StructureToPtr(mSysInfo, ptr, false);
            
            byte[] bytes = new byte[length];
            Marshal.Copy(ptr, bytes, 0, length);
            Marshal.FreeHGlobal(ptr);

            return bytes;
        }
        public SYSTEM_INFO ToSysInfo(IntPtr ptr)
        {
            return (SYSTEM_INFO)Marshal.PtrToStructure(ptr, typeof(SYSTEM_INFO));
        }
        public SYSTEM_INFO ToSysInfo(byte[] bytes)
        {
            // Short input is zero-padded to the struct size so PtrToStructure reads only owned
            // memory; longer input is used as it is, and bytes past the struct are ignored.
            bytes = FitToSize(bytes, Marshal.SizeOf(typeof(SYSTEM_INFO)));
            // Pinned so the array cannot move while the struct is read from its address.
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            SYSTEM_INFO tmp = (SYSTEM_INFO)Marshal.PtrToStructure(
                handle.AddrOfPinnedObject(),
                typeof(SYSTEM_INFO));
            handle.Free();
            return tmp;
        }
        public byte[] HeaderToBytes()
        {
            int length = Marshal.SizeOf(typeof(HEADER));
            IntPtr ptr = Marshal.AllocHGlobal(length);
            Marshal.StructureToPtr(mHeader, ptr, false);

            byte[] bytes = new byte[length];
            Marshal.Copy(ptr, bytes, 0, length);
            Marshal.FreeHGlobal(ptr);

            return bytes;
        }
        public HEADER ToHeader(IntPtr ptr)
        {
            return (HEADER)Marshal.PtrToStructure(ptr, typeof(HEADER));
        }
        public HEADER ToHeader(byte[] bytes)
        {
            bytes = FitToSize(bytes, Marshal.SizeOf(typeof(HEADER)));
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            HEADER tmp = (HEADER)Marshal.PtrToStructure(
                handle.AddrOfPinnedObject(),
                typeof(HEADER));
            handle.Free();
            return tmp;
        }

        private static byte[] FitToSize(byte[] bytes, int length)
        {
            if (bytes == null || bytes.Length >= length) return bytes;
            byte[] buffer = new byte[length];
            Buffer.BlockCopy(bytes, 0, buffer, 0, bytes.Length);
            return buffer;
        }

        /// <summary>
        /// Resizes the buffer to the length of data before copying, so shorter data shrinks the
        /// buffer.
        /// </summary>
        public void write(byte[] data)
        {
            var size    = (uint)data.Length;
            alloc(size);
            for(int i=0; i<size; i++)
            {
                mRawData[i] = data[i];
            }
        }

        /// <summary>
        /// Layout is the system-info bytes, then the header bytes, then the payload, with no length
        /// fields between them.
        /// </summary>
        public byte[] Pack()
        {
            var sys = SysInfoToBytes();
            var header = HeaderToBytes();
            var data = sys.Concat(header).ToArray();
            return data.Concat(mRawData).ToArray();
        }

        /// <summary>
        /// System-info is read at a fixed size, the header length comes from its headerSize, and
        /// the rest is payload. For example, with 12-byte system-info, headerSize 40 and 100 bytes
        /// of data, the header is bytes 12-51 and the payload is bytes 52-99 (48 bytes). GetRange
        /// throws if data is shorter than the two blocks.
        /// </summary>
        public void Unpack(byte[] data)
        {
            int size = (int)SysInfoSize;
            var sp = data.ToList().GetRange(0, size);
            mSysInfo = ToSysInfo(sp.ToArray());

            var hs = (int)mSysInfo.headerSize;
            var hp = data.ToList().GetRange(size, hs);
            mHeader = ToHeader(hp.ToArray());
            HeaderVersionControl();
            int length = (data.Length - hs - size);
            var rp = data.ToList().GetRange(hs + size, length);
            write(rp.ToArray());
        }

        /// <summary>
        /// Runs after the header is read; for nativeDataVersion 0 it returns and leaves the header
        /// as read.
        /// </summary>
        public void HeaderVersionControl()
        {
            if (mSysInfo.nativeDataVersion == 0)
            {
                return;
            }
        }
    }
}
