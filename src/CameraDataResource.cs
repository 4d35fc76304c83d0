/*
 * Serializable camera setup record: an ID, position and rotation as separate float components, and
 * a field of view.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Lock;

[Serializable]
public struct CameraDataResource
{
	public string	ID;
	public System.Single	PositionX;
	public System.Single	PositionY;
	public System.Single	PositionZ;
	public System.Single	RotationX;
	public System.Single	RotationY;
	public System.Single	RotationZ;
	public System.Single	fieldOfView;
};
