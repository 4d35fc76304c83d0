/*
 * The sleeping character of the dream scene. Its sleeping postures are the five posture columns of
 * the hit-joint table (which joints a posture lets the hit colliders use) and pick the camera
 * motions; a stage of DreamMan's table names the posture it is played in.
 */
using UnityEngine;

/// <summary>
/// 夢のプレイヤー
/// </summary>
public class DreamPLCtrl : MonoBehaviour
{
	/// <summary>
	/// 寝姿勢
	/// </summary>
	public enum SleepingPosture
	{
		Supine = 0,		// 仰向け
		Prone,			// うつ伏せ
		SideRight,		// 右向き
		SideLeft,		// 左向き
		Personal,		// キャラクター固有
	}
}
