/*
 * The saved list of event-camera presets (Data/EventCameraData<chara>, JSON). Each entry is kept
 * as a flat CameraDataResource; Load turns them into CameraData for EventCamera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventCameraSaveData
{
	public List<CameraDataResource> List = new List<CameraDataResource>();

	public List<CameraData> Load()
	{
		var result = new List<CameraData>();
		foreach (var res in List)
		{
			var data = new CameraData();
			data.ID = res.ID;
			data.Position = new Vector3(res.PositionX, res.PositionY, res.PositionZ);
			data.Rotation = new Vector3(res.RotationX, res.RotationY, res.RotationZ);
			data.fieldOfView = res.fieldOfView;
			result.Add(data);
		}
		return result;
	}
}
