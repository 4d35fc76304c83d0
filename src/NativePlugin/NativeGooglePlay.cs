/*
 * Bridges C# to a Java GameHelper object held by the Unity activity, and to the GoogleApiClient it
 * exposes. Initialize reads the activity's mGameHelper field and takes JNI global references.
 * Every other call forwards to a Java method or field on that object, so Initialize must run
 * first. Native error codes are cast into the CONNECTION_RESULT and ACTIVITY_RESULT enums and can
 * be paired in SignInFailureReason. Close releases the references and nulls the fields, which lets
 * Initialize run again afterwards.
 */
using System;
using UnityEngine;

namespace NativePlugin
{
/// <summary>
/// Native google play.
/// プラグインで使用するプロパティ、関数の定義をするクラス。
/// </summary>
public static class NativeGooglePlay
{
  public static AndroidJavaClass GameHelperClass;
  public static AndroidJavaObject GameHelper;

  public static AndroidJavaClass GoogleApiClientClass;
  public static AndroidJavaObject GoogleApiClient;

  /// <summary>
  /// Only read and written by OnStop, SetSignInLevel and GetSignInLevel. Nothing here passes it to
  /// the Java side.
  /// </summary>
  private static SIGN_IN_LEVEL mLevel;

  public static readonly string GameHelperPackage = "jp.co.fennefen.gamehelper.GameHelper";

  public enum SIGN_IN_LEVEL
  {
    NONE = 0,
    USER = 1,
    AUTH = 2,
  }

  /// <summary>
  /// Connection result.
  /// GameHelperのmServiceErrorCodeで利用。
  /// </summary>
  public enum CONNECTION_RESULT
  {
    SUCCESS = 0,
    SERVICE_MISSING = 1,
    SERVICE_VERSION_UPDATE_REQUIRED = 2,
    SERVICE_DISABLED = 3,
    SIGN_IN_REQUIRED = 4,
    INVALID_ACCOUNT = 5,
    RESOLUTION_REQUIRED = 6,
    NETWORK_ERROR = 7,
    INTERNAL_ERROR = 8,
    SERVICE_INVALID = 9,
    DEVELOPPER_ERROR = 10,
    LICENSE_CHECK_FAILED = 11,
    DRIVER_EXTERNAL_STRORAGE_REQUIRED = 1500,
    CANCELED = 13,
    TIMEOUT = 14,
    INTERRUPTED = 15,
    API_UNAVAILABLE = 16,

    NONE = -100,
  }

  /// <summary>
  /// Activity result.
  /// GameHelperのmActivityResultCodeで利用。
  /// </summary>
  public enum ACTIVITY_RESULT
  {
    OK = -1,
    CANCELED = 0,
    RECONNECT_REQUIRED = 10001,
    SIGN_IN_FAILED = 10002,
    LICENSE_FAILED = 10003,
    APP_MISCONFIGURED = 10004,
    LEFT_ROOM = 10005,
    NETWORK_FAILURE = 10006,
    INVALID_ROOM = 10008,
    SEND_REQUEST_FAILED = 10007,

    NONE = -100,
  }

  public struct SignInFailureReason
  {
    public CONNECTION_RESULT mConnectionResult;
    public ACTIVITY_RESULT mActivityResult;
    public override string ToString()
    {
      // Produces text such as "NETWORK_ERROR - CANCELED". A code with no matching member prints as
      // its number instead.
      return mConnectionResult.ToString() + " - " + mActivityResult.ToString();
    }
  }
	/** @brief 利用クライアント種別 @see GameHelper@mRequestedClients */
  public enum CLIENT
  {
    CLIENT_NONE = 0,
    CLIENT_GAMES = 1,
    CLIENT_PLUS = 2,
    CLIENT_APPSTATE = 4,
    CLIENT_SNAPSHOT = 8,
    /// <summary>
    /// Equal to 1|2|4|8, so it combines every client flag. Test a value from GetRequestedClients
    /// against a flag with bitwise AND.
    /// </summary>
    CLIENT_ALL = 15,
  }

  public static void Initialize()
  {
    // Makes repeated calls do nothing while GameHelper and its class are both held.
    if (isInitialized()) { return; }
    Debug.Log("[NativeGooglePlay] Begin initialize.");

    GameHelperClass = new AndroidJavaClass(GameHelperPackage);
    var activity = AndroidPluginHelper.GetActivity();
    // The GoogleApiClient is not fetched here. GetApiClient fetches it lazily on first use.
    GameHelper = activity.Get<AndroidJavaObject>("mGameHelper");
    GoogleApiClientClass = new AndroidJavaClass("com.google.android.gms.common.api.GoogleApiClient");

    NewGlobalRef(GameHelper); NewGlobalRef(GoogleApiClientClass);

    Debug.Log("[NativeGooglePlay] End initialize.");
  }

  public static bool isInitialized()
  {
    // GoogleApiClientClass plays no part in this check.
    return GameHelperClass != null && GameHelper != null;
  }
  /// <summary>
  /// Close this instance.
  /// </summary>
  public static void Close()
  {
    DeleteGlobalRef(ref GameHelper);
    DeleteGlobalRef(ref GoogleApiClientClass);
    DeleteGlobalRef(ref GoogleApiClient);
    return;
  }

  /// <summary>
  /// Gets the requested clients.
  /// </summary>
  /// <returns>The requested clients.</returns>
  public static int GetRequestedClients()
  {
    // Returns the raw integer bitmask, to be compared against the CLIENT flags.
    return GameHelper.Get<int>("mRequestedClients");
  }

  public static void OnStop()
  {
    mLevel = SIGN_IN_LEVEL.USER;
  }

  public static void SetSignInLevel(SIGN_IN_LEVEL level)
  {
    mLevel = level;
  }

  public static SIGN_IN_LEVEL GetSignInLevel()
  {
    return mLevel;
  }

  /// <summary>
  ///  GameHelperにサインイン要求をする。
  /// </summary>
  public static void SignIn()
  {
    // Sets the automatic attempt limit to 3 before starting a user-initiated sign-in.
    GameHelper.Call("setMaxAutoSignInAttempts", 3);
    GameHelper.Call("beginUserInitiatedSignIn");
  }

  /// <summary>
  ///  GameHelperにサインアウト要求をする。
  /// </summary>
  public static void SignOut()
  {
    GameHelper.Call("signOut");
  }

  /// <summary>
  /// サインインできているか。
  /// </summary>
  public static bool isSignedIn()
  {
    return GameHelper.Call<bool>("isSignedIn");
  }

  public static bool isSignInCancelled()
  {
    // Reads a Java field directly rather than calling a method, so the name must match the field
    // on GameHelper.
    return GameHelper.Get<bool>("mSignInCancelled");
  }

  public static bool isOnStopped()
  {
    return GameHelper.Get<bool>("mOnStopped");
  }

  public static bool isConnecting()
  {
    return GameHelper.Call<bool>("isConnecting");
  }

  /// <summary>
  /// Hases the sign in error.
  /// </summary>
  public static bool hasSignInError()
  {
    bool hasError = GameHelper.Call<bool>("hasSignInError");
    return hasError;
  }

  /// <summary>
  /// Gets the sign in error.
  /// </summary>
  /// <returns>The sign in error.</returns>
  public static SignInFailureReason GetSignInError()
  {
    var reason = new SignInFailureReason();
    reason.mConnectionResult = GetConnectionResult();
    reason.mActivityResult = GetActivityResult();
    return reason;
  }
  /// <summary>
  /// Gets the connection result.
  /// </summary>
  /// <returns>The connection result.</returns>
  public static CONNECTION_RESULT GetConnectionResult()
  {
    // The integer is cast without a range check. An unlisted code becomes an unnamed enum value
    // rather than an error.
    return (CONNECTION_RESULT)GameHelper.Call<int>("getServiceErrorCode");
  }

  /// <summary>
  /// Gets the activity result.
  /// </summary>
  /// <returns>The activity result.</returns>
  public static ACTIVITY_RESULT GetActivityResult()
  {
    return (ACTIVITY_RESULT)GameHelper.Call<int>("getActivityResultCode");
  }

  /// <summary>
  /// Notifies the on sign in.
	/// 未使用
  /// </summary>
  /// <param name="evt">Evt.</param>
  public static void NotifyOnSignIn(AndroidJavaObject evt)
  {
  }
  /// <summary>
  /// GoogleApiClientを返す。
  /// </summary>
  public static AndroidJavaObject GetApiClient()
  {
    // Fetched once and cached. After Close sets the field to null, the next call fetches the
    // client again.
    if (GoogleApiClient == null)
    {
      GoogleApiClient = GameHelper.Call<AndroidJavaObject>("getApiClient");
      NewGlobalRef(GoogleApiClient);
    }
		return GoogleApiClient;
  }

	public static bool isConnected()
	{
		// Reports the GoogleApiClient's connection state, not GameHelper's isSignedIn. The first
		// call also creates the cached client.
		return GetApiClient().Call<bool>("isConnected");
	}

  public static void ReconnectClient()
  {
    		GameHelper.Call("reconnectClient");
  }

  /// <summary>
  /// Returns the new global reference handle. The returned handle belongs to the caller.
  /// </summary>
  public static IntPtr NewGlobalRef(AndroidJavaClass cls)
  {
    return AndroidJNI.NewGlobalRef(cls.GetRawClass());
  }

  /// <summary>
  /// News the global reference.
  /// </summary>
  /// <returns>The global reference.</returns>
  /// <param name="obj">Object.</param>
  public static IntPtr NewGlobalRef(AndroidJavaObject obj)
  {
    var rawObj = obj.GetRawObject();
    var result = AndroidJNI.NewGlobalRef(rawObj);
    return result;
  }

  /// <summary>
  /// Deletes the global reference.
  /// </summary>
  /// <param name="cls">Class.</param>
  public static void DeleteGlobalRef(ref AndroidJavaClass cls)
  {
    // A null field is skipped, so Close can be called repeatedly. Because the parameter is passed
    // by ref, the caller's static field itself is set to null.
    if (cls == null) { return; }
    cls.Dispose();
    cls = null;
    return;
  }

  /// <summary>
  /// Deletes the global reference.
  /// </summary>
  public static void DeleteGlobalRef(ref AndroidJavaObject obj)
  {
    if (obj == null) { return; }
    obj.Dispose();
    obj = null;
    return;
  }
}
} // NativePlugin
