/*
 * Holds the event-camera presets for the active character and applies one by ID to the child
 * EventCamera, then switches to it through CameraChanger. Awake finds the child and its Camera and
 * loads the list, so SetCamera depends on Awake having run; ExecuteInEditMode makes that happen in
 * the editor too.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class EventCamera : MonoBehaviour
{
  const string SAVEPATHHaruto = "Data/EventCameraDataHaruto";
  const string SAVEPATHAoi = "Data/EventCameraDataAoi";

  public List<CameraData> DataList;
  public Transform TargetTransform;
  public Camera TargetCamera;

  private void Awake()
  {
    // カメラ情報取得
    TargetTransform = this.transform.FindChild("EventCamera");
    TargetCamera = TargetTransform.GetComponent<Camera>();

    // リソース読み込み
    ResourceLoad();
  }


  /// <summary>
  /// Unknown IDs leave both the camera and the active camera type unchanged.
  /// </summary>
  public void SetCamera(string id)
  {
    var data = GetData(id);
    if( data == null)
    {
      return;
    }

    // 座標を設定
    TargetTransform.localPosition    = data.Position;
    TargetTransform.localEulerAngles = data.Rotation;
    TargetCamera.fieldOfView         = data.fieldOfView;

    // カメラ切り替え処理
    Singleton<CameraChanger>.Ins.Change(CameraChanger.MonitoringCameraType.CameraEvent);
  }


  public void ResourceLoad()
  {
    // 設定情報を読み込み
    var savedata = TextAssetUtility.OpenAsset<EventCameraSaveData>(GetSavePath());
    DataList = savedata.Load();
  }

  private string GetSavePath()
  {
    if (MainSystem.Ins == null)
    {
      return SAVEPATHHaruto;
    }

    // CharacterNoNow equal to 1 picks the second path constant; any other number, or no MainSystem
    // instance, picks the first.
    return MainSystem.Ins.CharacterNoNow == 1 ? SAVEPATHAoi : SAVEPATHHaruto;
  }

  /// <summary>
  /// データを取得する
  /// </summary>
  private CameraData GetData(string ID)
  {
    // Linear search; if IDs repeat, the first match wins.
    for( int i=0; i<DataList.Count; i++)
    {
      if (DataList[i].ID == ID)
      {
        return DataList[i];
      }
    }

    return null;
  }

}
