/*
 * Each time the camera finishes rendering, copies the two inspector colors into the shader's
 * _ToneColor and _ScaleColor and blits the frame through the material; ExecuteInEditMode makes
 * this run in the editor too.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using UnityStandardAssets.ImageEffects;


[AddComponentMenu("Image Effects/Color Adjustments/ToneColor")]
[ExecuteInEditMode]
public class SepiaToneEffect : ImageEffectBase
{
	/// <summary>トーンカラー</summary>
	[SerializeField]
	[Header("トーン色")]
	private Color _ColorTone;


	/// <summary>カラースケール</summary>
	[SerializeField]
	[Header("カラースケール")]
	private Color _ColorScale;




	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		material.SetColor("_ToneColor", this._ColorTone);
		material.SetColor("_ScaleColor", this._ColorScale);
		Graphics.Blit(source, destination, material);
	}
}
