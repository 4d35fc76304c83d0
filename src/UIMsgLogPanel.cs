/*
 * One topic button in the list. Setup adds a UIButton that passes the topic id to the given
 * action, and fills the title and icon from TopicMan data. Ids starting with "bo" are read from
 * the income table, all others from the topic table.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class UIMsgLogPanel : UIMonoBehaviour {
	public void Setup(string topicId, Action<string> action) {
		var button = this.AddComponent<UIButton>();
		// The lambda captures topicId, so each panel reports its own id when tapped.
		button.SetupAction(() => action(topicId));

		Text title = this.GetDeepChildComponent<Text>("Text00");
		title.text = GetTopicTitle(topicId);

		Image image = this.GetDeepChildComponent<Image>("Image");
		var name = GetIconName(topicId);
		image.sprite = ResourceManager.GetSprite(name);
    }

	string GetIconName(string topicID) {
		//IncomeTableとTopicTableの区別はIDの頭で判断
		if (topicID.StartsWith("bo")) {
			TopicMan.IncomeTableData data = Singleton<TopicMan>.Ins.GetIncomeTableData(topicID);
			return GetIconName(data.IncomeType);
		}
		else {
			TopicMan.TopicTableData data = Singleton<TopicMan>.Ins.GetTopicData(topicID);
			return GetIconName(data.Type);
		}
	}

	/// <summary>
	/// Maps topic table types to sprite names; an unlisted type gives an empty name.
	/// </summary>
	private string GetIconName(TopicMan.Type icon) {
		switch (icon) {
			case TopicMan.Type.Key:
				return "T_Wadai00";
			case TopicMan.Type.Unique:
				return "T_Wadai02";
			case TopicMan.Type.Generic:
				return "T_Wadai03";
			case TopicMan.Type.Monitor:
				return "T_Wadai01";
			case TopicMan.Type.Always:
				return "T_Wadai04";
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// Maps income types onto the same sprite set; Scenario and ScenarioSP share one icon.
	/// </summary>
	private string GetIconName(TopicMan.IncomeType icon) {
		switch (icon) {
			case TopicMan.IncomeType.Scenario:
				return "T_Wadai00";
			case TopicMan.IncomeType.ScenarioSP:
				return "T_Wadai00";
			case TopicMan.IncomeType.Monitor:
				return "T_Wadai01";
			case TopicMan.IncomeType.Present:
				return "T_Wadai02";
			case TopicMan.IncomeType.Always:
				return "T_Wadai04";
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// The name passes through TextReplace.ReplaceStr before it is shown.
	/// </summary>
	private string GetTopicTitle(string topicID) {
        //IncomeTableとTopicTableの区別はIDの頭で判断
        if (topicID.StartsWith("bo")) {
			return TextReplace.ReplaceStr(Singleton<TopicMan>.Ins.GetIncomeTableData(topicID).Name);
		} else {
            return TextReplace.ReplaceStr(Singleton<TopicMan>.Ins.GetTopicData(topicID).Name);
		}
	}
}
