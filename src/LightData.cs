/*
 * Stores three snapshots (morning, daytime and night) of this object's Light and local transform,
 * and applies one on request. Save methods copy the current Light values, local position and Euler
 * angles into a slot. Load methods write a slot back and then call LightCheck. The Light's enabled
 * flag is the AND of the slot's Enable and the scene-active flag pushed by LightController, so
 * either one can turn it off. The component registers with the LightController singleton while
 * enabled.
 */
using UnityEngine;
using System.Linq.Expressions;

using System;
using UnityEngine.Collections;
using UnityEngine.SceneManagement;



public class LightData : MonoBehaviour
{
    /// <summary>
    /// Pos and Rot are local to the parent, so a stored setting moves with the parent.
    /// </summary>
    [System.Serializable]
    public struct LightSetting
    {
        public bool Enable;
        public Vector3 Pos;
        public Vector3 Rot;
        public float Range;
        public Color Color;
        /// <summary>
        /// The range only limits the inspector slider; values stored by the Save methods are not
        /// clamped.
        /// </summary>
        [Range(0f, 8f)]
        public float Intensity;
    }

    [Header("朝情報")]
    public LightSetting Morning;

    [Header("昼情報")]
    public LightSetting Daytime;

    [Header("夜情報")]
    public LightSetting Night;

    /// <summary>
    /// These int fields hold no data; they carry the Button attributes, which name the Save and
    /// Load methods by string.
    /// </summary>
    [Header("セーブ(現在のライト情報を保存します)")]
    [Button("SaveMorning", "朝情報にセーブ")]
    public int _DummySM;
    [Button("SaveDaytime", "昼情報にセーブ")]
    public int _DummySD;
    [Button("SaveNight", "夜情報にセーブ")]
    public int _DummySN;

    [Header("ロード(保存した設定を反映します）")]
    [Button("LoadMorning", "朝情報をロード")]
    [Space(20)]
    public int _DummyLM;
    [Button("LoadDaytime", "昼情報をロード")]
    public int _DummyLD;
    [Button("LoadNight", "夜情報をロード")]
    public int _DummyLN;


  
    
	
	
    public void Start()
    {
       
    }

	public void Update () {
    
	}


    /// <summary>
    /// Needs a Light on the same object; every GetComponent&lt;Light&gt; call repeats the lookup.
    /// </summary>
    public void SaveMorning()
    {
        Morning.Enable = GetComponent<Light>().enabled;
        Morning.Pos = transform.localPosition;
        Morning.Rot = transform.localEulerAngles;
        Morning.Color = GetComponent<Light>().color;
        Morning.Intensity = GetComponent<Light>().intensity;
        Morning.Range = GetComponent<Light>().range;

    }

    public void SaveDaytime()
    {
        Daytime.Enable = GetComponent<Light>().enabled;
        Daytime.Pos = transform.localPosition;
        Daytime.Rot = transform.localEulerAngles;
        Daytime.Color = GetComponent<Light>().color;
        Daytime.Intensity = GetComponent<Light>().intensity;
        Daytime.Range = GetComponent<Light>().range;

    }
    public void SaveNight()
    {
        Night.Enable = GetComponent<Light>().enabled;
        Night.Pos = transform.localPosition;
        Night.Rot = transform.localEulerAngles;
        Night.Color = GetComponent<Light>().color;
        Night.Intensity = GetComponent<Light>().intensity;
        Night.Range = GetComponent<Light>().range;

    }

    /// <summary>
    /// The slot's Enable goes to isSetingEnabled rather than straight to Light.enabled, so an
    /// unfocused scene keeps the light off; LightCheck applies the combined value last.
    /// </summary>
    public void LoadMorning()
    {
        isSetingEnabled = Morning.Enable;
        transform.localPosition = Morning.Pos;
        transform.localEulerAngles = Morning.Rot;
        GetComponent<Light>().color = Morning.Color;
        GetComponent<Light>().intensity = Morning.Intensity;
        GetComponent<Light>().range = Morning.Range;
        LightCheck();


    }

    public void LoadDaytime()
    {
        isSetingEnabled = Daytime.Enable;
        transform.localPosition = Daytime.Pos;
        transform.localEulerAngles = Daytime.Rot;
        GetComponent<Light>().color = Daytime.Color;
        GetComponent<Light>().intensity = Daytime.Intensity;
        GetComponent<Light>().range = Daytime.Range;
        LightCheck();
    }
    public void LoadNight()
    {
        isSetingEnabled = Night.Enable;
        transform.localPosition = Night.Pos;
        transform.localEulerAngles = Night.Rot;
        GetComponent<Light>().color = Night.Color;
        GetComponent<Light>().intensity = Night.Intensity;
        GetComponent<Light>().range = Night.Range;
        LightCheck();
    }

    /// <summary>
    /// Registering raises the controller's refresh flag, so a newly enabled light picks up the
    /// current time-zone setting on the controller's next Update.
    /// </summary>
    public void OnEnable()
    {
        Singleton<LightController>.Ins.AddData(this);
    }
    public void OnDisable()
    {
        // Skips removal when the controller instance is null.
        if (Singleton<LightController>.Ins != null)
            Singleton<LightController>.Ins.RemoveData(this);
    }

    /// <summary>
    /// Both start true, so Light.enabled is left as it is until a Load or the lightenable setter
    /// runs LightCheck.
    /// </summary>
    bool isSceneAcitve = true;
    bool isSetingEnabled = true;

    public bool lightenable {
        set
        {
            isSceneAcitve = value;
            LightCheck();
        }
    }

    public void LightCheck()
    {
        // Example: Night.Enable true and the scene unfocused gives true && false, so the light is
        // off; when focus returns, isSceneAcitve turns true and the light comes back on without a
        // reload.
        GetComponent<Light>().enabled = isSceneAcitve && isSetingEnabled;
    }

  


}
