/*
 * Lays out the chat timeline on the "MessageBoard" rect and keeps two node lists there: a past log
 * for a viewed topic and the current conversation. SetLog and SetCurrent hide one list and lay out
 * the other, marking the player's messages read along the way. Nodes are created from hidden
 * templates chosen by message type and stacked downward, and the board height stretches to fit
 * them. The current list keeps at most five Patting markers' worth of history, dropping the oldest
 * nodes first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class UIMsgTimeLine : UIMonoBehaviour
{

		/// <summary>
		/// The most Patting markers the current list may hold before its oldest nodes are removed.
		/// </summary>
		private const int LimitCurrentLogTopicNum = 5;
		private const float SpaceMessageNode = 65.0f;
		private const float MinHeightTimeLineArea = 1500.0f;
		private const float MinHeightTimeLineAreaAtReply = 900.0f;
		private const float StartLayoutPosition = -50.0f;
		
		MessageSystem _MessageSystem;
		private MessageSystem MessageSystem {
				get {
						if (_MessageSystem == null) {
								_MessageSystem = GetComponentInParent<MessageSystem> ();
						}
						return _MessageSystem;
				}
		}

		/// <summary>
		/// Past messages of the topic being viewed; AddLog replaces them all at once.
		/// </summary>
		private List<MessageNodeBase> LogNodeList = new List<MessageNodeBase> ();
		/// <summary>
		/// The live conversation; AddCurrentLog appends to it and CheckTopicNumLimit trims it.
		/// </summary>
		private List<MessageNodeBase> CurrentNodeList = new List<MessageNodeBase> ();
		
		RectTransform MyTransform;
		
		/// <summary>
		/// Count of Patting nodes in CurrentNodeList, kept in step with the list by AddCurrentLog
		/// and CheckTopicNumLimit.
		/// </summary>
		int CurrentLogTopicNum = 0;
		MessageScrollRect _ScrollRect;

		MessageScrollRect ScrollRect {
				get {
						if (_ScrollRect == null)
								_ScrollRect = GetComponent<MessageScrollRect> ();
						return _ScrollRect;
				}
		}
	
		void Awake ()
		{
				MyTransform = this.GetDeepChildComponent<RectTransform> ("MessageBoard");
				_MessageSystem = GetComponentInParent<MessageSystem> ();
				_ScrollRect = GetComponent<MessageScrollRect> ();
				GetOriginalNodes ();
		}
	
		#region GameObject
		void Update ()
		{
				// Scrolling is turned off while StillController reports a still image on screen.
				_ScrollRect.enabled = !Singleton<StillController>.Ins.IsDispStill;
		}
		#endregion

		public void SetupTapAction (Action action)
		{
				ScrollRect.SetupTapAction (action);
		}
		
		public void SetLog ()
		{
				// Hides the current nodes so only the log is visible, then scrolls to the bottom,
				// where the newest messages sit.
				SetVisibleTimeLine (false, CurrentNodeList);
				SetLayout (LogNodeList);
				SetAlreadyRead (ref LogNodeList);
				_ScrollRect.verticalNormalizedPosition = 0.0f;
		}
		
		public void SetCurrent ()
		{
				SetVisibleTimeLine (false, LogNodeList);
				SetLayout (CurrentNodeList);
				// Leaves the newest non-photo node unmarked, unlike SetLog, which marks every
				// player message.
				SetAlreadyReadNotOnlyLast (ref CurrentNodeList);
		}
		
		public void AddLog (MessageData[] log)
		{
				ClearTimeLine (ref LogNodeList);
				AddCreateMessageNode (ref LogNodeList, log);
		}
		
		public void ClearLog ()
		{
				ClearTimeLine (ref LogNodeList);
		}
		
		public void AddCurrentLog (MessageData data)
		{
				AddCreateMessageNode (ref CurrentNodeList, data);
				// Patting nodes count toward the topic limit that is checked right after.
				if (data.MsgType == MessageData.MessageType.Patting) {
						CurrentLogTopicNum++;
				}
				
				CheckTopicNumLimit ();
				
				// Layout runs only while the current log is on screen; SetCurrent lays it out when
				// it is shown.
				if (MessageSystem.IsDispCurrentLog ()) {
						SetLayout (CurrentNodeList);
				}
		}
		
		public void AddCurrentSystemLog (MessageData[] log)
		{
				ClearTimeLine (ref CurrentNodeList);
				CurrentLogTopicNum = 0;
				for (int i = 0; i < log.Length; i++) {
						AddCurrentLog (log [i]);
				}
		}
		
		public void DownScroll ()
		{
				_ScrollRect.verticalNormalizedPosition = 0.0f;
		}
		
		public void SetNormalLayout ()
		{
				// Uses tmp, the content height from the last SetLayout, with a 1500 minimum;
				// SetReplyLayout does the same with a 900 minimum.
				float height = Mathf.Max (MinHeightTimeLineArea, tmp); 
				MyTransform.sizeDelta = new Vector2 (0.0f, height);
		}
		
		public void SetReplyLayout ()
		{
				float height = Mathf.Max (MinHeightTimeLineAreaAtReply, tmp); 
				MyTransform.sizeDelta = new Vector2 (0.0f, height);
		}
		
		public void SetWriting (bool active)
		{
				if (active) {
						// Adds a partner-writing node to the current list, then marks every player
						// message read, including the last one.
						MessageData writeData = MessageData.CreatePartnerMessageData ();
						AddCurrentLog (writeData);
						SetAlreadyRead (ref CurrentNodeList);
				} else {
						DestroyWritingNode ();
						// The send/receive sound plays only in the AdvMap, MainMenu and Messenger
						// states.
						if (Singleton<SABOT_OS>.Ins.CurrentState == SABOT_OS.State.AdvMap 
								|| Singleton<SABOT_OS>.Ins.CurrentState == SABOT_OS.State.MainMenu
								|| Singleton<SABOT_OS>.Ins.CurrentState == SABOT_OS.State.Messenger) {
								SoundMan.RequestSE(SoundDefine.SEList.UI_MESSAGE_SENDRECEIVE);
						}
				}
		}
		
		void SetAlreadyRead(ref List<MessageNodeBase> list)
		{
			list.Where(node => node._MessageData.MsgType == MessageData.MessageType.MyMessage)
				.Select(node => node as MessageNodePLMessage)
				.ToList()
				.ForEach(node => node.SetAlreadyRead());
		}

		/// <summary>
		/// Photos are dropped first, the rest are reversed and the newest is skipped, then only
		/// MyMessage nodes are marked. For the sequence My, Partner, My, the first My is marked and
		/// the last My stays unread; Partner is left out by the type filter.
		/// </summary>
		void SetAlreadyReadNotOnlyLast(ref List<MessageNodeBase> list)
		{
			list.Where(node => !(node._MessageData.MsgType == MessageData.MessageType.MyPhoto))
				.Reverse()
				.Skip(1)
				.Where(node => node._MessageData.MsgType == MessageData.MessageType.MyMessage)
				.Select(node => node as MessageNodePLMessage)
				.ToList()
				.ForEach(node => node.SetAlreadyRead());
		}

		void DestroyWritingNode ()
		{
				// Only the first writing node is removed; if there is none, the method does
				// nothing.
				int index = CurrentNodeList.FindIndex (node => node._MessageData.MsgType == MessageData.MessageType.PartnerWritingMessage);
				if (index < 0) {
						return;
				}
				GameObject.Destroy (CurrentNodeList [index].gameObject);
				CurrentNodeList.RemoveAt (index);
				if (MessageSystem.IsDispCurrentLog ()) {
						SetLayout (CurrentNodeList);
				}
		}
		
		
		private GameObject OriginalNodeMyPanel;
		private GameObject OriginalNodeNPCPanel;
		private GameObject OriginalNodeNPCWritingPanel;
		private GameObject OriginalNodeMyPhoto;
		private GameObject OriginalNodeEndLine;
		private GameObject OriginalNodeClear;
		private GameObject OriginalNodePatting;
		void GetOriginalNodes ()
		{
				OriginalNodeMyPanel = this.GetDeepChildObject ("MessageBoard/t_MSG_MyPanel");
				OriginalNodeNPCPanel = this.GetDeepChildObject ("MessageBoard/t_MSG_NPCPanel");
				OriginalNodeNPCWritingPanel = this.GetDeepChildObject ("MessageBoard/t_MSG_NPCWritingPanel");
				OriginalNodeMyPhoto = this.GetDeepChildObject ("MessageBoard/t_MSG_MyPhoto");
				OriginalNodeEndLine = this.GetDeepChildObject ("MessageBoard/t_MSG_EndLine");
				OriginalNodeClear = this.GetDeepChildObject ("MessageBoard/t_MSG_Clear");
				OriginalNodePatting = this.GetDeepChildObject ("MessageBoard/t_MSG_Padding");
				
				OriginalNodeMyPanel.SetActive (false);
				OriginalNodeNPCPanel.SetActive (false);
				OriginalNodeNPCWritingPanel.SetActive (false);
				OriginalNodeMyPhoto.SetActive (false);
				OriginalNodeEndLine.SetActive (false);
				OriginalNodeClear.SetActive (false);
				OriginalNodePatting.SetActive (false);
		}
		
		/// <summary>
		/// Content height measured by the last SetLayout before the minimum is applied;
		/// SetNormalLayout and SetReplyLayout read it.
		/// </summary>
		float tmp = 0.0f;
		/// <summary>
		/// Stacks nodes from y = -50, each step moving down by the node's size plus 65. Two nodes
		/// of 100 and 200 end at -50-165-265 = -480, so tmp is 480 and the board height is
		/// max(1500, 480) = 1500. The list is then made visible.
		/// </summary>
		void SetLayout (List<MessageNodeBase> NodeList)
		{
				float localY = StartLayoutPosition;
				for (int i = 0; i < NodeList.Count; i++) {
						NodeList [i].SetLayout (localY);
						localY -= NodeList [i].GetMessageSize () + SpaceMessageNode;
				}
				localY = Mathf.Abs (localY);
				tmp = localY;
				localY = Mathf.Max (MinHeightTimeLineArea, localY);
				MyTransform.sizeDelta = new Vector2 (0.0f, localY);
				
				SetVisibleTimeLine (true, NodeList);
		}

		void ClearTimeLine (ref List<MessageNodeBase> list)
		{
				if (Deque.isEmpty (list)) {
						return;
				}
				
				for (int i = 0; i < list.Count; i++) {
						if (list [i] == null) {
								continue;
						}
						GameObject.Destroy (list [i].gameObject);
				}
				
				list.Clear ();
		}
		
		
		/// <summary>
		/// Only nodes whose active state differs from the target are toggled; null entries are
		/// skipped.
		/// </summary>
		void SetVisibleTimeLine (bool visible, List<MessageNodeBase> list)
		{
				if (Deque.isEmpty (list)) {
						return;
				}
				
				for (int i = 0; i < list.Count; i++) {
						if (list [i] == null) {
								continue;
						}
						if (list [i].gameObject.activeSelf == visible)
								continue;
						
						list [i].gameObject.SetActive (visible);
				}
		}

		/// <summary>
		/// With six Patting nodes, eraseNum is 1, so nodes are destroyed from the front up to and
		/// including the first Patting node. Entries are set to null during the pass and removed
		/// afterwards in reverse, so the indices stay valid while deleting.
		/// </summary>
		void CheckTopicNumLimit ()
		{
				if (CurrentLogTopicNum <= LimitCurrentLogTopicNum) {
						return;
				}
				
				int eraseNum = CurrentLogTopicNum - LimitCurrentLogTopicNum;
				int patCount = 0;
				for (int i = 0; i < CurrentNodeList.Count; i++) {
						if (CurrentNodeList [i]._MessageData.MsgType == MessageData.MessageType.Patting) {
								patCount++;
						}
						GameObject.Destroy (CurrentNodeList [i].gameObject);
						CurrentNodeList [i] = null;
						if (patCount >= eraseNum) {
								break;
						}
				}
				
				for (int i = CurrentNodeList.Count - 1; i >= 0; i--) {
						if (CurrentNodeList [i] != null) {
								continue;
						}
						
						CurrentNodeList.RemoveAt (i);
				}
				
				CurrentLogTopicNum -= eraseNum;
		}
		
		
		#region Create
		void AddCreateMessageNode (ref List<MessageNodeBase> addList, MessageData[] datas)
		{
				for (int i = 0; i < datas.Length; i++) {
						AddCreateMessageNode (ref addList, datas [i]);
				}
		}
		
		void AddCreateMessageNode (ref List<MessageNodeBase> addList, MessageData messageData)
		{
				MessageNodeBase node = CreateMessageNode (messageData);
				if (node == null) {
						return;
				}
				
				Deque.push_back (addList, node);
		}
		
		/// <summary>
		/// Returns null when the type has no template or the created object lacks MessageNodeBase;
		/// AddCreateMessageNode then adds nothing.
		/// </summary>
		MessageNodeBase CreateMessageNode (MessageData messageData)
		{
				GameObject original = GetOriginalNodeFromType (messageData.MsgType);
				if (original == null) {
						return null;
				}
				
				GameObject mNode = original.CreateChild (MyTransform);
				MessageNodeBase node = mNode.GetComponent<MessageNodeBase> ();
				if (node == null) {
						return null;
				}
				
				node.SetDisp (messageData);
				return node;
		}

		/// <summary>
		/// Types not listed have no template, so no node is made for them.
		/// </summary>
		GameObject GetOriginalNodeFromType (MessageData.MessageType type)
		{
				switch (type) {
				case MessageData.MessageType.MyMessage:
						return OriginalNodeMyPanel;
				case MessageData.MessageType.PartnerMessage:
						return OriginalNodeNPCPanel;
				case MessageData.MessageType.PartnerWritingMessage:
						return OriginalNodeNPCWritingPanel;
				case MessageData.MessageType.EndLine:
						return OriginalNodeEndLine;
				case MessageData.MessageType.MyPhoto:
						return OriginalNodeMyPhoto;
				case MessageData.MessageType.QuestClear:
						return OriginalNodeClear;
				case MessageData.MessageType.Patting:
						return OriginalNodePatting;
				default:
				   return null;
           }
		}
		#endregion
}
