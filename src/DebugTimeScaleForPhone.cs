using UnityEngine;
/// <summary>
/// タイムスケールのデバッグ用クラス
/// </summary>
public class DebugTimeScaleForPhone : MonoBehaviour
{
	
}
