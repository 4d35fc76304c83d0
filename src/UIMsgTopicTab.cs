/*
 * Manages the four topic tab toggles and their "New" badges, held in matching lists by tab index 0
 * to 3. Awake adds the toggles and finds the badges. SetupToggle routes each tap to one callback
 * with the tab's index, and SetToggleOn switches one tab on and refreshes every badge.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

public class UIMsgTopicTab : UIMonoBehaviour {

	// -------------------------------------------------------------------
	// Fields
	// -------------------------------------------------------------------
	private UIToggle _RecommendToggle;
	private UIToggle _NormalToggle;
	private UIToggle _QuestToggle;
	private UIToggle _TweetToggle;	
	
	private List<UIToggle> _ToggleList = new List<UIToggle>();
	private List<Image> _NewImageList = new List<Image>();

	// -------------------------------------------------------------------
	// Awake
	// -------------------------------------------------------------------
	void Awake() {
		_RecommendToggle = this.AddDeepChildComponent<UIToggle>("TopicTab00");
		_NormalToggle = this.AddDeepChildComponent<UIToggle>("TopicTab01");
		_QuestToggle = this.AddDeepChildComponent<UIToggle>("TopicTab02");
		_TweetToggle = this.AddDeepChildComponent<UIToggle>("TopicTab03");
		
		_ToggleList.Add(_RecommendToggle);
		_ToggleList.Add(_NormalToggle);
		_ToggleList.Add(_QuestToggle);
		_ToggleList.Add(_TweetToggle);
		
		_NewImageList.Add(this.GetDeepChildComponent<Image>("TopicTab00/New"));
		_NewImageList.Add(this.GetDeepChildComponent<Image>("TopicTab01/New"));
		_NewImageList.Add(this.GetDeepChildComponent<Image>("TopicTab02/New"));
		_NewImageList.Add(this.GetDeepChildComponent<Image>("TopicTab03/New"));
	}
	
	// -------------------------------------------------------------------
	// Public methods.
	// -------------------------------------------------------------------
	public void SetupToggle(Action<int> pushToggleAction) {
		// Each lambda passes a fixed index, so the callback learns which tab was tapped.
		_RecommendToggle.SetupAction(() => pushToggleAction(0));
		_NormalToggle.SetupAction(() => pushToggleAction(1));
		_QuestToggle.SetupAction(() => pushToggleAction(2));
		_TweetToggle.SetupAction(() => pushToggleAction(3));
	}

	/// <summary>
	/// Turns on exactly the tab at index and turns the others off; an index outside 0 to 3 turns
	/// all four off. Defaults to tab 0.
	/// </summary>
	public void SetToggleOn(int index = 0) {
		for (int i = 0; i < 4; i++) {
			bool isOn = index == i;
			_ToggleList[i].SetOnOff(isOn);	
		}
		this.SetNew();
	}

	public void SetNew() {
		SetNew(0);
		SetNew(1);
		SetNew(2);
		SetNew(3);
	}

	private void SetNew(int tabNo) {
		// The badge shows whenever TopicMan reports new topics for that tab, and hides otherwise.
		_NewImageList[tabNo].enabled = Singleton<TopicMan>.Ins.IsNewTopic(tabNo);
	}
}
