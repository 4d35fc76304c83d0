using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniLinq;

/// <summary>
/// 開発中にログを表示
/// </summary>
[ExecuteInEditMode]
public class DebugDisp : MonoBehaviour, IDebugNonStop
{
}
