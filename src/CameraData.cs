/*
 * One event-camera preset: its ID, the camera's local position and rotation (Euler angles) and
 * field of view, as EventCamera applies them.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraData
{
	public string ID;
	public Vector3 Position;
	public Vector3 Rotation;
	public float fieldOfView;
}
