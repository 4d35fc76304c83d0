/*
 * Plays an SE from an animation event unless isDummy is set; with isMonitoring set, it plays only
 * while the monitoring system exists and its scene controller has focus.
 */
using UnityEngine;

public class EventSeReceiver : MonoBehaviour
{
    [SerializeField]
    private bool isDummy;
    [SerializeField]
    private bool isMonitoring;

    public void EventSe(int id)
    {
        if (isDummy == false)
        {
            if (isMonitoring)
            {
                if (Singleton<MonitoringSystem>.Ins != null && Singleton<MonitoringSystem>.Ins.MonitoringSceneController.IsFocus)
                {
                   SoundMan.RequestSE(id);
                }
            }
            else
            {
                SoundMan.RequestSE(id);
            }
        }
    }
}
