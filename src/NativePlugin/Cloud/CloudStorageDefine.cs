/*
 * Declarations for native cloud saves: two structs whose layout must match native code, Java class
 * names for Android, iOS entry points, a status-code enum and keys for dialog text. The iOS bridge
 * reports progress through boolean and status queries and moves data as a buffer address plus a
 * byte count passed by reference.
 */
using UnityEngine;
using System;

namespace NativePlugin.Cloud
{
	/// <summary>
	/// Sequential layout with Pack = 8 fixes field order and alignment; reordering or adding fields
	/// changes the bytes that native code reads.
	/// </summary>
	[Serializable,System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential,Pack = 8)]
	public struct SYSTEM_INFO
	{
		public uint nativeDataVersion;
		public uint headerSize;
	};

	[Serializable,System.Runtime.InteropServices.StructLayout( System.Runtime.InteropServices.LayoutKind.Sequential,Pack = 8 )]
	public struct HEADER
	{
		public uint systemVersion;
		public uint appVersion;
		public uint dataSize;
		/// <summary>
		/// ByValTStr stores these strings in the struct as fixed buffers of 64 and 128 characters,
		/// so longer values are cut off and the struct size stays constant.
		/// </summary>
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr,SizeConst = 64)]public string lastModifiedTime;
		[System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.ByValTStr,SizeConst = 128 )] public string model;
	};

	public static class ACSDefine
	{
		/// <summary>
		/// Fully qualified Java class names, kept as constants for the Android side.
		/// </summary>
		public const string UPActivityName = "com.unity3d.player.UnityPlayer";
		public const string OverrideActivity = "jp.co.fennefen.palm.OverrideActivity";
		public const string GoogleApiClient = "com.google.android.gms.common.api.GoogleApiClient";
		public const string SaveGame = "jp.co.fennefen.savegame.SaveGame";
	}

	/// <summary>
	/// "__Internal" binds each extern to a function linked statically into the iOS app itself, so
	/// these calls only resolve in an iOS build.
	/// </summary>
	public static class iOSCloudStorageBridge
	{
		//☆共通処理
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern Int32 getStatus();
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern uint getInitStatus();
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern uint getResolveStatus();
		/// <summary>
		/// Completion is reported through these boolean queries rather than callbacks, so the
		/// result of an operation is known only by checking them after it starts.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern bool isReadFinished();
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern bool isWriteFinished();
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern bool isRemoveFinished();
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern bool isReadVersionFinished();
		/// <summary>
		/// Through ref IntPtr and ref Int32 the native side can read and replace a buffer address
		/// and its byte count in the caller's variables; the IntPtr carries only an address, not
		/// the data.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern void syncByteData ( ref System.IntPtr rawData,ref Int32 rawDataSize );

		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern void syncVersionData ( ref System.IntPtr rawData,ref Int32 rawDataSize );

		//☆S-CloudAPI
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern void initialize();
        [System.Runtime.InteropServices.DllImport("__Internal")]
        public static extern bool isInitialized();
        [System.Runtime.InteropServices.DllImport("__Internal")]
        public static extern bool isAvailable();
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern void begin();
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern void end();
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern bool isDocumentBusy(uint stateKey);
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern void readDocument(uint stateKey,ref System.IntPtr rawData,ref Int32 rawDataSize);
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern void writeDocument(uint stateKey,ref System.IntPtr rawData,ref Int32 rawDataSize);
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern void removeDocument(uint stateKey);

		/// <summary>
		/// Conflicts are keyed by stateKey: countConflictVersions gives the count,
		/// readConflictVersion reads one version by index, and a version is chosen either by its
		/// entry and version handles or by its index.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern void readCurrentVersion(uint stateKey,ref System.IntPtr entry , ref System.IntPtr version,ref System.IntPtr rawData,ref Int32 rawDataSize);
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern uint countConflictVersions(uint stateKey);
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern void readConflictVersion(uint stateKey,uint index,ref System.IntPtr entry,ref System.IntPtr version,ref System.IntPtr rawData,ref Int32 rawDataSize);
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern void resolveConflict(uint stateKey,System.IntPtr entry,System.IntPtr version);
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern void resolveConflictIndex(uint stateKey,Int32 index);

		//☆SystemInfo
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern string getDeviceName();
		/// <summary>
		/// The marshaler turns the returned native string into a managed one and frees the native
		/// pointer, so the native side must return a heap-allocated copy.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern string getDeviceModel();
	}

	/// <summary>
	/// Codes fall into groups: 0 to 6 are general and network results, 15 is a timeout, and 4000 to
	/// 4006 are snapshot failures.
	/// </summary>
	public enum STATUS_CODE
	{
		OK = 0,
		INTERNAL_ERROR = 1,
		CLIENT_RECONNECT_REQUIRED = 2,
		NETWORK_ERROR_STALE_DATA = 3,
		NETWORK_ERROR_NO_DATA = 4,
		NETWORK_ERROR_OPERATION_DEFERRED = 5,
		NETWORK_ERROR_OPERATION_FAILED = 6,
		TIMEOUT = 15,
		SNAPSHOT_NOT_FOUND = 4000,
		SNAPSHOT_CREATION_FAILED = 4001,
		SNAPSHOT_CONTENTS_UNAVAILABLE = 4002,
		SNAPSHOT_COMMIT_FAILED = 4003,
		SNAPSHOT_CONFLICT = 4004,
		SNAPSHOT_FOLDER_UNAVAILABLE = 4005,
		SNAPSHOT_CONFLICT_MISSING = 4006,
	};
	/// <summary>
	/// Keys for the text parts of a dialog: title, message, buttons and item lists.
	/// </summary>
	public enum UI
	{
		Title,
		Message,
		Ok,
		Cancel,
		Items,
		SubItems,
	};
}
