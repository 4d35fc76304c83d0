/*
 * Holds the command rows of the visit that VisitTableMan has requested. The rows come from the
 * table Data/05Visit/<visit ID> (one table a visit, named like the visit ID menkai1_ID_0101) and
 * are read again whenever CommandList is asked for while NowRequestID names another visit. Each
 * row is one step of VisitController: its main command, its end term, the text, the motions and
 * the presentation columns, the branch and touch-challenge columns, and the player flag and
 * accumulations it adds when passed. Empty cells read as empty strings, -1 for numbers and None for
 * enums; a cell of several values (voices, blend timing) separates them with '/'.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class VisitMan : SingletonExcel<VisitMan>
{
	/// <summary>
	/// Main command of a row; None is a plain text or motion row.
	/// </summary>
	public enum EventCommand
	{
		None,
		BranchAuto,
		BranchSelect,
		BranchFixed,
		BranchLoop,
		BranchLoop2,
		BranchTarget,
		BranchLoopEnd,
		JumpJunction,
		UI,
		FadeInB,
		FadeOutB,
		FadeOutBText,
		FadeInW,
		FadeOutW,
		FadeInEye,
		FadeOutEye,
		Wait,
		Event,
		EventStill,
		End,
	}

	/// <summary>
	/// What ends a row; None ends it on the next check.
	/// </summary>
	public enum CommandEndTerm
	{
		None,
		Tap,
		MotionEnd,
		NoSkipMotionEnd,
		DispEnd,
		FadeEnd,
		SoundStart,
	}

	/// <summary>
	/// Feedback of a touch-challenge outcome row: Success plays the success effect.
	/// </summary>
	public enum DASuccessUIType
	{
		None,
		Success,
	}

	/// <summary>
	/// None applies PartsID as a costume; On and Off show or hide the part named by PartsID.
	/// </summary>
	public enum ModelDispCommand
	{
		None,
		On,
		Off,
	}

	public class VisitCommandData
	{
		public string ID;
		public EventCommand Command;
		public CommandEndTerm EndTermCommand;
		public string SpeakerName;
		public string Text;
		public bool IsTextDisp;
		public string BodyMotID;
		public string FaceMotID;
		public float MotSkipInterp;
		public bool IsCanMotSkip;
		public string FaceEyeAnimeNum;
		public string LipMotSetID;
		public string LipMotVowel;
		public string PartsID;
		public ModelDispCommand PartsDispCommand;
		public int SEID;
		public int BGMID;
		public string[] VoiceIDs;
		public string CameraName;
		public string BodyTexBaseID;
		public string BodyTexSecondID;
		public float[] BodyTexBlendTiming;
		public string FaceTexBaseID;
		public string FaceTexSecondID;
		public float[] FaceTexBlendTiming;
		public bool IsOnRimOutline;
		public string EventImageID;
		public string EffectType;
		public int EffectLoopNum;
		public float GenericTime;
		public string UIID;
		public string TargetBranchID;
		public string TargetJunctionID;
		public string BranchDirectID;
		public DASuccessUIType DASuccessUIType;
		public string BranchSPTerm;
		public string BranchPlayerFlagID;
		/// <summary>
		/// The extension-charge cell: Input tells that it was filled, the other its value.
		/// </summary>
		public bool BranchIsExtendChargeInput;
		public bool BranchIsExtendCharge;
		public MainSystem.Persona3Kan Branch3Kan;
		public MainSystem.PersonaAction BranchAction;
		public MainSystem.Persona2Kou Branch2Kou;
		public MainSystem.PersonaJung BranchJung;
		public MainSystem.EndingPoint BranchEndingPoint;
		public string AccumuPlayerFlagID;
		public MainSystem.Persona3Kan Accumu3Kan;
		public MainSystem.PersonaAction AccumuAction;
		public MainSystem.Persona2Type Accumu2Type;
		public MainSystem.Persona2Kou Accumu2Kou;
		public MainSystem.EndingPoint AccumuEndingPoint;

		/// <summary>
		/// True when any branch condition is set; a branch target without one is the default.
		/// </summary>
		public bool IsExistBranchTerm()
		{
			return BranchIsExtendChargeInput
				|| BranchPlayerFlagID.HasValue()
				|| Branch3Kan != MainSystem.Persona3Kan.None
				|| BranchAction != MainSystem.PersonaAction.None
				|| Branch2Kou != MainSystem.Persona2Kou.None
				|| BranchJung != MainSystem.PersonaJung.None
				|| BranchEndingPoint != MainSystem.EndingPoint.None;
		}
	}

	private const string DataPath = "Data/05Visit/";

	private List<VisitCommandData> _CommandList = new List<VisitCommandData>();
	private string _LoadedID = null;

	/// <summary>
	/// The rows of the requested visit, read on first use after the request changed.
	/// </summary>
	public List<VisitCommandData> CommandList
	{
		get
		{
			string id = Singleton<VisitTableMan>.Ins.NowRequestID;
			if (_LoadedID != id)
			{
				_LoadedID = id;
				_CommandList = CreateDataListFromDat<VisitCommandData>(DataPath + id, ToCommandData);
			}
			return _CommandList;
		}
	}

	static VisitCommandData ToCommandData(List<string> values)
	{
		int i = 0;
		var data = new VisitCommandData();
		data.ID = values[i++];
		data.Command = ToEnum(values[i++], EventCommand.None);
		data.EndTermCommand = ToEnum(values[i++], CommandEndTerm.None);
		data.SpeakerName = values[i++];
		data.Text = values[i++];
		data.IsTextDisp = ToBool(values[i++]);
		data.BodyMotID = values[i++];
		data.FaceMotID = values[i++];
		data.MotSkipInterp = ToFloat(values[i++]);
		data.IsCanMotSkip = ToBool(values[i++]);
		data.FaceEyeAnimeNum = values[i++];
		data.LipMotSetID = values[i++];
		data.LipMotVowel = values[i++];
		data.PartsID = values[i++];
		data.PartsDispCommand = ToEnum(values[i++], ModelDispCommand.None);
		data.SEID = values[i++].ToInt();
		data.BGMID = values[i++].ToInt();
		data.VoiceIDs = values[i++].Split('/');
		data.CameraName = values[i++];
		data.BodyTexBaseID = values[i++];
		data.BodyTexSecondID = values[i++];
		data.BodyTexBlendTiming = ToFloats(values[i++]);
		data.FaceTexBaseID = values[i++];
		data.FaceTexSecondID = values[i++];
		data.FaceTexBlendTiming = ToFloats(values[i++]);
		data.IsOnRimOutline = ToBool(values[i++]);
		data.EventImageID = values[i++];
		data.EffectType = values[i++];
		data.EffectLoopNum = values[i++].ToInt();
		data.GenericTime = ToFloat(values[i++]);
		data.UIID = values[i++];
		data.TargetBranchID = values[i++];
		data.TargetJunctionID = values[i++];
		data.BranchDirectID = values[i++];
		data.DASuccessUIType = ToEnum(values[i++], DASuccessUIType.None);
		data.BranchSPTerm = values[i++];
		data.BranchPlayerFlagID = values[i++];
		data.BranchIsExtendChargeInput = values[i].HasValue();
		data.BranchIsExtendCharge = ToBool(values[i++]);
		data.Branch3Kan = ToEnum(values[i++], MainSystem.Persona3Kan.None);
		data.BranchAction = ToEnum(values[i++], MainSystem.PersonaAction.None);
		data.Branch2Kou = ToEnum(values[i++], MainSystem.Persona2Kou.None);
		data.BranchJung = ToEnum(values[i++], MainSystem.PersonaJung.None);
		data.BranchEndingPoint = ToEnum(values[i++], MainSystem.EndingPoint.None);
		data.AccumuPlayerFlagID = values[i++];
		data.Accumu3Kan = ToEnum(values[i++], MainSystem.Persona3Kan.None);
		data.AccumuAction = ToEnum(values[i++], MainSystem.PersonaAction.None);
		data.Accumu2Type = ToEnum(values[i++], MainSystem.Persona2Type.None);
		data.Accumu2Kou = ToEnum(values[i++], MainSystem.Persona2Kou.None);
		data.AccumuEndingPoint = ToEnum(values[i++], MainSystem.EndingPoint.None);
		return data;
	}

	static T ToEnum<T>(string value, T empty)
	{
		return value.HasValue() ? Utility.ParseEnum<T>(value) : empty;
	}

	static bool ToBool(string value)
	{
		return value == "1" || value.ToUpper() == "TRUE";
	}

	/// <summary>
	/// An empty cell gives -1, which the rows read as "not set".
	/// </summary>
	static float ToFloat(string value)
	{
		return value.HasValue() ? value.ToFloat() : -1f;
	}

	static float[] ToFloats(string value)
	{
		return value.HasValue() ? value.Split('/').Select(v => v.ToFloat()).ToArray() : new float[0];
	}
}
