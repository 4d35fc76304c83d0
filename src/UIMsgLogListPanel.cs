/*
 * Builds the scrollable topic list for one tab. Awake hides the header and topic templates.
 * CreateTopicList clears the previous panels, then for each category of TopicLogMan's logged ids
 * it adds a category header followed by one button panel per topic. Tapping a topic panel calls
 * the action given to SetupButtonAction, so that action must be set before the list is built. The
 * list's scroll position can be saved to UIMan and restored between visits.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

public class UIMsgLogListPanel : UIMonoBehaviour {

	// -------------------------------------------------------------------
	// Fields
	// -------------------------------------------------------------------
	private GameObject _ListCategoryOrigin;
	private GameObject _TopicOrigin;
	private Transform _ListParent;
	/// <summary>
	/// Holds both category headers and topic panels in creation order, so ClearTopicPanel destroys
	/// everything the last build made.
	/// </summary>
	private List<GameObject> _TopicPanelList = new List<GameObject>();
	/// <summary>
	/// Starts as a no-op. Each topic panel receives the delegate current at its creation, so panels
	/// built before SetupButtonAction keep the no-op.
	/// </summary>
	private Action<string> _PushTopicAction = (string a) => { };
	private ScrollRect _ScrollRect;
    
    /// <summary>
    /// Maps display position to category index for tab 1 and is used by ToCategoryIndex. For
    /// example, position 1 reads category 2 and position 3 reads category 1.
    /// </summary>
    private List<int> ToCategoryIndexList = new List<int>()
    {
        0, 2, 3, 1, 4, 5, 6, 7, 8, 9, 10
    };

    static readonly List<string> StroyCategoryNames = new List<string>()
    {
        "プロローグ",
        "エピソード 1",
        "エピソード 2",
        "エピソード 3",
        "エピソード 4",
        "エピソード 5",
        "エピソード 6",
        "その他",
    };
    
    /// <summary>
    /// Static readonly, so the localized keys are looked up once, the first time the class is used,
    /// and later language changes are not reflected here. Indexed by category for tab 0.
    /// </summary>
    static readonly List<string> StroyCategoryNamesCht = new List<string>()
    {
        localization.GetInstance().getKey("ctc_cs_sysyem_gallery_categoly_prologue"),
        localization.GetInstance().getKey("ctc_cs_sysyem_gallery_categoly_episode") + " 1",
        localization.GetInstance().getKey("ctc_cs_sysyem_gallery_categoly_episode") + " 2",
        localization.GetInstance().getKey("ctc_cs_sysyem_gallery_categoly_episode") + " 3",
        localization.GetInstance().getKey("ctc_cs_sysyem_gallery_categoly_episode") + " 4",
        localization.GetInstance().getKey("ctc_cs_sysyem_gallery_categoly_episode") + " 5",
        localization.GetInstance().getKey("ctc_cs_sysyem_gallery_categoly_episode") + " 6",
        localization.GetInstance().getKey("ctc_cs_UiMsgLog_Text"),
    };
    
    static readonly List<string> NormalCategoryNames = new List<string>()
    {
        "公園",
        "喫茶店",
        "農園",
        "図書館",
        "浜辺",
        "洞窟",
        "雑木林",
        "廃棄場",
        "その他",
    };
    
    /// <summary>
    /// Localized location names for tab 1, resolved once at type initialization like the story
    /// list. The last entry is the catch-all category.
    /// </summary>
    static readonly List<string> NormalCategoryNamesCht = new List<string>()
    {
        localization.GetInstance().getKey("ctc_cs_location_park"),
        localization.GetInstance().getKey("ctc_cs_location_cafe"),
        localization.GetInstance().getKey("ctc_cs_location_farm"),
        localization.GetInstance().getKey("ctc_cs_location_library"),
        localization.GetInstance().getKey("ctc_cs_location_beach"),
        localization.GetInstance().getKey("ctc_cs_location_cave"),
        localization.GetInstance().getKey("ctc_cs_location_woodarea"),
        localization.GetInstance().getKey("ctc_cs_location_landfills"),
        localization.GetInstance().getKey("ctc_cs_UiMsgLog_Text"),
    };
    
	// -------------------------------------------------------------------
	// MonoBehaviour functions
	// -------------------------------------------------------------------
	void Awake() {
		// The templates are hidden so that only the panels created from them appear in the list.
		_ListCategoryOrigin = this.GetDeepChildObject("MessageList/ListPanel/ListCategory");
		_ListCategoryOrigin
				.gameObject.SetActive(false);
		_TopicOrigin = this.GetDeepChildObject("MessageList/ListPanel/Topic");
		_TopicOrigin.gameObject.SetActive(false);
		_ListParent = this.GetDeepChildComponent<Transform>("MessageList/ListPanel");
		_ScrollRect = this.GetDeepChildComponent<ScrollRect>("MessageList");
	}
  
	// -------------------------------------------------------------------
	// Public methods.
	// -------------------------------------------------------------------
	public void SetupButtonAction(Action<string> pushTopicAction) {
		_PushTopicAction = pushTopicAction;
	}

    /// <summary>
    /// トピックリストパネルを作る
    /// 引数はタブの番号
    /// 0: おすすめタブ　1:日常タブ　2:クエストタブ　3:つぶやきタブ
    /// つぶやきタブはカテゴリがいらないので、それだけ処理が違う
    /// </summary>
    /// <param name="tabIndex"></param>
	public void CreateTopicList(int tabIndex) {
        Debug.Log(StringExtensions.Cyan("[UI]") + StringExtensions.Formats("TabCreate : {0}" , tabIndex));
		// Removes the previous tab's panels before rebuilding.
		ClearTopicPanel();
		List<List<string>> topicLogList = Singleton<TopicLogMan>.Ins.LogTopicIDList[tabIndex];
		for (var i = 0; i < topicLogList.Count; i++)
        {
            int categoryIndex = ToCategoryIndex(tabIndex, i);    // DB開発のトピックパネル順を、IDカテゴリ順にしてくれる
            // Set again for every category, so each category gets at most one header, and only
            // once it finds a topic whose log is not empty. A category whose topics all have empty
            // logs shows no header.
            bool isCreateCategory = tabIndex != 3; // つぶやきタブならカテゴリを作らない
			foreach (string id in topicLogList[categoryIndex]) {
				if (Singleton<TopicLogMan>.Ins.GetTopicLog(id).Count.Count == 0) {
					continue;
				}
                if (isCreateCategory)
                {
                    var name = ToCategoryTitle(tabIndex, categoryIndex);
                    CreateCategoryPanel(name);
                    isCreateCategory = false;  // ここからカテゴリタイトル生成を避けるフラグを立てる
                }

				CreateTopicPanel(id);
			}
		}
	}

    /// <summary>
    /// Maps a display position to a category index. The index is unchanged for the Oniyama
    /// character and for every tab except 1; otherwise it is looked up in ToCategoryIndexList, so
    /// tab 1 position 3 gives category 1.
    /// </summary>
    private int ToCategoryIndex(int tabIndex, int categoryIndex)
    {
        // 要望 - トピックタブのオススメは、日常コードの配置を利用する
        if (UIMan.CurrentChara == CharacterMan.CharacterType.Oniyama)
        {
            return categoryIndex;
        }
        if (tabIndex != 1)
        {
            return categoryIndex;
        }
        return ToCategoryIndexList[categoryIndex];
    }

	private void CreateCategoryPanel(string categoryTitle) {
		GameObject panel = _ListCategoryOrigin.CreateChild(_ListParent);
		panel.SetActive(true);
		Text text = panel.GetDeepChildComponent<Text>("BG/Text00");
		text.text = categoryTitle;
		_TopicPanelList.Add(panel);
	}

	private void CreateTopicPanel(string id) {
		GameObject panel = _TopicOrigin.CreateChild(_ListParent);
		panel.SetActive(true);
		var topicPanel = panel.GetComponent<UIMsgLogPanel>();
		topicPanel.Setup(id, _PushTopicAction);
		_TopicPanelList.Add(panel);
	}

	/// <summary>
	/// Destroys every header and topic panel created since the last clear and empties the list.
	/// </summary>
	public void ClearTopicPanel() {
		_TopicPanelList.ForEach(obj => GameObject.Destroy(obj));
		_TopicPanelList.Clear();
	}

	/// <summary>
	/// Sets the list scroll position; in Unity's ScrollRect, 1 is the top and 0 the bottom.
	/// </summary>
	public void SetRectVertical(float rate) {
		_ScrollRect.verticalNormalizedPosition = rate;
	}

	/// <summary>
	/// Stores the current scroll position in UIMan so SetRectVertical can restore it later.
	/// </summary>
	public void UpdateRectVertical() {
		UIMan.ScrollRectVerticalRateForMsgLog = _ScrollRect.verticalNormalizedPosition;
	}
	
	/// <summary>
	/// Picks the header text by tab: story names for 0, location names for 1, the quest name from
	/// MonitorQuestMan for 2, and an empty string for any other tab.
	/// </summary>
	string ToCategoryTitle(int tabNum, int categoryNum)
	{
        switch (tabNum)
        {
            case 0 :
                return StroyCategoryNamesCht[categoryNum];
            case 1 :
                return NormalCategoryNamesCht[categoryNum];
            case 2 :
                return Singleton<MonitorQuestMan>.Ins.GetQuestName(categoryNum);
        }
        return string.Empty;
	}
}
