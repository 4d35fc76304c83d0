/*
 * Empty component whose Start and Update do nothing.
 */
using UnityEngine;

public class ExitMonitor : MonoBehaviour 
{


	// Use this for initialization
	public void Start () 
	{
	}
	
	// Update is called once per frame
	public void Update () 
	{
	}
}
