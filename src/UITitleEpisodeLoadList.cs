/*
 * Lists one character's saved episode checkpoints as buttons cloned from a hidden template row,
 * and walks the player through a chain of confirmation dialogs before resuming from the chosen
 * one. Open builds the list and enters the Open state. A tap stores the checkpoint in
 * _TemporaryBackUpData and, if the purchase check passes, moves through Dialog1, Dialog2 and
 * Dialog3; any cancel button returns to Open. The final state restores the checkpoint, deletes
 * later ones, runs the caller's continue callback and closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITitleEpisodeLoadList : UIMonoBehaviour
{
	Transform _ListTransform = null;
	/// <summary>
	/// Template row, hidden in Awake; every list entry is a clone of it, so it never appears
	/// itself.
	/// </summary>
	UITitleEpisodeLoadItem _OriginItem = null;
	/// <summary>
	/// Live clones, tracked so CreateList can destroy them before rebuilding and reopening never
	/// duplicates rows.
	/// </summary>
	List<UITitleEpisodeLoadItem> _ItemList = new List<UITitleEpisodeLoadItem>();

	/// <summary>
	/// Starts as a no-op so the field is never null before Open replaces it with the caller's
	/// callback.
	/// </summary>
	System.Action _ContinueAction = () => { };

	/// <summary>
	/// Null until a row is tapped; the dialog and continue states read it without a check, so they
	/// must only be entered from the tap action.
	/// </summary>
	BackUpData _TemporaryBackUpData = null;

	//ステートマシン
	class StateMachine : StateMachine<UITitleEpisodeLoadList.State>{}
	enum State:int
	{
		Init,
		Open,
		Dialog1,
		Dialog2,
		Dialog3,
		FadeInContinuing
	}
	StateMachine _StateMachine = new StateMachine();

	void Awake()
	{
		_ListTransform = this.GetDeepChildComponent<Transform>("ListPanel");
		_OriginItem = this.GetDeepChildComponent<UITitleEpisodeLoadItem>("ListPanel/List_01");
		_OriginItem.gameObject.SetActive(false);
		SetupStateMachine();

		return;
	}

	/// <summary>
	/// act must not be null, because the continue state invokes it directly.
	/// </summary>
	public void Open(UIDef.Chara chara, System.Action act)
	{
		gameObject.SetActive(true);

		//サボットバーを開ける
		UISabotStatusBar.Open();
		string chara_name = (chara == UIDef.Chara.Haruto) ? "ctc_cs_UiTitleEpisodeLoadList_charaname_01" : "ctc_cs_UiTitleEpisodeLoadList_charaname_02";
		chara_name = localization.GetInstance().getKey(chara_name);
		string backfile = localization.GetInstance().getKey("ctc_cs_UiTitleEpisodeLoadList_backfile");
		UISabotStatusBar.Header.OpenCategoryNameAndOneTab(backfile, chara_name);

		//戻るボタンが押されたらCloseする
		System.Action close_action = () =>
		{
			Close();
		};
		// The corner back button only closes this screen; Close clears that action again.
		Singleton<CornerButton>.Ins.SetAction(close_action, null, null, null);

		CreateList(chara);

		_ContinueAction = act;

		_StateMachine.SetState(State.Open);

		return;
	}

	public void Close()
	{
		//単体で動作させるならこちらも動く
		UISabotStatusBar.Close();
		// Clears the back button's action so it does not keep calling Close after the screen is
		// hidden.
		Singleton<CornerButton>.Ins.ClearAction();

		gameObject.SetActive(false);

		//ステートマシンの状態をもとに戻す
		_StateMachine.SetState(State.Init);

		return;
	}

	//ステートマシン-----------------------------------------
	void SetupStateMachine()
	{
		//ステートマシンの名前を設定する
		_StateMachine.SetStateMachineName(this);

		//各ステートの登録
		SetupStateInit();
		SetupStateOpen();
		SetupStateDialog1();
		SetupStateDialog2();
		SetupStateDialog3();
		SetupStateFadeInContinuing();

		_StateMachine.SetState(State.Init);

		return;
	}

	void SetupStateInit()
	{
		State state = State.Init;
		// Init has no actions, so the screen stays idle here until Open is called.
		_StateMachine.Add(state, null, null, null);

		return;
	}

	void SetupStateOpen()
	{
		State state = State.Open;

		// Open is an empty resting state; it exists so the tap guard can tell when no dialog is in
		// progress.
		System.Action begin_action = () =>
		{
		};

		System.Action update_action = () =>
		{
		};

		System.Action end_action = () =>
		{
		};

		_StateMachine.Add(state, begin_action, update_action, end_action);

		return;
	}

	void SetupStateDialog1()
	{
		State state = State.Dialog1;

		System.Action begin_action = () =>
		{
			DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
			events.button0event = () => { _StateMachine.SetState(State.Dialog2); };
			events.button1event = () => { _StateMachine.SetState(State.Open); };
			string formatText0 = ToCharaName(_TemporaryBackUpData.CharacterInfo);
			// The two format arguments are the next and second-next enum values after the
			// checkpoint's episode; a value past EP6 becomes an empty string via ToEpisodeNumver.
			string formatText1 = ToEpisodeNumver(_TemporaryBackUpData.EpisodeInfo + 1);
			string formatText2 = ToEpisodeNumver(_TemporaryBackUpData.EpisodeInfo + 2);

			string dialogID = (_TemporaryBackUpData.EpisodeInfo + 1 == UIDef.Episode.EP6) ? "dia_5004" : "dia_5001";//とるかとらまいか確認シナリオが変わるため

			Singleton<DialogSystem>.Ins.CreateDialog(dialogID, events, string.Empty, formatText0, formatText1, formatText2);
		};

		System.Action update_action = () =>
		{
		};

		System.Action end_action = () =>
		{
		};

		_StateMachine.Add(state, begin_action, update_action, end_action);

		return;
	}

	void SetupStateDialog2()
	{
		State state = State.Dialog2;

		System.Action begin_action = () =>
		{
			DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
			events.button0event = () => { _StateMachine.SetState(State.Dialog3); };
			events.button1event = () => { _StateMachine.SetState(State.Open); };
			string formatText0 = ToCharaName(_TemporaryBackUpData.CharacterInfo);
			string formatText1 = ToEpisodeNumver(_TemporaryBackUpData.EpisodeInfo + 2);

			string dialogID = (_TemporaryBackUpData.EpisodeInfo + 1 == UIDef.Episode.EP6) ? "dia_5005" : "dia_5002";  //とるかとらまいか確認シナリオが変わるため

			// Dialog2 names only the second-next episode; confirming moves to the last dialog.
			Singleton<DialogSystem>.Ins.CreateDialog(dialogID, events, string.Empty, formatText0, formatText1);			
		};

		System.Action update_action = () =>
		{
		};

		System.Action end_action = () =>
		{
		};

		_StateMachine.Add(state, begin_action, update_action, end_action);

		return;
	}

	void SetupStateDialog3()
	{
		State state = State.Dialog3;

		System.Action begin_action = () =>
		{
			DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
			// Only this third confirmation leads to the state that changes save data.
			events.button0event = () => { _StateMachine.SetState(State.FadeInContinuing); };
			events.button1event = () => { _StateMachine.SetState(State.Open); };

			Singleton<DialogSystem>.Ins.CreateDialog("dia_5003", events, string.Empty);
		};

		System.Action update_action = () =>
		{
		};

		System.Action end_action = () =>
		{
		};

		_StateMachine.Add(state, begin_action, update_action, end_action);

		return;
	}

	void SetupStateFadeInContinuing()
	{
		State state = State.FadeInContinuing;

		System.Action begin_action = () =>
		{
			// The checkpoint is restored before later checkpoints are deleted, and both happen
			// before the continue callback runs.
			Singleton<SaveDataManager>.Ins.RestoreFromBackup(_TemporaryBackUpData);

			Singleton<SaveDataManager>.Ins.DeleteEpisodeBackupLaterThan(_TemporaryBackUpData);

			_ContinueAction();

			// Close also resets the state machine to Init, so this state is left at once.
			Close();
		};

		System.Action update_action = () =>
		{
		};

		System.Action end_action = () =>
		{
		};

		_StateMachine.Add(state, begin_action, update_action, end_action);

		return;
	}

	//リスト------------------------------
	void CreateList(UIDef.Chara chara)
	{
		//一旦全部削除する
		DestroyItem();

		BackUpData[] backs = Singleton<SaveDataManager>.Ins.GetBackUpList(chara);

		for(int i = 0; i < backs.Length; i++)
		{
			BackUpData data = backs[i];
			UIDef.Episode ep = data.EpisodeInfo;
			// Row numbers are one above the checkpoint's underlying episode value, which matches
			// the episode the player would resume into.
			CreateItem(chara, (int)ep + 1, data);
		}

		return;
	}

	void DestroyItem()
	{
		foreach (UITitleEpisodeLoadItem item in _ItemList)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		_ItemList.Clear();

		return;
	}

	void CreateItem(UIDef.Chara chara, int episodeNo, BackUpData data)
	{
		GameObject item_base = GameObjectExtensions.Clone(_OriginItem.gameObject, "item_episode_" + episodeNo);
		item_base.SetActive(true);
		item_base.transform.SetParent(_ListTransform, false);

		UITitleEpisodeLoadItem info = item_base.GetComponent<UITitleEpisodeLoadItem>();
		info.Setup(chara, episodeNo);

		//リストにまとめておく
		_ItemList.Add(info);

		//タップ可能にする
		UIButton button = item_base.GetComponent<UIButton>();

		System.Action tap_action = () =>
		{
			// Ignores taps while a dialog chain or the continue step is running, so a second row
			// cannot replace _TemporaryBackUpData mid-confirmation.
			if (_StateMachine.CurrentState != State.Open)
			{
				return;
			}

			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);

			_TemporaryBackUpData = data;
			// Enum arithmetic: the episode that follows the checkpoint, which is the one the
			// purchase check is asked about.
			UIDef.Episode new_ep = _TemporaryBackUpData.EpisodeInfo + 1;

			Debug.Log($"_TemporaryBackUpData.EpisodeInfo : { _TemporaryBackUpData.EpisodeInfo }");

			bool result = TitleSystem.CheckTheEpisodeIsBuy(chara, new_ep, "dia_8025", UIDef.Episode.EP2);
			// When the check fails the state stays Open and nothing is stored beyond
			// _TemporaryBackUpData, so a later tap simply overwrites it.
			if (result == true)
			{
				_StateMachine.SetState(State.Dialog1);
			}

			return;
		};

		button.SetupAction(tap_action);

		return;
	}

	//キャラ名を返す
	string ToCharaName(UIDef.Chara chara)
	{
		switch(chara)
		{
		case UIDef.Chara.Haruto:
			return localization.GetInstance().getKey("ctc_cs_UIGalleryTelephone_Name1");

		case UIDef.Chara.Aoi:
			return localization.GetInstance().getKey("ctc_cs_UIGalleryTelephone_Name2");

		default:
			// Any character other than the two handled gives an empty name in the dialog text.
			return String.Empty;//ここには来ない
		}
	}

	//エピソードを表す番号を返す
	string ToEpisodeNumver(UIDef.Episode episode)
	{
		// Maps EP0 through EP6 to full-width digit strings for the dialog text; anything else
		// gives an empty string.
		switch(episode)
		{
		case UIDef.Episode.EP0:
			return "０";

		case UIDef.Episode.EP1:
			return "１";

		case UIDef.Episode.EP2:
			return "２";

		case UIDef.Episode.EP3:
			return "３";

		case UIDef.Episode.EP4:
			return "４";

		case UIDef.Episode.EP5:
			return "５";

		case UIDef.Episode.EP6:
			return "６";

		default:
			return String.Empty;//ここには来ない
		}
	}
}
