/*
 * In Awake, attaches the topic tab bar to the "TopicTabs" child and the choice list to the
 * "ChoicesList" child, then exposes both read-only so other code reaches them through this panel.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIMsgMsgListPanel : UIMonoBehaviour {

	// -------------------------------------------------------------------
	// Fields
	// -------------------------------------------------------------------
	private UIMsgTopicTab _TopicTab;
	private UIMsgChoiceList _ChoiceList;
    
    // -------------------------------------------------------------------
    // Properties
    // -------------------------------------------------------------------
    public UIMsgTopicTab TopicTab {
		// Null until Awake has run.
		get { return _TopicTab; }
	}

	public UIMsgChoiceList ChoiceList {
		get { return _ChoiceList; }
	}
	
	// -------------------------------------------------------------------
	// Setup functions
	// -------------------------------------------------------------------
	void Awake() {
		_TopicTab = this.AddDeepChildComponent<UIMsgTopicTab>("TopicTabs");
		_ChoiceList = this.AddDeepChildComponent<UIMsgChoiceList>("ChoicesList");	
	}
}
