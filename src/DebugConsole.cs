/*
 * Empty component that marks itself with IDebugNonStop and defines no members.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniLinq;

public class DebugConsole : MonoBehaviour, IDebugNonStop
{
}
