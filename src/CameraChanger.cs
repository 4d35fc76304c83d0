/*
 * Switches the monitoring room's view between its cameras: CameraMain is the camera on this
 * object, CameraEvent the camera that EventCamera places for an event. Change enables the chosen
 * one and disables the other.
 */
using UnityEngine;

public class CameraChanger : Singleton<CameraChanger>
{
	public enum MonitoringCameraType
	{
		CameraMain,
		CameraEvent,
	}

	public void Change(MonitoringCameraType type)
	{
		bool isEvent = (type == MonitoringCameraType.CameraEvent);
		GetComponent<Camera>().enabled = !isEvent;
		FindObjectOfType<EventCamera>().TargetCamera.enabled = isEvent;
	}
}
