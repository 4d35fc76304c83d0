/*
 * The dream scene's menu screen (Menu below DreamCtrl's object). Open lists the stages of DreamMan
 * (a locked stage can't be pressed, a cleared one shows its Clear mark) and the accessories, puts
 * the camera on its menu motion and the chosen accessory on the character. Pressing an accessory
 * puts it on; pressing a stage chooses it and ends the menu (IsMenuEnd), and the tutorial button
 * asks for the tutorial (IsTutorialStart).
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 夢のメニュー
/// </summary>
public class DreamMenuCtrl : UIMonoBehaviour
{
	/// <summary>
	/// ステージが選ばれた
	/// </summary>
	public bool IsMenuEnd { get; private set; }

	/// <summary>
	/// チュートリアルが選ばれた
	/// </summary>
	public bool IsTutorialStart { get; private set; }

	private GameObject _Panel;
	private GameObject _StageOrigin;
	private GameObject _AcceOrigin;
	private List<GameObject> _ItemList = new List<GameObject>();

	private DreamCameraCtrl _CameraCtrl;
	private DreamAcceCtrl _AcceCtrl;

	private void Awake()
	{
		_Panel = GetDeepChildObject("Menu");
		_StageOrigin = GetDeepChildObject("Menu/StageList/Stage");
		_StageOrigin.SetActive(false);
		_AcceOrigin = GetDeepChildObject("Menu/AcceList/Acce");
		_AcceOrigin.SetActive(false);

		AddDeepChildComponentIfNothing<UIButton>("Menu/TutorialButton").SetupAction(() =>
		{
			Singleton<DreamMan>.Ins.IsTutorial = true;
			IsTutorialStart = true;
		});
	}

	public void Open()
	{
		_CameraCtrl = _CameraCtrl ?? FindObjectOfType<DreamCameraCtrl>();
		_AcceCtrl = _AcceCtrl ?? FindObjectOfType<DreamAcceCtrl>();

		_Panel.SetActive(true);
		IsMenuEnd = false;
		IsTutorialStart = false;

		foreach (var data in Singleton<DreamMan>.Ins.TableDataList)
		{
			CreateStageButton(data);
		}
		foreach (var data in Singleton<DreamMan>.Ins.AcceDataList)
		{
			CreateAcceButton(data);
		}

		_CameraCtrl.PlayCamera();
		_AcceCtrl.SetActiveAcce(Singleton<DreamMan>.Ins.NowAcceData.ID);
	}

	public void Close()
	{
		_ItemList.ForEach(obj => Destroy(obj));
		_ItemList.Clear();
		_Panel.SetActive(false);
	}

	private void CreateStageButton(DreamMan.StageData data)
	{
		var state = Singleton<DreamMan>.Ins.GetStageState(data.ID);
		var obj = _StageOrigin.CreateChild(_StageOrigin.transform.parent, data.ID);
		obj.SetActive(true);
		obj.GetDeepChildObject("Clear").SetActive(state == DreamMan.StageState.Cleared);

		var button = obj.GetComponent<UIButton>();
		button.SetText(data.Name);
		button.SetInteractive(state != DreamMan.StageState.Lock);
		button.SetupAction(() =>
		{
			Singleton<DreamMan>.Ins.NowStageData = data;
			Singleton<DreamMan>.Ins.IsTutorial = false;
			IsMenuEnd = true;
		});
		_ItemList.Add(obj);
	}

	private void CreateAcceButton(DreamMan.AcceData data)
	{
		var obj = _AcceOrigin.CreateChild(_AcceOrigin.transform.parent, data.ID);
		obj.SetActive(true);

		var button = obj.GetComponent<UIButton>();
		button.SetText(data.ID);
		button.SetupAction(() =>
		{
			Singleton<DreamMan>.Ins.NowAcceData = data;
			_AcceCtrl.SetActiveAcce(data.ID);
		});
		_ItemList.Add(obj);
	}
}
