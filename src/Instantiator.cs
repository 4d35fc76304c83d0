/*
 * Creates a GameObject named after a component type, adds that component, and parents it.
 */
using System;
using UnityEngine;

public class Instantiator : MonoBehaviour
{
	public static void CreateInstance(Type type,Transform parent)
	{
		var obj = new GameObject(type.Name);
		obj.AddComponent(type);
		obj.transform.SetParent(parent);

	}

}
