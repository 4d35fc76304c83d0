/*
 * Runs the adventure part's shared state as one instance: the chosen character, the current
 * episode stage (EPNowNo), the time of day and the player's accumulated personality and ending
 * points. Awake sets defaults, Start loads the sound and sleep options, and OnTriggerInitialize
 * restores points, time zone and character from save data and then derives the stage from the
 * scenario in progress. ProgressTimeZone moves the clock. A wrap past Night runs the
 * day-change work, and each step saves and then notifies scenario, gift and event handlers. The
 * Add methods change Accum and write it back at once. The IsTop methods rank those totals, and the
 * picking forms break ties at random.
 */
using System.Collections.Generic;
using static SoundDefine;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 冒険パート全体としてのシステム
/// </summary>
public class MainSystem : InitSingleton<MainSystem>
{
	//-------------Public Const------------------
	public const float DreamGaugePointMax = 10.0f;

	// 音量設定の標準値
	public const int ConfigStandardVolume = 4;

	// ヒストリー最大保持数
	private const int					SceneHistoryLimit = 10;

	// 塊回想表示最低時間（実行時間）
	public	const float				TEXT_DISP_TIME = 10;

	//-------------Enum--------------------------
	/// <summary>
	/// 時間帯区分（連動）
	/// </summary>
	public enum TimeZone
	{
		Morning = 0,	// 朝
		Afternoon,		// 昼
		Night,			// 夜
		/// <summary>
		/// Num is the cycle length (3), and ProgressTimeZone wraps when it reaches it; Both = 4
		/// lies outside the cycle and only CheckTimeZoneIn gives it a meaning.
		/// </summary>
		Num,
		Both = 4,		// 指定なし
	}

	/// <summary>
	/// キャラクター判別
	/// </summary>
	public enum Character
	{
		First,	// アクア
		Second,	// ブルー
	}

	/// <summary>
	/// EP区分1
	/// </summary>
	public enum EPSeparate1
	{
		EP0,
		EP1,
		EP2,
		/// <summary>
		/// For the First character, episode "03" is split by script number (up to 40 gives EP3_1,
		/// above gives EP3_2), so every later stage value sits one above its episode number.
		/// </summary>
		EP3_1,
		EP3_2,
		EP4,
		EP5,
		EP6,
		ED,
		NUM,
	}

	/// <summary>
	/// EP区分2
	/// </summary>
	public enum EPSeparate2
	{
		EP0,
		EP1,
		EP2,
		EP3,
		EP4,
		/// <summary>
		/// For the Second character, episode "05" is split the same way, so EP6 and ED sit one
		/// above their episode numbers.
		/// </summary>
		EP5_1,
		EP5_2,
		EP6,
		ED,
		NUM,
	}

	/// <summary>
	/// エンディング属性ポイント
	/// </summary>
	public enum EndingPoint
	{
		A = 0,
		B,
		C,
		None,
	}

	/// <summary>
	/// 判断属性（内向・外交）
	/// </summary>
	public enum Persona2Kou
	{
		Extrovert = 0,
		Introvert,
		None,
	}

	/// <summary>
	/// 2種属性
	/// </summary>
	public enum Persona2Type
	{
		Truth = 0,
		Romance,
		None,
	}

	/// <summary>
	/// 判断属性（感情・感覚・直感）
	/// </summary>
	public enum Persona3Kan
	{
		Emotion = 0,
		Sensation,
		Intuition,
		None,
	}

	/// <summary>
	/// 2種属性(行動)
	/// </summary>
	public enum PersonaAction
	{
		Doubt = 0,
		NoDoubt,
		Provoking,
		NoProvoking,
		None,
	}

	/// <summary>
	/// 6種属性
	/// </summary>
	public enum PersonaJung
	{
		/// <summary>
		/// The order pairs extro and intro for each function, which CalcJungPoint relies on: index
		/// i uses i / 2 as the Persona3Kan value and i % 2 as the Persona2Kou value.
		/// </summary>
		ExtroEmotion = 0,
		IntroEmotion,
		ExtroSensation,
		IntroSensation,
		ExtroIntuition,
		IntroIntuition,
		None,
	}

	//============ユーザーオプション設定など==================
	[System.Serializable]
	public class OptionConfig
	{
		/// <summary>
		/// The defaults of 4 equal ConfigStandardVolume; they only last until LoadOption replaces
		/// the whole object with the saved one.
		/// </summary>
		public int VolumeBGM = 4;
		public int VolumeSE = 4;
		public int VolumeVoice = 4;
		public bool IsMuteBGM;
		public bool IsMuteSE;
		public bool IsMuteVoice;

		public bool IsAutoPlay;
		public bool IsNoSleep;
	}

	//============取得行動記録（属性集計用）============
	[System.Serializable]
	public class AccumInfo
	{
		// 判断（感情・感覚・直感）の集計
		public float[]	Pers3Kan		= new float[3];
		// 判断（内向・外交）の集計
		public float[]	Pers2Kou        = new float[2];
		// ６種判断（内外感情・内外感覚・内外直感）の集計
		public int[]	PersJung        = new int[6];
		// 2種属性（真実・恋慕）の集計
		public float[]  Pers2Type		= new float[2];
		// 2種属性(行動)の集計（疑う・疑わない・煽る・煽らない）
		public float[]  PersAction		= new float[4];
		// エンディングポイント集計
		public float[] EndingPoints		= new float[3];
		// 真実度り（6種属性集計と同等。代入した結果を保存しておく）
		public float[]	Point3Kan2Kou	= new float[6];
		/// <summary>
		/// PointJung holds counters that AddJungPoint raises by one; CalcJungPoint rewrites
		/// Point3Kan2Kou. IsTopJung and IsTop(PersonaJung) combine both arrays.
		/// </summary>
		public int[] PointJung			= new int[6];
	}

	//--------------Private------------------------

	public OptionConfig Option { get; private set; }

	// キャラ番号
	private int _CharacterNoNow;
	public int CharacterNoNow
	{
		get { return this._CharacterNoNow; }
		set { this._CharacterNoNow = value; }
	}

	/// <summary>
	/// Character number 1 maps to Aoi and any other value, including 0, maps to Haruto; before an
	/// instance exists the result is Haruto.
	/// </summary>
	public static UIDef.Chara CurrentChara
	{
		get
		{
			if (MainSystem.Ins == null)
			{
				return UIDef.Chara.Haruto;
			}

			return (MainSystem.Ins.CharacterNoNow == 1) ?
				UIDef.Chara.Aoi : UIDef.Chara.Haruto;
		}
	}

	// EP区分（1～3、写真係は別）
	public int EPNowNo { get; private set; }

	// 時間帯管理（細かく見る時用）朝、昼、夜
	public TimeZone TimeZoneNow	{ get; private set; }

	// 集計情報
	public AccumInfo Accum { get; private set; }

	// 夢ゲージ
	public float DreamGaugePoint { get; private set; }
	/// <summary>
	/// Set once DreamGaugePoint reaches DreamGaugePointMax, and stays true until ResetDreamPoint
	/// clears it.
	/// </summary>
	public bool IsDreamGaugeMax { get; private set; }

	// ヒストリー
	public List<string> SceneHistory = new List<string>();
	
	// オートプレイ動作間隔時間
	public float ConfigAutoPlayWaitTime = 3f;

	/// <summary>
	/// Extra copies destroy themselves, so the defaults below are applied only by the registered
	/// instance.
	/// </summary>
	public void Awake()
	{
		if (this != MainSystem.Ins)
		{
			Destroy(this.gameObject);
			return;
		}

		// デフォルトは夜
		this.TimeZoneNow = TimeZone.Night;

		// ユーザーオプション
		this.Option = new OptionConfig();

		this.ResetDreamPoint();

		// 30FPSに
		UnityEngine.Application.targetFrameRate = 30;

		// Resourceの読み込みスレッド優先度を低めに
		UnityEngine.Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.Low;
	}

	/// <summary>
	/// Start runs after Awake, so the saved options overwrite the default OptionConfig created
	/// there.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		this.LoadOption();
	}

	// 表示設定のロード
	private void LoadOption()
	{
		var option = SaveDataManager.I.GetSaveData<Save.Option>();
		// Option now refers to the saved Config object itself, and SetConfig later edits that
		// object before writing it back.
		this.Option = option.Config;

		// Screen.sleepTimeoutには負の値を入れるとOSの規定値を使用する
		//	SleepTimeout.SystemSetting = -2 : システムの規定値(推奨)
		//	SleepTimeout.NeverSleep = -1 : スリープしない。
		UnityEngine.Screen.sleepTimeout = option.Config.IsNoSleep ? -1 : -2;
	}

	public override void OnTriggerInitialize()
	{
		// セーブデータのロード
		this.LoadForSaveData();

		// セーブデータよりEP区分を算出
		this.EPNowNo = this.ScenarioIDToEPSeparate(ScenarioMan.Ins.InProgressID);
		// EPNowNo is assigned just before this call, so the call sees no change and returns false,
		// and general event tasks are not regenerated during initialization.
		this.UpdateEPNowNo(ScenarioMan.Ins.InProgressID);
	}

	/// <summary>
	/// Accum is only ever assigned here, so the Add and IsTop methods depend on this load having
	/// run.
	/// </summary>
	private void LoadForSaveData()
	{
		var accum = SaveDataManager.I.GetSaveData<Save.Accumulation>();
		this.Accum = accum.Accum;

		var scenario = SaveDataManager.I.GetSaveData<Save.Scenario>();
		this.TimeZoneNow = scenario.TimeZone;

		var system = SaveDataManager.I.GetSaveData<Save.SystemData>();
		this.CharacterNoNow = system.CharacterNoNow;
	}

	// ================================================================================

	// 時間帯の更新を促す
	public void ProgressTimeZone(bool isAfterAdv = false)
	{
		// 既定の時間帯を進める
		this.TimeZoneNow++;

		// 夜をこえて明日の朝に進めようとした場合
		if (this.TimeZoneNow >= TimeZone.Num)
		{
			// 日が進んだときの処理
			this.ExecProcDateChange();

			// 朝からに戻す（日付内の朝）
			this.TimeZoneNow = TimeZone.Morning;
		}

		// セーブデータの更新
		var savedata = SaveDataManager.I.GetSaveData<Save.Scenario>();
		// A wrap past Night has already run ExecProcDateChange, while TimeZoneNow still held Num,
		// and has reset the value to Morning, so the save only ever receives Morning, Afternoon or
		// Night.
		savedata.TimeZone = this.TimeZoneNow;
		SaveDataManager.I.SetSaveData<Save.Scenario>(savedata);

		// 時間帯の変更アナウンス
		SceneMan.Ins.TimeChange(this.TimeZoneNow);

		// イベント関連の時間帯更新(isAfterAdvはADVの後にProgressが呼ばれているかどうかのフラグ)
		this.UpdateEventForTimeZone(isAfterAdv);
	}

	// 現在時刻を翌朝まで進める
	public void ProgressTimeZoneToMorning()
	{
		// The step count always ends on Morning with exactly one day change, and every step saves,
		// announces and fires events; from Afternoon, for example, Night is processed first and
		// then the wrap to Morning.
		switch (this.TimeZoneNow)
		{
			case TimeZone.Morning:
				// 朝なら翌朝までに3回進める
				for (var i = 0; i < 3; i++)
				{
					this.ProgressTimeZone();
				}
				break;

			case TimeZone.Afternoon:
				// 昼なら朝までに2回進める
				for (var i = 0; i < 2; i++)
				{
					this.ProgressTimeZone();
				}
				break;

			case TimeZone.Night:
				// 夜なら朝までに1回進める
				this.ProgressTimeZone();
				break;

			default:
				Debug.LogError("朝でも昼でも夜でもなければエラー");
				break;
		}
	}

	// EP区分を更新（変更があった場合、trueが返る）
	public bool UpdateEPNowNo(string scenarioID)
	{
		// Returns true only when the recomputed stage differs from the old one, and only then are
		// the general event tasks rebuilt.
		int old = EPNowNo;

		this.EPNowNo = this.ScenarioIDToEPSeparate(scenarioID);
		if (old != this.EPNowNo)
		{
			AdventureMan.Ins.RegenerateGeneralEventTaskOnEPChange();
			return true;
		}
		return false;
	}

	// デフォルトのシナリオIDを取得
	public string GetDefaultScenarioID()
	{
		// Any character number other than Second falls back to the First character's starting ID.
		if (this.CharacterNoNow == (int)Character.Second)
		{
			return "ev2_0000";
		}
		return "ev1_0000";
	}

	// シナリオIDからEP区分に変換
	private int ScenarioIDToEPSeparate(string scenarioID)
	{
		if (!scenarioID.HasValue())
		{
			scenarioID = this.GetDefaultScenarioID();
		}

		// Characters 4-5 of the ID hold the episode: "ev1_0341" gives "03", and characters 6-7
		// give the script number "41", so that ID maps to EP3_2.
		var CharaEpisodeNoStr = scenarioID.Substring(4, 2);

		if (this.CharacterNoNow == (int)Character.Second)
		{
			// ブルーのエピソード5は40話までと40話以上でふるいにかける必要がある
			if (CharaEpisodeNoStr == "05")
			{
				int scriptNo = Utility.ParseInt(scenarioID.Substring(6, 2));
				if (scriptNo <= 40)
				{
					return (int)EPSeparate2.EP5_1;
				}

				return (int)EPSeparate2.EP5_2;
			}
			else
			{
				// Enum.Parse accepts a numeric string, so "06" parses to value 6, which is EP5_2;
				// the increment then shifts it to EP6 to skip the split stage.
				var epBase = (EPSeparate2)System.Enum.Parse(typeof(EPSeparate2), CharaEpisodeNoStr);
				if (epBase >= EPSeparate2.EP5_2)
				{
					epBase++;    // ブルーのEP5_2に相当するものが存在しないため
				}
				return (int)epBase;
			}
		}

		if (CharaEpisodeNoStr == "03")
		{
			// ウチのエピソード3は40話までと40話以上でふるいにかける必要がある
			int scriptNo = Utility.ParseInt(scenarioID.Substring(6, 2));
			if (scriptNo <= 40)
			{
				return (int)EPSeparate1.EP3_1;
			}

			return (int)EPSeparate1.EP3_2;
		}
		else
		{
			// "04" parses to value 4, which is EP3_2, and the increment turns it into EP4; "00" to
			// "02" keep their values.
			var epBase = (EPSeparate1)System.Enum.Parse(typeof(EPSeparate1), CharaEpisodeNoStr);
			if (epBase >= EPSeparate1.EP3_2)
			{
				epBase++;    // ウチのEP3_2に相当するものが存在しないため
			}
			return (int)epBase;
		}
	}

	//キャラ毎のEP区分数を取得
	public int getEPSeparateNum(int charaNo = -1)
	{
		// Returns the NUM value of the character's enum (9 for either), and -1 for any other
		// character number.
		int num = -1;
		if (charaNo == -1)
		{
			charaNo = this.CharacterNoNow;
		}
		switch (charaNo)
		{
			case (int)Character.First:
				num = (byte)EPSeparate1.NUM;
				break;

			case (int)Character.Second:
				num = (byte)EPSeparate2.NUM;
				break;

			default:
				break;
		}
		return num;
	}

	public UIDef.Episode GetCurrentEpisode()
	{
		var scenarioId = ScenarioMan.Ins.InProgressID;
		return UIDef.ToEpisode(scenarioId);
	}
	//EPフラグの何要素目の値を返すかのエラーチェック
	public bool CheckEPSeparateIn(List<bool> epList)
	{
		// The list is indexed by the current stage number; a list too short for that stage counts
		// as false.
		if (epList.Count <= this.EPNowNo) { return false; }
		return epList[this.EPNowNo];
	}

	//指定EPが指定した時間帯になるかチェック
	public bool CheckTimeZoneIn(TimeZone time)
	{
		// Num or Both matches Morning and Afternoon; at Night the equality test below fails for
		// them, so Night never matches Both.
		if (time >= TimeZone.Num)
		{
			if (this.TimeZoneNow == TimeZone.Morning || TimeZoneNow == TimeZone.Afternoon)
			{
				return true;
			}

		}
		return (TimeZoneNow == time);
	}

	//	現在のEPから指定EPまでを引いた現在のEPとの差分を返す
	//	⇒	要は今のEPより過去のEPが一部取得できるかどうかの判定用
	public int GetDiffEPSeparateIdx(int ep)
	{
		// Example: with 9 stages, ep = 2 and EPNowNo = 4 gives -2; an ep of 9 or more is treated
		// as 0 and gives -EPNowNo.
		int retDiffEPIdx = 0;
		if (ep < this.getEPSeparateNum())
		{
			retDiffEPIdx = ep;
		}
		return (retDiffEPIdx - this.EPNowNo);
	}

	public string ConvEPSepToEPString()
	{
		string str = string.Empty;
		switch (this.CharacterNoNow)
		{
			case (int)Character.First:
				EPSeparate1 val1 = (EPSeparate1)this.EPNowNo;
				// Takes the character at index 2 of the enum name, so EP3_1 and EP3_2 both give
				// "3" and EP0 gives "0".
				str = val1.ToString().Substring(2, 1);
				break;
			case (int)Character.Second:
				EPSeparate2 val2 = (EPSeparate2)this.EPNowNo;
				str = val2.ToString().Substring(2, 1);
				break;
			default:
				break;
		}
		return str;
	}

	//文字列のEPをEP区分の数字に変換
	public int ConvStrEPSeparate(string stringEP)
	{
		int cvEP = -1;
		// An empty string gives -1; otherwise an enum name such as "EP3_1" is parsed against the
		// current character's enum, giving 3.
		if (stringEP == string.Empty)
		{
			return cvEP;
		}
		switch (this.CharacterNoNow)
		{
			case (int)Character.First:
				cvEP = (int)System.Enum.Parse(typeof(EPSeparate1), stringEP);
				break;

			case (int)Character.Second:
				cvEP = (int)System.Enum.Parse(typeof(EPSeparate2), stringEP);
				break;

			default:
				break;
		}
		return cvEP;
	}

	// ユーザーオプションの設定と保存
	public void SetConfig(int bgm, bool mutebgm, int se, bool mutese, int voice, bool mutevoice, bool auto, bool noSleep)
	{
		this.Option.VolumeBGM = bgm;
		this.Option.IsMuteBGM = mutebgm;
		this.Option.VolumeSE = se;
		this.Option.IsMuteSE = mutese;
		this.Option.VolumeVoice = voice;
		this.Option.IsMuteVoice = mutevoice;
		this.Option.IsAutoPlay = auto;
		this.Option.IsNoSleep = noSleep;

		// Screen.sleepTimeoutには負の値を入れるとOSの規定値を使用する
		//SleepTimeout.SystemSetting = -2 : システムの規定値(推奨)
		//SleepTimeout.NeverSleep = -1 : スリープしない。
		UnityEngine.Screen.sleepTimeout = noSleep ? -1 : -2;

		// Option is the object loaded from save data, so assigning it to Config and saving
		// persists every field set above.
		var savedata = SaveDataManager.I.GetSaveData<Save.Option>();
		savedata.Config = this.Option;
		SaveDataManager.I.SetSaveData<Save.Option>(savedata);
	}

	//判断（感情・感覚・直感）の集計
	//変更の可能性もあるので全ての属性も同時に変更する
	public void AddAccum3Kan(Persona3Kan type, float add)
	{
		// Only the Pers3Kan and Pers2Kou totals feed Point3Kan2Kou, so only these two adders call
		// CalcJungPoint; every adder saves the whole Accum at once.
		if (type == Persona3Kan.None) { return; }

		this.Accum.Pers3Kan[(int)type] += add;
		this.CalcJungPoint();
		this.SaveAccum();
	}

	//判断（内向・外交）の集計
	public void AddAccum2Kou(Persona2Kou type, float add)
	{
		if (type == Persona2Kou.None) { return; }

		this.Accum.Pers2Kou[(int)type] += add;
		this.CalcJungPoint();
		this.SaveAccum();
	}

	//６種判断（内外感情・内外感覚・内外直感）の集計
	public void AddAccumJung(PersonaJung type, int add)
	{
		if (type == PersonaJung.None) { return; }

		// Raw six-way totals only feed the minPer3 cap in IsTopJung and do not change
		// Point3Kan2Kou.
		this.Accum.PersJung[(int)type] += add;

		this.SaveAccum();
	}

	//６種判断（内外感情・内外感覚・内外直感）の集計
	public void AddJungPoint(PersonaJung type)
	{
		if (type == PersonaJung.None) { return; }
		// Each call adds exactly one point, whatever the choice's weight.
		this.Accum.PointJung[(int)type]++;
		this.SaveAccum();
	}

	//2種属性（真実・恋慕）の集計
	public void AddAccum2Type(Persona2Type type, float add)
	{
		if (type == Persona2Type.None) { return; }
		this.Accum.Pers2Type[(int)type] += add;
		this.SaveAccum();
	}

	//2種属性（行動）の集計
	public void AddAccumAction(PersonaAction type, float add)
	{
		if (type == PersonaAction.None) { return; }

		this.Accum.PersAction[(int)type] += add;

		this.SaveAccum();
	}

	//エンディング属性ポイント集計
	public void AddEndingPoint(EndingPoint type, float add)
	{
		if (type == EndingPoint.None) { return; }
		this.Accum.EndingPoints[(int)type] += add;
		this.SaveAccum();
	}

	/// <summary>
	/// Writes the entire AccumInfo back, so each single change persists all arrays together.
	/// </summary>
	private void SaveAccum()
	{
		var savedata = SaveDataManager.I.GetSaveData<Save.Accumulation>();
		savedata.Accum = this.Accum;
		SaveDataManager.I.SetSaveData<Save.Accumulation>(savedata);
	}

	public void AddDreamPoint(float add)
	{
		this.DreamGaugePoint += add;
		// Clamps at the maximum: at 9.5, adding 1 gives 10 and sets IsDreamGaugeMax.
		if (this.DreamGaugePoint >= DreamGaugePointMax)
		{
			this.IsDreamGaugeMax = true;
			this.DreamGaugePoint = DreamGaugePointMax;
		}
	}

	public void ResetDreamPoint()
	{
		this.DreamGaugePoint = 0f;
		this.IsDreamGaugeMax = false;
	}

	// シーンスタックを保持しておく
	public void AddSceneHistory(string value)
	{
		Debug.Log(( "Add [" + value + "]" ).LightBlue());
		// Each new entry goes in at the front end, and entries beyond SceneHistoryLimit are
		// removed from the back end, so at most 10 remain.
		this.SceneHistory.push_front(value);
		while (this.SceneHistory.Count > SceneHistoryLimit)
		{
			this.SceneHistory.pop_back();
		}
	}


	// シナリオ状態設定
	public void SetScenarioState(SysDef.ScenarioState state)
	{
		// The state is written into Save.Scenario, while GetScenarioState reads it through
		// SystemData.ScenarioData().
		var data = SaveDataManager.I.GetSaveData<Save.Scenario>();
		data.ScenarioState = state;

		SaveDataManager.I.SetSaveData<Save.Scenario>(data);
	}

	// シナリオ状態取得
	public SysDef.ScenarioState GetScenarioState()
	{
		var systemData = SaveDataManager.I.GetSaveData<Save.SystemData>();
		var data = systemData.ScenarioData();
		return data.ScenarioState;
	}


	//-------- 各種取得--------------

	// マイルームBGM流し取得
	public BGMList GetMyRoomBGM(bool isStop = false)
	{
		// Once progress has passed the current character's ending ID, the home-menu BGM replaces
		// the my-room BGM; isStop picks the STOP variant of either.
		string alicEndEpId = "ev1_0561";
		string aoiEndEpId = "ev2_0641";
		if (MainSystem.Ins.CharacterNoNow == (int)Character.Second)
		{
			alicEndEpId = aoiEndEpId;
		}

		if (ScenarioMan.Ins.IsMoreProgressID(alicEndEpId))
		{
			if (isStop) return BGMList.BGM_HOMEMENU_STOP;
			else return BGMList.BGM_HOMEMENU_PLAY;
		}
		else
		{
			if (isStop) return BGMList.BGM_MYROOM_STOP;
			else return BGMList.BGM_MYROOM_PLAY;
		}
	}

	public Persona3Kan IsTop3Kan()
	{
		// The first element is the starting candidate, and every element equal to the current best
		// joins the tie list: totals {2, 5, 5} leave Sensation and Intuition tied.
		List<Persona3Kan> topList = new List<Persona3Kan>();
		topList.Add(Persona3Kan.Emotion);

		for (int i = 1; i < this.Accum.Pers3Kan.Length; i++)
		{
			if (this.Accum.Pers3Kan[i] > this.Accum.Pers3Kan[(int)topList[0]])
			{
				topList.Clear();
				topList.Add((Persona3Kan)i);
			}
			else if (this.Accum.Pers3Kan[i] == this.Accum.Pers3Kan[(int)topList[0]])
			{
				topList.Add((Persona3Kan)i);
			}
		}
		int retRand = 0;
		if (topList.Count >= 2)
		{
			// The integer Random.Range excludes its upper bound, so each tied entry has an equal
			// chance.
			retRand = UnityEngine.Random.Range(0, topList.Count);
		}
		return topList[retRand];
	}

	public Persona2Kou IsTop2Kou()
	{
		List<Persona2Kou> topList = new List<Persona2Kou>();
		topList.Add(Persona2Kou.Extrovert);

		for (int i = 1; i < this.Accum.Pers2Kou.Length; i++)
		{
			if (this.Accum.Pers2Kou[i] > this.Accum.Pers2Kou[(int)topList[0]])
			{
				topList.Clear();
				topList.Add((Persona2Kou)i);
			}
			else if (this.Accum.Pers2Kou[i] == this.Accum.Pers2Kou[(int)topList[0]])
			{
				topList.Add((Persona2Kou)i);
			}
		}
		int retRand = 0;
		if (topList.Count >= 2)
		{
			retRand = UnityEngine.Random.Range(0, topList.Count);
		}
		return topList[retRand];
	}

	public PersonaJung IsTopJung()
	{
		// The score for each of the six types is a capped bonus from PointJung plus the truncated
		// Point3Kan2Kou value, and the highest score wins, with ties picked at random.
		int[] totalList = new int[this.Accum.PersJung.Length];

		// 取得した3個1組の属性数の最小値を取得
		int minPer3 = 3;
		// minPer3 becomes the smallest PersJung total, capped at 3; if any type has a total of 0,
		// the bonus below becomes 0 for every type.
		for (int i = 0; i < this.Accum.PersJung.Length; i++)
		{
			if (this.Accum.PersJung[i] < minPer3)
			{
				minPer3 = this.Accum.PersJung[i];
			}
		}

		//※for文の回数は6（＝PersJungの数）
		for (int i = 0; i < this.Accum.PersJung.Length; i++)
		{
			//１件以上ヒットしていれば最小値との小さい方を20倍して加点
			if (this.Accum.PointJung[i] >= 1)
			{
				// Example: minPer3 = 2 and PointJung[i] = 5 give min(2, 5) * 20 = 40; a
				// Point3Kan2Kou value of 37.5 then adds 37, for a total of 77.
				totalList[i] = (System.Math.Min(minPer3, this.Accum.PointJung[i]) * 20);
			}
			totalList[i] += (int)this.Accum.Point3Kan2Kou[i];

		}
		List<PersonaJung> topList = new List<PersonaJung>();

		topList.Add(PersonaJung.ExtroEmotion);

		for (int i = 1; i < totalList.Length; i++)
		{
			if (totalList[i] > totalList[(int)topList[0]])
			{
				topList.Clear();
				topList.Add((PersonaJung)i);
			}
			else if (totalList[i] == totalList[(int)topList[0]])
			{
				topList.Add((PersonaJung)i);
			}
		}

		int retRand = 0;
		if (topList.Count >= 2)
		{
			retRand = UnityEngine.Random.Range(0, topList.Count);
		}
		return topList[retRand];
	}

	public PersonaAction IsTopActionDoubt()
	{
		if (this.Accum.PersAction[(int)PersonaAction.Doubt] > this.Accum.PersAction[(int)PersonaAction.NoDoubt]) { return PersonaAction.Doubt; }
		else if (this.Accum.PersAction[(int)PersonaAction.Doubt] < this.Accum.PersAction[(int)PersonaAction.NoDoubt]) { return PersonaAction.NoDoubt; }
		// 同値の場合は完全にランダム
		else
		{
			// Random.Range(0, 2) returns 0 or 1, so a tie between the two totals is decided 50/50.
			int num = UnityEngine.Random.Range(0, 2);
			if (num == 0) { return PersonaAction.Doubt; }
			return PersonaAction.NoDoubt;
		}
	}

	public PersonaAction IsTopActionProvoking()
	{
		if (this.Accum.PersAction[(int)PersonaAction.Provoking] > this.Accum.PersAction[(int)PersonaAction.NoProvoking]) { return PersonaAction.Provoking; }
		else if (this.Accum.PersAction[(int)PersonaAction.Provoking] < this.Accum.PersAction[(int)PersonaAction.NoProvoking]) { return PersonaAction.NoProvoking; }

		// 同値の場合は完全にランダム
		else
		{
			int num = UnityEngine.Random.Range(0, 2);
			if (num == 0) { return PersonaAction.Provoking; }
			return PersonaAction.NoProvoking;
		}
	}

	public EndingPoint IsTopEndingPoint()
	{
		List<EndingPoint> topList = new List<EndingPoint>();
		topList.Add(EndingPoint.A);

		for (int i = 1; i < this.Accum.EndingPoints.Length; i++)
		{
			if (this.Accum.EndingPoints[i] > this.Accum.EndingPoints[(int)topList[0]])
			{
				topList.Clear();
				topList.Add((EndingPoint)i);
			}
			else if (this.Accum.EndingPoints[i] == this.Accum.EndingPoints[(int)topList[0]])
			{
				topList.Add((EndingPoint)i);
			}
		}
		int retRand = 0;
		if (topList.Count >= 2)
		{
			retRand = UnityEngine.Random.Range(0, topList.Count);
		}
		return topList[retRand];
	}

	/// <summary>
	/// Builds the same tie list as IsTop3Kan but does not pick from it, so every tied top value
	/// returns true.
	/// </summary>
	public bool IsTop(Persona3Kan type)
	{
		List<Persona3Kan> topList = new List<Persona3Kan>();
		topList.Add(Persona3Kan.Emotion);

		for (int i = 1; i < this.Accum.Pers3Kan.Length; i++)
		{
			if (this.Accum.Pers3Kan[i] > this.Accum.Pers3Kan[(int)topList[0]])
			{
				topList.Clear();
				topList.Add((Persona3Kan)i);
			}
			else if (this.Accum.Pers3Kan[i] == this.Accum.Pers3Kan[(int)topList[0]])
			{
				topList.Add((Persona3Kan)i);
			}
		}
		return topList.Contains(type);
	}

	public bool IsTop(Persona2Kou type)
	{
		List<Persona2Kou> topList = new List<Persona2Kou>();
		topList.Add(Persona2Kou.Extrovert);

		for (int i = 1; i < this.Accum.Pers2Kou.Length; i++)
		{
			if (this.Accum.Pers2Kou[i] > this.Accum.Pers2Kou[(int)topList[0]])
			{
				topList.Clear();
				topList.Add((Persona2Kou)i);
			}
			else if (this.Accum.Pers2Kou[i] == this.Accum.Pers2Kou[(int)topList[0]])
			{
				topList.Add((Persona2Kou)i);
			}
		}
		return topList.Contains(type);
	}

	public bool IsTop(PersonaJung type)
	{
		int[] totalList = new int[this.Accum.PersJung.Length];

		// 取得した3個1組の属性数の最小値を取得
		int minPer3 = 3;
		for (int i = 0; i < this.Accum.PersJung.Length; i++)
		{
			if (this.Accum.PersJung[i] < minPer3)
			{
				minPer3 = this.Accum.PersJung[i];
			}
		}

		//※for文の回数は6（＝PersJungの数）
		for (int i = 0; i < this.Accum.PersJung.Length; i++)
		{
			//１件以上ヒットしていれば最小値との小さい方を20倍して加点
			if (this.Accum.PointJung[i] >= 1)
			{
				totalList[i] = (System.Math.Min(minPer3, this.Accum.PointJung[i]) * 20);
			}
			totalList[i] += (int)this.Accum.Point3Kan2Kou[i];

		}
		List<PersonaJung> topList = new List<PersonaJung>();

		topList.Add(PersonaJung.ExtroEmotion);

		for (int i = 1; i < totalList.Length; i++)
		{
			if (totalList[i] > totalList[(int)topList[0]])
			{
				topList.Clear();
				topList.Add((PersonaJung)i);
			}
			else if (totalList[i] == totalList[(int)topList[0]])
			{
				topList.Add((PersonaJung)i);
			}
		}

		return topList.Contains(type);
	}

	public bool IsTop(Persona2Type type)
	{
		bool ret = true;
		switch (type)
		{
			case Persona2Type.Truth:
				// When the Truth and Romance totals are equal, both return true.
				ret = ret && this.Accum.Pers2Type[(int)Persona2Type.Truth] >= this.Accum.Pers2Type[(int)Persona2Type.Romance];
				break;
			case Persona2Type.Romance:
				ret = ret && this.Accum.Pers2Type[(int)Persona2Type.Romance] >= this.Accum.Pers2Type[(int)Persona2Type.Truth];
				break;
			default:
				ret = false;
				break;
		}
		return ret;
	}

	public bool IsTop(EndingPoint type)
	{
		bool ret = true;
		switch (type)
		{
			case EndingPoint.A:
				// A point type counts as top when it is at least equal to both others, so tied
				// leaders all return true.
				ret = ret && this.Accum.EndingPoints[(int)EndingPoint.A] >= this.Accum.EndingPoints[(int)EndingPoint.B];
				ret = ret && this.Accum.EndingPoints[(int)EndingPoint.A] >= this.Accum.EndingPoints[(int)EndingPoint.C];
				break;
			case EndingPoint.B:
				ret = ret && this.Accum.EndingPoints[(int)EndingPoint.B] >= this.Accum.EndingPoints[(int)EndingPoint.A];
				ret = ret && this.Accum.EndingPoints[(int)EndingPoint.B] >= this.Accum.EndingPoints[(int)EndingPoint.C];
				break;
			case EndingPoint.C:
				ret = ret && this.Accum.EndingPoints[(int)EndingPoint.C] >= this.Accum.EndingPoints[(int)EndingPoint.A];
				ret = ret && this.Accum.EndingPoints[(int)EndingPoint.C] >= this.Accum.EndingPoints[(int)EndingPoint.B];
				break;
			default:
				ret = false;
				break;
		}
		return ret;
	}

	public bool IsTop(PersonaAction type)
	{
		bool ret = true;
		switch (type)
		{
			case PersonaAction.Doubt:
				// Each choice is compared only with its opposite, and a tie returns true for both
				// sides.
				ret = ret && this.Accum.PersAction[(int)PersonaAction.Doubt] >= this.Accum.PersAction[(int)PersonaAction.NoDoubt];
				break;
			case PersonaAction.NoDoubt:
				ret = ret && this.Accum.PersAction[(int)PersonaAction.NoDoubt] >= this.Accum.PersAction[(int)PersonaAction.Doubt];
				break;

			case PersonaAction.Provoking:
				ret = ret && this.Accum.PersAction[(int)PersonaAction.Provoking] >= this.Accum.PersAction[(int)PersonaAction.NoProvoking];
				break;
			case PersonaAction.NoProvoking:
				ret = ret && this.Accum.PersAction[(int)PersonaAction.NoProvoking] >= this.Accum.PersAction[(int)PersonaAction.Provoking];
				break;

			case PersonaAction.None:
			default:
				ret = false;
				break;
		}
		return ret;
	}

	// 日が進んだときの処理
	private void ExecProcDateChange()
	{
		// カフェアイテムの選定
		AdventureMan.Ins.SelectCafeItem();

		// モニタークエストの時間経過処理
		MonitorQuestMan.Ins.AdvanceTime();
	}

	//判断材料（ジャンル）の決定
	public void CalcJungPoint()
	{
		// Example: Pers3Kan {5, 3, 2} gives per {50, 30, 20}, and Pers2Kou {3, 1} gives per2
		// {0.75, 0.25}.
		float total = (this.Accum.Pers3Kan[0] + this.Accum.Pers3Kan[1] + this.Accum.Pers3Kan[2]);

		//3判断（感情・感覚・直感）の割合（％）
		float[] per = new float[3];
		for (int i = 0; i < 3; i++)
		{
			per[i] = (this.Accum.Pers3Kan[i] / total) * 100;
		}

		//2判断（内向・外交）の割合
		float[] per2 = new float[2];
		for (int i = 0; i < 2; i++)
		{
			per2[i] = ((float)this.Accum.Pers2Kou[i] / (float)(this.Accum.Pers2Kou[0] + this.Accum.Pers2Kou[1]));

		}

		//6種属性（内向感情・外交感情・内向感覚・外交感覚・内向直感・外交直感 ）
		// それぞれ%に合わせて振った値をPoint3Kan2Kouに入れておく。
		for (int i = 0; i < 6; i++)
		{
			int indexOne = i % 2;
			int indexTwo = i / 2;
			// With the example, index 0 gets (int)(50 * 0.75) = 37, index 1 gets (int)(50 * 0.25)
			// = 12, and index 2 gets (int)(30 * 0.75) = 22; the results range from 0 to 100.
			this.Accum.Point3Kan2Kou[i] = ((int)(per[indexTwo] * per2[indexOne]));
		}
	}

	/// <summary>
	/// The notifications run on every time change; only the scenario and present checks below can
	/// be skipped.
	/// </summary>
	private void UpdateEventForTimeZone(bool isAfterAdv = false)
	{
		// 時間変更を通知
		ScenarioMan.Ins.CheckMonitorEvent();
		MonitoringGiftList.Ins.ExecuteTimeChange(this.TimeZoneNow);
		ExecuteEventsEx.ExecuteChildrens<ITimeChangeHandler>(this.gameObject, null, (t, e) => t.TimeChange(this.TimeZoneNow));

		// 応答待ちの依頼がある場合は飛ばす
		if (this.TimeZoneNow == TimeZone.Morning && VisitTableMan.Ins.IsNowRequestVisit())
		{
			// A pending visit request in the morning skips both the scenario check and the present
			// check for this change.
			return;
		}

		// シナリオの実行条件チェック
		ScenarioMan.Ins.CheckRunningTerm(isAfterAdv, false);
		// The present check runs only on the change into Morning.
		if (this.TimeZoneNow == TimeZone.Morning)
		{
			// 朝のみ モニタープレゼントイベントのチェック
			MonitorPresentMan.Ins.CheckRunningTerm();
		}
	}
}
