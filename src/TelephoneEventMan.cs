/*
 * Holds the phone call chosen in the gallery (SelectID, empty while none is chosen) and the script
 * of the call being played. LoadTelephoneEvent reads the call's script, one command a row in play
 * order starting from ID 0000; UIGalleryTelephone steps through EventDataList by ID and by row
 * position.
 */
using System;
using System.Collections.Generic;

public class TelephoneEventMan : InitSingleton<TelephoneEventMan>
{
	/// <summary>
	/// スクリプトの命令
	/// </summary>
	public enum EventCommand
	{
		None,
		/// <summary>会話(話者、テキスト、ボイス)</summary>
		Talk,
		/// <summary>分岐。次の行から並ぶ BranchTarget をプレイヤーの属性で選ぶ</summary>
		BranchPoint,
		/// <summary>分岐先へ飛ぶ(BranchTargetID)</summary>
		BranchTarget,
		/// <summary>合流先へ飛ぶ(JunctionID)</summary>
		Junction,
		/// <summary>着信表示(呼び出しSEが終わると通話中)</summary>
		IncomingUI,
		/// <summary>発信表示(呼び出しSEが終わると通話中)</summary>
		CallingUI,
		BGM,
		SE,
		Wait,
		End,
	}

	/// <summary>
	/// スクリプトの1行
	/// </summary>
	public class TelephoneEventData
	{
		public string ID;
		public EventCommand Command;
		public string SpeakerName;
		public string Text;
		public string SoundVoiceID;
		public int SoundSEID;
		public int SoundBGMID;
		public string BranchTargetID;
		public string JunctionID;
		/// <summary>
		/// 分岐の判定に使う属性(None なら使わない)
		/// </summary>
		public MainSystem.Persona3Kan Accumulate3Kan;
		public MainSystem.Persona2Kou Accumulate2Kou;
	}

	/// <summary>
	/// ギャラリーで選んだ電話のID
	/// </summary>
	public string SelectID = string.Empty;

	/// <summary>
	/// 読み込んだ電話のスクリプト
	/// </summary>
	public List<TelephoneEventData> EventDataList = new List<TelephoneEventData>();

	private void Awake()
	{
		//インスタンスでなければ破棄
		if (this != Singleton<TelephoneEventMan>.Ins)
		{
			Destroy(this);
			return;
		}
	}

	/// <summary>
	/// 電話のスクリプトを読み込む
	/// </summary>
	public void LoadTelephoneEvent(string id)
	{
		Func<List<string>, TelephoneEventData> toData = (List<string> values) =>
		{
			var ret = new TelephoneEventData();
			int i = 0;
			ret.ID = values[i++];
			ret.Command = values[i++].ToEnum<EventCommand>();
			ret.SpeakerName = values[i++];
			ret.Text = values[i++];
			ret.SoundVoiceID = values[i++];
			ret.SoundSEID = values[i++].ToInt();
			ret.SoundBGMID = values[i++].ToInt();
			ret.BranchTargetID = values[i++];
			ret.JunctionID = values[i++];
			var kan = values[i++];
			ret.Accumulate3Kan = kan.HasValue() ? kan.ToEnum<MainSystem.Persona3Kan>() : MainSystem.Persona3Kan.None;
			var kou = values[i++];
			ret.Accumulate2Kou = kou.HasValue() ? kou.ToEnum<MainSystem.Persona2Kou>() : MainSystem.Persona2Kou.None;
			return ret;
		};
		EventDataList = CreateDataListFromDat<TelephoneEventData>("Data/10Gallery/TelephoneEvent_" + id, toData);
	}
}
