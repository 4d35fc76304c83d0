/*
 * The dream scene's game screen (Game below DreamCtrl's object). Open places the hit colliders on
 * a joint that the stage's sleeping posture allows and puts the camera on the posture's start
 * motion. A press on the screen (one that no button takes) is cast as DreamCameraCtrl's ray: a ray
 * through the near collider is a hit, which shows the hit mark at that spot and moves the colliders
 * to another joint; one through the far collider only is close and counts nothing; any other is a
 * miss. The game ends (IsGameEnd) when the stage's hits or misses reach its HitNum or MissNum,
 * IsClear telling which; the pause button ends it to the menu (IsPauseEnd).
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 夢のゲーム
/// </summary>
public class DreamGameCtrl : UIMonoBehaviour, IPointerDownHandler
{
	private const string NearHitName = "NearHitCollider";
	private const string FarHitName = "FarHitCollider";

	public bool IsGameEnd { get; private set; }
	public bool IsPauseEnd { get; private set; }

	/// <summary>
	/// ステージのクリア条件を満たして終わったか
	/// </summary>
	public bool IsClear { get; private set; }

	private bool _IsPlay;
	private int _HitCount;
	private int _MissCount;

	private GameObject _Panel;
	private GameObject _HitMark;
	private Text _HitText;
	private Text _MissText;

	private DreamCameraCtrl _CameraCtrl;
	private DreamColliderCtrl _ColliderCtrl;

	private void Awake()
	{
		_Panel = GetDeepChildObject("Game");
		_HitMark = GetDeepChildObject("Game/HitMark");
		_HitText = GetDeepChildComponent<Text>("Game/HitCount");
		_MissText = GetDeepChildComponent<Text>("Game/MissCount");

		AddDeepChildComponentIfNothing<UIButton>("Game/PauseButton").SetupAction(() =>
		{
			_IsPlay = false;
			IsPauseEnd = true;
		});
	}

	public void Open()
	{
		_CameraCtrl = _CameraCtrl ?? FindObjectOfType<DreamCameraCtrl>();
		_ColliderCtrl = _ColliderCtrl ?? FindObjectOfType<DreamColliderCtrl>();

		_Panel.SetActive(true);
		_HitMark.SetActive(false);
		IsGameEnd = false;
		IsPauseEnd = false;
		IsClear = false;
		_HitCount = 0;
		_MissCount = 0;
		UpdateCount();

		var posture = Singleton<DreamMan>.Ins.NowStageData.Posture;
		_ColliderCtrl.SetHitColliderRandom(posture);
		_CameraCtrl.PlayCamera(posture, true);
		_IsPlay = true;
	}

	public void Close()
	{
		_IsPlay = false;
		_Panel.SetActive(false);
	}

	/// <summary>
	/// 画面へのタップ（ボタンが受けなかったもの）
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
		if (!_IsPlay)
		{
			return;
		}

		var stage = Singleton<DreamMan>.Ins.NowStageData;
		var hits = Physics.RaycastAll(_CameraCtrl.GetRay(eventData.position));
		if (System.Array.Exists(hits, h => h.collider.gameObject.name == NearHitName))
		{
			_HitCount++;
			_HitMark.transform.position = _CameraCtrl.WorldToScreen(_ColliderCtrl.GetHitColliderPos());
			_HitMark.SetActive(true);
			_ColliderCtrl.SetHitColliderRandom(stage.Posture);
		}
		else if (!System.Array.Exists(hits, h => h.collider.gameObject.name == FarHitName))
		{
			_MissCount++;
		}
		UpdateCount();

		if (_HitCount >= stage.HitNum || _MissCount >= stage.MissNum)
		{
			_IsPlay = false;
			IsClear = _HitCount >= stage.HitNum;
			IsGameEnd = true;
		}
	}

	private void UpdateCount()
	{
		var stage = Singleton<DreamMan>.Ins.NowStageData;
		_HitText.text = _HitCount + "/" + stage.HitNum;
		_MissText.text = _MissCount + "/" + stage.MissNum;
	}
}
