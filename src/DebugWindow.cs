using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniLinq;

/// <summary>
/// 開発中に使用する情報を表示するクラス
/// </summary>
[RequireComponent(typeof(DebugConsole))]
public class DebugWindow : MonoBehaviour
{

}
