using UnityEngine;

public class CloudStorageInitializer : MonoBehaviour
{
    private static CloudStorageInitializer _Instance;
    public static CloudStorageInitializer Instance { get { return _Instance; } }

    NativePlugin.Cloud.CloudStorage     _CS;
    NativePlugin.Cloud.CloudManager     _CM;
    NativePlugin.GPGSManager            _GPGS;

    private void Awake()
    {
        if (_Instance != null)
        {
            UnityEngine.Object.Destroy(this);
            return;
        }
        _Instance   = this;

        _GPGS = gameObject.AddComponent<NativePlugin.GPGSManager>();

#if UNITY_ANDROID
        _CS = gameObject.AddComponent<NativePlugin.Cloud.AndroidCloudStorage>();
#elif UNITY_IOS
#endif
        _CS.BeginInitialize();

#if UNITY_ANDROID
        _CM = gameObject.AddComponent<NativePlugin.Cloud.AndroidCloudManager>();
#elif UNITY_IOS
#endif
        _CM.BeginInitialize();
    }
    private void OnDestroy()
    {
        if (_Instance == this)
        {
            _Instance = null;
        }
    }
}
