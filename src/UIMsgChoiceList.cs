/*
 * The messenger's pick list: one MessageTopicButton per topic of a tab, or one MessageReplyButton
 * per choice of the running branch, made from the hidden templates under ListPanel. A tap reports
 * the chosen entry to the actions set up by MessageSystem; a reply that the select predicate
 * refuses (a loop reply already used) is shown disabled.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;

public class UIMsgChoiceList : UIMonoBehaviour {

	// -------------------------------------------------------------------
	// Fields
	// -------------------------------------------------------------------
	private GameObject _TopicOrigin;
	private GameObject _ReplyOrigin;
	private Transform _ListParent;
	private List<GameObject> _PanelList = new List<GameObject>();

	private Action<int, int, TopicMan.SelectListData> _PushTopicAction = (index, tabNum, data) => { };
	private Action<TopicTextMan.TopicTextData> _PushReplyAction = (data) => { };
	/// <summary>
	/// true を返した返信は押せない
	/// </summary>
	private Func<string, bool> _ReplySelectPred = (id) => false;

	// -------------------------------------------------------------------
	// MonoBehaviour functions
	// -------------------------------------------------------------------
	void Awake() {
		_TopicOrigin = this.GetDeepChildObject("ListPanel/Topic");
		_TopicOrigin.SetActive(false);
		_ReplyOrigin = this.GetDeepChildObject("ListPanel/Reply");
		_ReplyOrigin.SetActive(false);
		_ListParent = this.GetDeepChildComponent<Transform>("ListPanel");
	}

	// -------------------------------------------------------------------
	// Public methods.
	// -------------------------------------------------------------------
	public void SetupTopicAction(Action<int, int, TopicMan.SelectListData> pushTopicAction) {
		_PushTopicAction = pushTopicAction;
	}

	public void SetupReplyAction(Action<TopicTextMan.TopicTextData> pushReplyAction, Func<string, bool> selectPred) {
		_PushReplyAction = pushReplyAction;
		_ReplySelectPred = selectPred;
	}

	/// <summary>
	/// タブのトピックを並べる
	/// </summary>
	public void CreateTopics(int tabIndex) {
		ClearPanelList();
		List<TopicMan.SelectListData> topicList = Singleton<TopicMan>.Ins.GetSelectList(tabIndex);
		for (int i = 0; i < topicList.Count; i++) {
			GameObject panel = CreatePanel(_TopicOrigin);
			var button = panel.GetComponent<MessageTopicButton>();
			button.SetupAction(i, tabIndex, _PushTopicAction);
			button.SetData(topicList[i]);
		}
	}

	/// <summary>
	/// 分岐の選択肢を並べる
	/// </summary>
	public void CreateReplys(List<TopicTextMan.TopicTextData> replyList, bool isShuffle) {
		ClearPanelList();
		TopicTextMan.TopicTextData[] replys = replyList.ToArray();
		if (isShuffle) {
			replys = replys.Shuffle();
		}
		foreach (var reply in replys) {
			GameObject panel = CreatePanel(_ReplyOrigin);
			var button = panel.GetComponent<MessageReplyButton>();
			button.SetupAction(_PushReplyAction);
			button.SetData(reply, _ReplySelectPred(reply.ID));
		}
	}

	public void SetToggleOff() {
		_PanelList.ForEach(panel => panel.GetComponent<UIToggle>().SetOnOff(false));
	}

	public void ClearPanelList() {
		_PanelList.ForEach(obj => GameObject.Destroy(obj));
		_PanelList.Clear();
	}

	private GameObject CreatePanel(GameObject origin) {
		GameObject panel = origin.CreateChild(_ListParent);
		panel.SetActive(true);
		_PanelList.Add(panel);
		return panel;
	}
}
