/*
 * Sends an event to an object and every object below it, active or not, through ExecuteEvents.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public static class ExecuteEventsEx
{
    public static void ExecuteChildrens<T>(GameObject root, BaseEventData eventData, ExecuteEvents.EventFunction<T> functor) where T : IEventSystemHandler
    {
        foreach (var child in root.GetComponentsInChildren<Transform>(true))
        {
            ExecuteEvents.Execute<T>(child.gameObject, eventData, functor);
        }
    }
}
