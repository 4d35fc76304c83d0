/*
 * Graphic raycaster whose sortOrderPriority comes from the serialized priority field, which the
 * event system uses to order it against other raycasters; Collect returns the raycaster itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Internal;

public class CustomGraphicRaycaster : UnityEngine.UI.GraphicRaycaster, IRaycastCollector, IEventSystemHandler
{
    public int priority = 0;
    public override int sortOrderPriority
    {
        get
        {
            return priority;
        }
    }

    public BaseRaycaster Collect()
    {
        return this;
    }
}
