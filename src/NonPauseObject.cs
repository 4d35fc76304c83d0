/*
 * Empty marker: PauseManager skips every behaviour on a GameObject carrying it.
 */
using UnityEngine;

public class NonPauseObject : MonoBehaviour
{

}
