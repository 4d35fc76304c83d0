using UnityEngine;
using UnityEngine.UI;
using System;
#if UNITY_EDITOR
using UnityEditor;
#endif

#if DEFINE_RELEASE
#else
using static StillMan;
#endif

// Still表示用のContoroller用スクリプト.
public class StillController : Singleton<StillController>
{
	// 拡大表示の状態.
	private enum State
	{
		Init,	// 初期化.
		Wait,	// 待機中.
		WaitToZoom, // 待機から拡大.
		Zoom,	// 拡大中.
		ZoomToWait, // 拡大から待機,
	}
	// 拡大制御用ステートマシンクラス.
	[System.Serializable]
	private class StateMachine : StateMachine<State> { }

	// データ保存用変数.
	private StillMan.StillTableData _DispData;

	private bool _IsDispStill = false;
	private StateMachine _StateMachine = new StateMachine();

	// スチル画像.
	private Image _StillImage;
	private Image _ItemImage;
	private Image _BgImage;

	private UIButton _BackButton;
	private StillGet _StillGetAnim;
	private CloseButton _CloseButton;

	private float _SizeFitScale;

	[SerializeField]
	private AnimationCurve _AnimCurve;

	public bool IsDispStill
	{
		get { return _IsDispStill;}
	}

	// 初期化.
	void Awake()
	{
		DestroyIfHaveInstance();

		_StillImage = this.GetDeepChildComponent<Image>("StillPanel");
		_ItemImage = this.GetDeepChildComponent<Image>("Item");
		_BgImage = this.GetDeepChildComponent<Image>("Image");

		_BackButton = this.GetDeepChildComponent<UIButton>("MessageHome");
		var pushStillMenu = this.GetDeepChildComponent<Animator>("StillGet");
		_StillGetAnim = new StillGet(pushStillMenu);

		var messageHomeGroup = this.GetDeepChildComponent<CanvasGroup>("MessageHome");
		_CloseButton = new CloseButton(messageHomeGroup);

		Debug.Log(StringExtensions.Orange("[StillController]") + "[Awake]");
		// 非表示.
		gameObject.SetActive( false );

		SetupButton();
		SetupState();
	}

	// 画面比率に合わせた拡大率を求める.
	private void Start()
	{
		_SizeFitScale = (float)Screen.width / (float)Screen.height * 1.3333334f;
	}

	// 毎フレームの処理.
	private void Update()
	{
		_StillGetAnim.UpdateState();
		_StateMachine.UpdateState();
		_CloseButton.UpdateState();

        if(Input.GetKeyDown(KeyCode.Escape))
        {
            _BackButton.Action();
        }
	}

	// Stillを開く.
	public void OpenStill( StillMan.StillTableData data ,bool isDispGet = false)
	{
		//ダイアログが開いてる場合は表示しない
		if (IsDispStill){
			return;
		}
		Debug.Log(StringExtensions.Orange("[StillController]") + "[OpenStill(0)]");
		_ItemImage.enabled = false;
		_StillImage.enabled = true;
		Color imageColor = _BgImage.color;
		imageColor.a = 1f;
		_BgImage.color = imageColor;
		Sprite s = ResourceManager.GetSprite(data.Path);
		_StillImage.sprite = s;

		gameObject.SetActive( true );
		_IsDispStill = true;
		Singleton<CornerButton>.Ins.setVisible(false);

		if(isDispGet){
			_StillGetAnim.Open();
		}else{
			_StillGetAnim.Close();
		}
		_StateMachine.SetState(State.Wait, true, true);
	}

	// Stillを開く.
	public void OpenStill(string stillPath)
	{
		//ダイアログが開いてる場合は表示しない
		if (IsDispStill){
			return;
		}
		Debug.Log(StringExtensions.Orange("[StillController]") + "[OpenStill(1)]");
		_ItemImage.enabled = false;
		_StillImage.enabled = true;
		Color imageColor = _BgImage.color;
		imageColor.a = 1f;
		_BgImage.color = imageColor;
		Sprite s = ResourceManager.GetSprite(stillPath);
		_StillImage.sprite = s;


		gameObject.SetActive( true );
		_IsDispStill = true;
		Singleton<CornerButton>.Ins.setVisible(false);
		_StateMachine.SetState(State.Wait, true, true);
	}

	public void OpenItem(string stillPath)
	{
		//ダイアログが開いてる場合は表示しない
		if (IsDispStill){
			return;
		}
		Debug.Log(StringExtensions.Orange("[StillController]") + "[OpenItem]");
		_StillImage.enabled = false;
		_ItemImage.enabled = true;
		Color imageColor = _BgImage.color;
		imageColor.a = 240f / 255f;
		_BgImage.color = imageColor;
		Sprite s = ResourceManager.GetSprite(stillPath);
		_ItemImage.sprite = s;


		gameObject.SetActive( true );
		_IsDispStill = true;
		Singleton<CornerButton>.Ins.setVisible(false);
		_StateMachine.SetState(State.Wait, true, true);
	}

	/// <summary>
	/// 表示中フラグを下ろす
	/// </summary>
	public void SetFalseDispStillFlag()
	{
		Debug.Log(StringExtensions.Orange("[StillController]") + "[SetFalseDispStillFlag]");
		_IsDispStill = false;
	}

	/// <summary>
	/// ステートの設定
	/// </summary>
	private void SetupState()
	{
		_StateMachine.SetStateMachineName<StillController>(this);

		SetupStateInit();
		SetupStateWait();
		SetupStateWaitToZoom();
		SetupStateZoom();
		SetupStateZoomToWait();

		_StateMachine.SetState( State.Wait, true, true );
	}

	/// <summary>
	/// 初期化状態の設定
	/// </summary>
	private void SetupStateInit()
	{
		State state = State.Init;
		System.Action start = delegate()
		{
		};
		System.Action update = delegate()
		{
		};
		System.Action end = delegate()
		{

		};
		_StateMachine.Add( state, start, update, end );
	}


	private void SetupStateWait()
	{
		State state = State.Wait;
		System.Action start = delegate()
		{
			_StillImage.transform.localScale = Vector3.one * 1f;
		};
		System.Action update = delegate()
		{
			if(Input.GetMouseButtonDown(0))
			{
				_StateMachine.SetState( State.WaitToZoom, true, true );
			}
		};
		System.Action end = delegate()
		{
		
		};
		_StateMachine.Add( state, start, update, end );
	}

	private void SetupStateWaitToZoom()
	{
		State state = State.WaitToZoom;
		GameTimer timer = new GameTimer( 0.1f, false );
		System.Action start = delegate()
		{
			timer.ResetTime();
			_StillImage.transform.localScale = Vector3.one * 1f;
		};
		System.Action update = delegate()
		{
			timer.Update();
			_StillImage.transform.localScale = Vector3.one * (1f + (_SizeFitScale - 1f) * _AnimCurve.Evaluate(timer.TimeRate));
			if(timer.IsTimeUp())
			{
				_StateMachine.SetState( State.Zoom, true, true );
			}
		};
		System.Action end = delegate()
		{
		
		};
		_StateMachine.Add( state, start, update, end );
	}

	private void SetupStateZoom()
	{
		State state = State.Zoom;
		System.Action start = delegate()
		{
			_StillImage.transform.localScale = Vector3.one * _SizeFitScale;
		};
		System.Action update = delegate()
		{
			if(Input.GetMouseButtonDown(0))
			{
				_StateMachine.SetState( State.ZoomToWait, true, true );
			}
		};
		System.Action end = delegate()
		{
		
		};
		_StateMachine.Add( state, start, update, end );
	}

	private void SetupStateZoomToWait()
	{
		State state = State.ZoomToWait;
		GameTimer timer = new GameTimer( 0.1f, false );
		System.Action start = delegate()
		{
			timer.ResetTime();
			_StillImage.transform.localScale = Vector3.one * _SizeFitScale;
		};
		System.Action update = delegate()
		{
			timer.Update();
			_StillImage.transform.localScale = Vector3.one * (1f + (_SizeFitScale - 1f) * _AnimCurve.Evaluate(1f-timer.TimeRate));
			if(timer.IsTimeUp())
			{
				_StateMachine.SetState( State.Wait, true, true );
			}
		};
		System.Action end = delegate()
		{
		
		};
		_StateMachine.Add( state, start, update, end );
	}

	// ボタンの設定.
	private void SetupButton()
	{
		System.Action pushBack = delegate()
		{
			if(!IsDispStill){
				return;
			}
			Singleton<DialogSystem>.Ins.SetActiveRaycaster(true);
			SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);
			_StillImage.overrideSprite = null;
			Debug.Log(StringExtensions.Orange("[StillController]") + "[SetupButton(pushBack)]");
			gameObject.SetActive( false );
			_IsDispStill = false;

			Singleton<CornerButton>.Ins.setVisible(true);
		};
		_BackButton.SetupAction(pushBack);
	}

	private class CloseButton
	{
		private enum State
		{
			Init,
			Open,
			Wait,
			Close,
		}
		private class StateMachine : StateMachine<State>{}
		private StateMachine _StateMachine = new StateMachine();

		private CanvasGroup _CanvasGroupe;


		public CloseButton(CanvasGroup cg)
		{
			_CanvasGroupe = cg;
			SetupState();
			_StateMachine.SetState( State.Open, true, true );
		}

		public void UpdateState()
		{
			_StateMachine.UpdateState();
		}

		private void SetupState()
		{
			SetupStateInit();
			SetupStateOpen();
			SetupStateWait();
			SetupStateClose();
		}
		
		private void SetupStateInit()
		{
			State state = State.Init;
			_StateMachine.Add(state);
		}

		private void SetupStateOpen()
		{
			State state = State.Open;
			GameTimer timer = new GameTimer( 0.25f, false);
			System.Action start = delegate()
			{
				_CanvasGroupe.interactable = true;
				_CanvasGroupe.alpha = 0f;
				timer.ResetTime();
			};
			System.Action update = delegate()
			{
				timer.Update();
				_CanvasGroupe.alpha = timer.TimeRate;

				if( timer.IsTimeUp() )
				{
					_StateMachine.SetState( State.Wait, true, true );
				}
			};
			System.Action end = delegate()
			{

			};
			_StateMachine.Add( state, start, update, end );
		}

		private void SetupStateWait()
		{
			State state = State.Wait;
			GameTimer timer = new GameTimer( 2.5f, false );
			System.Action start = delegate(){
				_CanvasGroupe.interactable = true;
				_CanvasGroupe.alpha = 1f;
				timer.ResetTime();
			};
			System.Action update = delegate(){
				if(Input.GetMouseButtonDown(0))
				{
					_StateMachine.SetState( State.Open, true, true );
					return;
				}
				if(timer.Update())
				{
					_StateMachine.SetState( State.Close, true, true );
				}
			};
			System.Action end = delegate()
			{

			};
			_StateMachine.Add( state, start, update, end );
		}

		private void SetupStateClose()
		{
			State state = State.Close;
			GameTimer timer = new GameTimer( 1f, false);
			System.Action start = delegate()
			{
				_CanvasGroupe.interactable = false;
				_CanvasGroupe.alpha = 1f;
				timer.ResetTime();
			};
			System.Action update = delegate()
			{
				timer.Update();
				_CanvasGroupe.alpha = (1f - timer.TimeRate);
				if(Input.GetMouseButtonDown(0))
				{
					_StateMachine.SetState( State.Open, true, true );
					return;
				}
			};
			System.Action end = delegate()
			{

			};
			_StateMachine.Add( state, start, update, end );
		}
	}

	private class StillGet
	{
		private enum State
		{
			Init,
			Open,
			Wait,
			Close,
		}
		private class StateMachine : StateMachine<State>{}
		private StateMachine _StateMachine = new StateMachine();

		private Animator _Anim;

		public StillGet(Animator anim)
		{
			_Anim = anim;
			SetupState();
			Close();
		}

		public void UpdateState()
		{
			_StateMachine.UpdateState();
		}

		public void Open()
		{
			Debug.Log(StringExtensions.Orange("[StillController]") + "[Anim][Open]");
			_Anim.gameObject.SetActive(true);
			_StateMachine.SetState(State.Open, true, true);
		}

		public void Close()
		{
			Debug.Log(StringExtensions.Orange("[StillController]") + "[Anim][Close]");
			_Anim.gameObject.SetActive(false);
		}



		private void SetupState()
		{
			SetupStateInit();
			SetupStateOpen();
			SetupStateWait();
			SetupStateClose();
		}
		
		private void SetupStateInit()
		{
			State state = State.Init;
			_StateMachine.Add(state);
		}

		private void SetupStateOpen()
		{
			State state = State.Open;
			System.Action start = delegate()
			{
				_Anim.Play("StillGetIn");
			};
			System.Action update = delegate()
			{
				if(_Anim.IsEndAnimation("StillGetIn"))
				{
					_StateMachine.SetState( State.Wait, true, true );
				}
			};
			System.Action end = delegate()
			{

			};
			_StateMachine.Add( state, start, update, end );
		}

		private void SetupStateWait()
		{
			State state = State.Wait;
			GameTimer timer = new GameTimer(3f, false);
			GameTimer tapTimer = new GameTimer(0.5f, false);
			System.Action start = delegate(){
				timer.ResetTime();
			};
			System.Action update = delegate(){
				tapTimer.Update();
				if(timer.Update())
				{
					_StateMachine.SetState( State.Close, true, true );
				}
			};
			System.Action end = delegate()
			{

			};
			_StateMachine.Add( state, start, update, end );
		}

		private void SetupStateClose()
		{
			State state = State.Close;
			System.Action start = delegate()
			{
				_Anim.Play("StillGetOut");
			};
			System.Action update = delegate()
			{
				if(_Anim.IsEndAnimation("StillGetOut"))
				{
					Debug.Log(StringExtensions.Orange("[StillController]") + "[Anim][SetupStateClose(update)]");
					_Anim.gameObject.SetActive(false);
				}
			};
			System.Action end = delegate()
			{

			};
			_StateMachine.Add( state, start, update, end );
		}
	}
}
