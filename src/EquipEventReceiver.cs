/*
 * Forwards OnPlay and OnEnd, with their number, to the nearest MonitorPlayerController among the
 * parents, logging each call first. A receiver marked isDummy ignores both, and with no controller
 * found the calls are only logged.
 */
using UnityEngine;

/// <summary>
/// 衣装のイベントを感知するスクリプト
/// </summary>
public class EquipEventReceiver : MonoBehaviour
{

  /// <summary>
  /// ダミーレシーバー
  /// </summary>
  public bool isDummy = false;

  MonitorPlayerController _mplc;
  public MonitorPlayerController mplc
  {
    get
    {
      _mplc = _mplc ?? GetComponentInParent<MonitorPlayerController>();
      return _mplc;
    }
  }

  public void OnPlay(int constNo)
  {
    if (isDummy)
    {
      return;
    }

    MonitoringSystem.Ins.Log(this, "OnPlay " + constNo);
    if (mplc != null)
    {
      mplc.SetOnConstItemByAnimation(constNo);
    }
  }

  public void OnEnd(int constNo)
  {
    if (isDummy)
    {
      return;
    }

    MonitoringSystem.Ins.Log(this, "OnEnd " + constNo);
    if (mplc != null)
    {
      mplc.SetOffConstItemByAnimation(constNo);
    }
  }
}
