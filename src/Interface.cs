/*
 * Single-method callback interfaces for components that react to the named events.
 */
using UnityEngine;

public interface IPrefsBrokenDetection
{
    void OnPrefsBrokenDetected();
}

public interface IInitializer
{
	void OnTriggerInitialize();
}
