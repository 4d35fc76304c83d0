/*
 * The footer's shop notice: OpenAndIn shows it and plays its slide-in, Out plays its slide-out and
 * Close hides it. It starts hidden.
 */
using UnityEngine;

namespace UI
{
	/// <summary>
	/// ショップの説明テキストのアニメーション
	/// </summary>
	public class UIAboutShopText : UIMonoBehaviour
	{
		private Animator _Animator;

		private void Awake()
		{
			_Animator = GetComponent<Animator>();
			gameObject.SetActive(false);
		}

		public void OpenAndIn()
		{
			gameObject.SetActive(true);
			_Animator.Play("In", 0, 0f);
		}

		public void Out()
		{
			_Animator.Play("Out");
		}

		public void Close()
		{
			gameObject.SetActive(false);
		}
	}
}
