/*
 * Routes every game sound request through one singleton that owns three pools of audio player
 * objects (music, effects, voice), each wired to its own mixer group. Awake loads three
 * comma-separated tables (sound types, music commands, effect commands) and preloads flagged
 * effect clips. Start reads the saved option volumes and fills the pools. Update then keeps the
 * playing-music list, the pool sizes and the mixer volumes in step. A table row whose soundGroup
 * is set is treated as a group command (stop all, time-of-day room music, segment loops) rather
 * than a single clip. Looping music is built by joining the linked segment clips into one new
 * clip, which is then cached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using AB;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

/// <summary>
/// Static request methods forward to the single instance; controllers call back into it through the
/// public instance methods to chain stop commands and to advance voice queues.
/// </summary>
public class SoundMan : Singleton<SoundMan>,INonPause{
	/// <summary>
	/// Makes _Pause and _Resume idempotent: a second Pause without a Resume in between does
	/// nothing.
	/// </summary>
	public bool _IsPaused = false;


#region AudioMixer


	[SerializeField]
	private AudioMixer			mixer;

	[SerializeField]
	private AudioMixerGroup		amgBGM;
	[SerializeField]
	private AudioMixerGroup		amgSE;
	[SerializeField]
	private AudioMixerGroup		amgVoice;

#endregion
#region MixerSetting
	/// <summary>
	/// Volume levels copied from the options; they index the dB tables below and are compared every
	/// frame to detect changes.
	/// </summary>
	private int VolNumBGM;
	private int VolNumSE;
	private int VolNumVoice;

	private bool MuteBGM;
	private bool MuteSE;
	private bool MuteVoice;

	/// <summary>
	/// Maps a volume level to a mixer value in dB, so valid levels are 0 to 5. For example, level 3
	/// gives -8 dB. Index 0 (-80) is also what SetVolumes applies when muted. A level outside 0 to
	/// 5 throws IndexOutOfRangeException.
	/// </summary>
	private readonly float[] VolDBDefine = new float[]{ -80f, -16f, -12f, -8f, -4f, 0f };
	/// <summary>
	/// Voice uses its own table, one step higher at each level, so the top level 5 gives +4 dB.
	/// </summary>
	private readonly float[] VolDBDefineVoice = new float[]{ -80f, -12f, -8f, -4f, 0f ,4f};
#endregion
#region Controller
	private Transform _transform_this;
	private Transform transform_this{get{ return (_transform_this = _transform_this ?? this.GetComponent<Transform> ()); }}

	private Transform _transform_BGM;
	/// <summary>
	/// Finds the "BGM" child of this object, or creates and parents a new one. The result is
	/// cached, so the lookup runs only once; the SE and Voice properties follow the same pattern.
	/// </summary>
	private Transform transform_BGM{
		get{ if(_transform_BGM==null){
				Transform transBGM = transform_this.FindChild ("BGM");
				if (transBGM == null) {
					transBGM = new GameObject ("BGM").GetComponent<Transform> ();
					transBGM.SetParent (transform_this);
				}
				_transform_BGM = transBGM;
			}
			return _transform_BGM;
		}
	}

	private Transform _transform_SE;
	private Transform transform_SE{
		get{ if(_transform_SE==null){
				Transform transSE = transform_this.FindChild ("SE");
				if (transSE == null) {
					transSE = new GameObject ("SE").GetComponent<Transform> ();
					transSE.SetParent (transform_this);
				}
				_transform_SE = transSE;
			}
			return _transform_SE;
		}
	}

	private Transform _transform_Voice;
	private Transform transform_Voice{
		get{ if(_transform_Voice==null){
				Transform transVoice = transform_this.FindChild ("Voice");
				if (transVoice == null) {
					transVoice = new GameObject ("Voice").GetComponent<Transform> ();
					transVoice.SetParent (transform_this);
				}
				_transform_Voice = transVoice;
			}
			return _transform_Voice;
		}
	}

	/// <summary>
	/// Both the number of players created in Start and the size that ControllerCollection trims
	/// back to. A pool grows past this when every player is busy.
	/// </summary>
	private int MaxBGM = 5;
	private int MaxSE = 10;
	private int MaxVoice = 5;

	private List<BGMController> BGMs = new List<BGMController> ();
	private List<SEController> SEs = new List<SEController> ();
	private List<VoiceController> Voices = new List<VoiceController> ();
	#endregion

	public BGMCommandList BGMCommandData;
	public SECommandList SECommandData;
	public SoundDefineList SoundDefineData;

	/// <summary>
	/// The tables must be loaded before StartPreload, which reads the effect table's preload flags.
	/// Loading in Awake also means request lookups see the tables from the first Start onward.
	/// </summary>
	void Awake(){
		SoundDefineData.excelLoad ();
		BGMCommandData.excelLoad ();
		SECommandData.excelLoad ();
		StartPreload ();
	}

#region 曲リクエスト
	public List<string> PlayingBGMs = new List<string>();

	public static void RequestSE(int id, Action end = null){Singleton<SoundMan>.Ins._RequestSE (id, end); }
	public static void RequestSE(SoundDefine.SEList se){Singleton<SoundMan>.Ins._RequestSE ((int)se, null); }
	/// <summary>
	/// Forced requests pass isSpecial, so a row with a soundGroup is played as a clip instead of
	/// being dispatched as a group command.
	/// </summary>
	public static void RequestSEForced(SoundDefine.SEList2 se, Action end = null){Singleton<SoundMan>.Ins._RequestSE ((int)se,end,true); }
	public static void RequestNonPausableSE(SoundDefine.SEList se, Action end = null){Singleton<SoundMan>.Ins._RequestSE ((int)se, end, false, true); }

	public static void RequestBGM(int id, Action end = null){Singleton<SoundMan>.Ins._RequestBGM (id, end); }

	/// <summary>
	/// Sends music command id 0 through the normal request path; if the table has no row 0, only
	/// the lookup-miss branch runs.
	/// </summary>
	public static void RequestStopBGM(){Singleton<SoundMan>.Ins._RequestBGM (0, null); }

	public static void RequestBGM(SoundDefine.BGMList id, Action end = null){Singleton<SoundMan>.Ins._RequestBGM ((int)id, end); }
	public static void RequestVoice(params string[] voicelist){Singleton<SoundMan>.Ins._RequestVoice (null,voicelist); }
	public static void RequestVoice(Action end = null, params string[] voicelist){Singleton<SoundMan>.Ins._RequestVoice (end, voicelist); }

	public static void RequestVoice(UIDef.Chara chara, params string[] voicelist){Singleton<SoundMan>.Ins._RequestVoice (chara, null, voicelist); }
	public static void RequestVoice(UIDef.Chara chara, Action end = null, params string[] voicelist){Singleton<SoundMan>.Ins._RequestVoice (chara, end, voicelist); }

	public static void PlaySampleVoice(string voicename){Singleton<SoundMan>.Ins._PlaySampleVoice (voicename); }

	public static void PlaySampleVoice(string voicename, UIDef.Chara chara){Singleton<SoundMan>.Ins._PlaySampleVoice (voicename, chara); }

	public static void StopSampleVoice(){Singleton<SoundMan>.Ins._StopSampleVoice (); }

	public static void StopVoice(){Singleton<SoundMan>.Ins._StopVoice (); }

	public static void SoundDebugLog(string message)
	{
	}

	public static void ForceStopBGM(){Singleton<SoundMan>.Ins._ForceStopBGM (); }

	/// <summary>
	/// Sends the two stop-all enum ids through the normal request paths, then stops the voice
	/// queue.
	/// </summary>
	public static void StopAll()
	{
		RequestBGM (SoundDefine.BGMList.BGM_ALLSTOP);
		RequestSE (SoundDefine.SEList.SE_ALLSTOP);
		StopVoice ();
	}

	public static void Resume(){Singleton<SoundMan>.Ins._Resume ();}
	public static void Pause(){Singleton<SoundMan>.Ins._Pause ();}


	#endregion 曲リクエスト

	/// <summary>
	/// Volumes and mutes are taken from the options before the pools exist, so the mixer is already
	/// set when the first sound plays.
	/// </summary>
	void Start(){
		VolNumBGM = Singleton<MainSystem>.Ins.Option.VolumeBGM;
		VolNumSE = Singleton<MainSystem>.Ins.Option.VolumeSE;
		VolNumVoice = Singleton<MainSystem>.Ins.Option.VolumeVoice;

		MuteBGM = Singleton<MainSystem>.Ins.Option.IsMuteBGM;
		MuteSE = Singleton<MainSystem>.Ins.Option.IsMuteSE;
		MuteVoice = Singleton<MainSystem>.Ins.Option.IsMuteVoice;

		SetVolumes ();


		for (int i = 0; i < MaxBGM; i++) {
			CreateBGMController ();
		}
		for (int i = 0; i < MaxSE; i++) {
			CreateSEController ();
		}

		for (int i = 0; i < MaxVoice; i++) {
			CreateVoiceController ();
		}
	}

	/// <summary>
	/// Only players tagged with the SE type are paused, in both the music and effect pools; players
	/// tagged BGM keep playing. All voice players are paused.
	/// </summary>
	void _Pause(){

		if (_IsPaused) {
			return;
		}
		_IsPaused = true;

		IEnumerable<BGMController> ieB = BGMs.Where (bgm => bgm.SoundType == DefineType.SE);
		foreach (var item in ieB) {
			item.Pause ();
		}

		IEnumerable<SEController> ieS = SEs.Where (se => se.SoundType == DefineType.SE);
		foreach (var item in ieS) {
			item.Pause ();
		}

		foreach (var item in Voices) {
			item.Pause ();
		}

	}
	void _Resume(){
		if (!_IsPaused) {
			return;
		}
		_IsPaused = false;

		IEnumerable<BGMController> ieB = BGMs.Where (bgm => bgm.SoundType == DefineType.SE);
		foreach (var item in ieB) {
			item.Resume ();
		}

		IEnumerable<SEController> ieS = SEs.Where (se => se.SoundType == DefineType.SE);
		foreach (var item in ieS) {
			item.Resume ();
		}

		foreach (var item in Voices) {
			item.Resume ();
		}

	}
	
	// Update is called once per frame
	void Update () {
		PlayingBGMsUpdate ();
		ControllerCollection ();
		VolumeCheck ();
	}

	/// <summary>
	/// Polls the option values every frame and touches the mixer only when one of the six settings
	/// has changed since the last check.
	/// </summary>
	void VolumeCheck(){
		bool changed = false;
		if (MuteBGM != Singleton<MainSystem>.Ins.Option.IsMuteBGM) {
			changed = true;
			MuteBGM = Singleton<MainSystem>.Ins.Option.IsMuteBGM;
		}
		if (MuteSE != Singleton<MainSystem>.Ins.Option.IsMuteSE) {
			changed = true;
			MuteSE = Singleton<MainSystem>.Ins.Option.IsMuteSE;
		}
		if (MuteVoice != Singleton<MainSystem>.Ins.Option.IsMuteVoice) {
			changed = true;
			MuteVoice = Singleton<MainSystem>.Ins.Option.IsMuteVoice;
		}

		if (VolNumBGM != Singleton<MainSystem>.Ins.Option.VolumeBGM) {
			changed = true;
			VolNumBGM = Singleton<MainSystem>.Ins.Option.VolumeBGM;
		}
		if (VolNumSE != Singleton<MainSystem>.Ins.Option.VolumeSE) {
			changed = true;
			VolNumSE = Singleton<MainSystem>.Ins.Option.VolumeSE;
		}
		if (VolNumVoice != Singleton<MainSystem>.Ins.Option.VolumeVoice) {
			changed = true;
			VolNumVoice = Singleton<MainSystem>.Ins.Option.VolumeVoice;
		}
		if (changed) {
			SetVolumes ();
		}
	}

	/// <summary>
	/// Rebuilt from scratch each call: it holds the names of music players that are neither idle
	/// nor in their end state, with duplicates removed.
	/// </summary>
	void PlayingBGMsUpdate(){
		PlayingBGMs.Clear ();
		foreach(BGMController bgm in BGMs){
			if (bgm.IsIdle ()) {
				;
			}else if (bgm.IsEndState ()) {
				;
			}else {
				PlayingBGMs.AddUnique (bgm.CurrentName);
			}
		}
	}

	//オブジェクトコレクション
	void ControllerCollection(){
		// Trims only when the pool has grown past its limit. It walks from the newest player
		// backwards and destroys idle ones until the count is back at the limit. For example, with
		// 12 effect players and MaxSE 10, the two highest-indexed idle players are removed; busy
		// players are never destroyed.
		if (SEs.Count > MaxSE) {
			for (int i = SEs.Count - 1; i >= 0; i--) {
				var item = SEs [i];
				if (item.IsIdle ()) {
					var Controller = SEs [i];
					SEs.RemoveAt (i);
					Destroy (Controller.gameObject);
				}
				if (SEs.Count <= MaxSE) {
					break;
				}
			}
		}
		if (BGMs.Count > MaxBGM) {
			for (int i = BGMs.Count - 1; i >= 0; i--) {
				var item = BGMs [i];
				if (item.IsIdle ()) {
					var Controller = BGMs [i];
					BGMs.RemoveAt (i);
					Destroy (Controller.gameObject);
				}
				if (BGMs.Count <= MaxBGM) {
					break;
				}
			}
		}
	}
	#region SE
	SEController CreateSEController(){
		// The name carries the pool index at creation time, two digits (for example
		// "SESource_03"). The new player starts on the SE mixer group until SetSEMixer reassigns
		// it.
		var SETrans = new GameObject ("SESource_"+SEs.Count.ToString("00"), typeof(SEController)).GetComponent<Transform> ();
		SETrans.SetParent (transform_SE);
		SEController SEController = SETrans.GetComponent<SEController> ();
		SEController.Source.outputAudioMixerGroup = amgSE;
		SEs.push_back (SEController);
		return SEController;
	}

	/// <summary>
	/// getCommand returns a default row with id -1 when the id is missing. In that case the end
	/// callback runs at once and nothing plays.
	/// </summary>
	void _RequestSE(int id, Action end, bool isSpecial = false, bool isNonPausable = false){
		var data = SECommandData.getCommand (id);
		if (data.id < 0) {
			if (end != null) {
				end ();
			}
			return;
		}
		_RequestSE (data, end, isSpecial,isNonPausable);
	}

	void _RequestSE(SoundData_SE sedata, Action end, bool isSpecial = false, bool isNonPausable = false){
		// A row with a soundGroup is a group command unless isSpecial is set. The end callback
		// fires before the command runs, so callers do not wait for any stop fades it starts.
		if (!isSpecial && sedata.soundGroup.HasValue ()) {
			if (end != null) {
				end ();
			}
			ExecCommand_SE (sedata);
			return;
		}

		SEController seCtrl = null;
		switch (sedata.command) {
		// Play takes the first idle player, or grows the pool, and routes it by the sound-type
		// table. Stop and every other command act on the player already playing that name; if none
		// is found, the callback fires and nothing else happens.
		case Command.Play:
			seCtrl = GetIdleSEController ();
			SetSEMixer (sedata, seCtrl);
			break;
		case Command.Stop:
		default:
			seCtrl = GetPlayingSEController (sedata);
			if (seCtrl == null) {
				if (end != null) {
					end ();
				}
				return;
			}
			break;
		}
		seCtrl.SetPausable (isNonPausable);
		seCtrl.SetData (sedata, end);

	}

	/// <summary>
	/// Idle and ending players are skipped. The first active player whose current name equals the
	/// row's name is returned.
	/// </summary>
	SEController GetPlayingSEController(SoundData_SE sedata){
		foreach (SEController se in SEs) {
			if (se.IsIdle ()) {
				;
			}else if (se.IsEndState ()) {
				;
			}else if (se.CurrentName != sedata.name) {
				continue;
			} else {
				return se;
			}
		}
		return null;
	}

	/// <summary>
	/// The sound-type table decides the mixer group. A name missing from the table gets _None,
	/// which is routed like an SE. The recorded type is what _Pause uses to pick which players to
	/// pause. Any other type leaves the player's group and type unchanged.
	/// </summary>
	void SetSEMixer(SoundData_SE sedata, SEController seCtrl){
		var soundType = SoundDefineData.getDefine (sedata.name);
		switch (soundType.type) {
		case DefineType._None:
			seCtrl.Source.outputAudioMixerGroup = amgSE;
			seCtrl.SetSoundType (DefineType.SE);
			break;
		case DefineType.BGM:
			seCtrl.Source.outputAudioMixerGroup = amgBGM;
			seCtrl.SetSoundType (DefineType.BGM);
			break;
		case DefineType.SE:
			seCtrl.Source.outputAudioMixerGroup = amgSE;
			seCtrl.SetSoundType (DefineType.SE);
			break;
		default:
			break;
		}
	}
	SEController GetIdleSEController(){
		foreach (SEController se in SEs) {
			if (se.IsIdle ()) {
				return se;
			}
		}
		return CreateSEController ();
	}
	#endregion
	#region BGM
	BGMController CreateBGMController(){
		var BGMTrans = new GameObject ("BGMSource_"+BGMs.Count.ToString("00"), typeof(BGMController)).GetComponent<Transform> ();
		BGMTrans.SetParent (transform_BGM);
		BGMController BGMController = BGMTrans.GetComponent<BGMController> ();
		BGMController.Source.outputAudioMixerGroup = amgBGM;
		BGMs.push_back (BGMController);
		return BGMController;
	}

	void _RequestBGM(int id, Action end, bool isSpecial = false){
		var data = BGMCommandData.getCommand (id);
		if (data.id < 0) {
			
			if (end != null) {
				end ();
			}
			return;
		}
		_RequestBGM (data, end, isSpecial);
	}

	void _RequestBGM(SoundData_BGM bgmData, Action end, bool isSpecial = false){
		if (!isSpecial && bgmData.soundGroup.HasValue ()) {
			if (end != null) {
				end ();
			}
			ExecCommand_BGM (bgmData);
			return;
		}

		BGMController bgmCtrl = null;
		switch (bgmData.command) {
		case Command.Play:
			// Blocks a plain Play of a track already in PlayingBGMs. The end callback still fires,
			// so the caller is not left waiting. Special requests skip this check.
			if (!isSpecial && !bgmData.soundGroup.HasValue () && PlayingBGMs.Contains (bgmData.name)) {
				if (end != null) {
					end ();
				}
				return;
			}
			bgmCtrl = GetIdleBGMController ();
			SetBGMMixer (bgmData, bgmCtrl);
			break;
		case Command.Stop:
		default:
			bgmCtrl = GetPlayingBGMController (bgmData);
			if (bgmCtrl == null) {
				if (end != null) {
					end ();
				}
				return;
			}
			break;
		}
		bgmCtrl.SetData (bgmData, end);
		// Refreshes the list right after the request, so it does not wait for the next Update.
		PlayingBGMsUpdate ();
	}

	BGMController GetPlayingBGMController(SoundData_BGM bgmData){
		foreach (BGMController bgm in BGMs) {
			if (bgm.IsIdle ()) {
				;
			} else if (bgm.IsEndState ()) {
				;
			} else if (bgm.CurrentName != bgmData.name) {
				continue;
			} else { 
				return bgm;
			}
		}
		return null;
	}

	/// <summary>
	/// Mirror of SetSEMixer, except that a name missing from the table defaults to the BGM group.
	/// </summary>
	void SetBGMMixer(SoundData_BGM bgmData, BGMController bgmCtrl){
		var soundType = SoundDefineData.getDefine (bgmData.name);
		switch (soundType.type) {
		case DefineType._None:
			bgmCtrl.Source.outputAudioMixerGroup = amgBGM;
			bgmCtrl.SetSoundType (DefineType.BGM);
			break;
		case DefineType.BGM:
			bgmCtrl.Source.outputAudioMixerGroup = amgBGM;
			bgmCtrl.SetSoundType (DefineType.BGM);
			break;
		case DefineType.SE:
			bgmCtrl.Source.outputAudioMixerGroup = amgSE;
			bgmCtrl.SetSoundType (DefineType.SE);
			break;
		default:
			break;
		}
	}
	BGMController GetIdleBGMController(){
		foreach (BGMController bgm in BGMs) {
			if (bgm.IsIdle ()) {
				return bgm;
			}
		}
		return CreateBGMController ();
	}
	#endregion
	#region Voice
	VoiceController CreateVoiceController(){
		var Trans = new GameObject ("VoiceSource_"+Voices.Count.ToString("00"), typeof(VoiceController)).GetComponent<Transform> ();
		Trans.SetParent (transform_Voice);
		VoiceController Controller = Trans.GetComponent<VoiceController> ();
		Controller.Source.outputAudioMixerGroup = amgVoice;
		Voices.push_back (Controller);
		return Controller;
	}
	/// <summary>
	/// Names still waiting to play after the current voice line; CallBack_VoiceEnd pops from the
	/// front.
	/// </summary>
	List<string> VoiceTask = new List<string> ();
	public bool IsPlayVoice;

	Action _VoiceEndCallBack;

	/// <summary>
	/// The current queue is stopped before the new callback is stored, so a previous caller's
	/// callback fires before it is replaced. The first name plays at once and the rest wait in
	/// VoiceTask.
	/// </summary>
	void _RequestVoice(Action end, params string[] voicelist){
		StopVoice ();
		IsPlayVoice = true;
		_VoiceEndCallBack = end;
		VoiceTask = new List<string> (voicelist);
		PlayVoice (VoiceTask.pop_front ());
	}


	/// <summary>
	/// Remembered so that later lines in the same queue can be played for the same character when
	/// CallBack_VoiceEnd gets isCharaOrder true.
	/// </summary>
	UIDef.Chara RequestCharaOnPlayVoice;

	void _RequestVoice(UIDef.Chara chara, Action end, params string[] voicelist){
		StopVoice ();
		IsPlayVoice = true;
		_VoiceEndCallBack = end;
		VoiceTask = new List<string> (voicelist);
		RequestCharaOnPlayVoice = chara;
		PlayVoice (VoiceTask.pop_front (), RequestCharaOnPlayVoice);
	}

	void _StopVoice(){
		// Does nothing unless a queue is active. Otherwise it stops every busy voice player
		// (sample players included, since they are in the same pool), empties the queue, fires the
		// end callback and clears VoiceSync if it exists.
		if (!IsPlayVoice) {
			return;
		}
		foreach (var item in Voices) {
			if (item.IsIdle ()) {
				continue;
			}
			item.StopVoice ();
		}
		VoiceTask.Clear ();
		if (_VoiceEndCallBack != null) {
			_VoiceEndCallBack ();
		}
		IsPlayVoice = false;
		if (Singleton<VoiceSync>.Ins != null) {
			Singleton<VoiceSync>.Ins.VoiceClear ();
		}
	}
	/// <summary>
	/// Uses the first voice player whose state is Idle, or adds one to the pool. The false argument
	/// marks this as a queued line rather than a sample.
	/// </summary>
	void PlayVoice(string voicename){
		VoiceController target = null;
		foreach (var item in Voices) {
			if (item.CurrentState == VoiceController.PlayState.Idle) {
				target = item;
				break;
			}
		}
		if (target == null) {
			target = CreateVoiceController ();
		}
		target.SetSoundType (DefineType.Voice);
		target.PlayVoice (voicename, false);
		if (Singleton<VoiceSync>.Ins != null) {
			Singleton<VoiceSync>.Ins.VoiceSet (voicename);
		}
	}

	void PlayVoice(string voicename, UIDef.Chara chara){
		VoiceController target = null;
		foreach (var item in Voices) {
			if (item.CurrentState == VoiceController.PlayState.Idle) {
				target = item;
				break;
			}
		}
		if (target == null) {
			target = CreateVoiceController ();
		}
		target.SetSoundType (DefineType.Voice);
		target.PlayVoice (voicename, chara, false);
		if (Singleton<VoiceSync>.Ins != null) {
			Singleton<VoiceSync>.Ins.VoiceSet (voicename);
		}
	}

	/// <summary>
	/// Only one sample voice at a time: later calls are ignored until CallBack_VoiceEndSample or
	/// _StopSampleVoice clears this flag.
	/// </summary>
	bool _IsPlaySampleVoice = false;
	VoiceController _SampleVoiceController;
	void _PlaySampleVoice(string voicename){
		if (this._IsPlaySampleVoice) {
			return;
		}
		this._IsPlaySampleVoice = true;
		// Each sample creates a new player in the voice pool. Once idle, it becomes available to
		// PlayVoice.
		VoiceController target = CreateVoiceController ();
		target.SetSoundType (DefineType.Voice);
		target.PlayVoice (voicename, true);
		_SampleVoiceController = target;
	}

	void _PlaySampleVoice(string voicename, UIDef.Chara chara){
		if (this._IsPlaySampleVoice) {
			return;
		}
		this._IsPlaySampleVoice = true;
		VoiceController target = CreateVoiceController ();
		target.SetSoundType (DefineType.Voice);
		target.PlayVoice (voicename, chara, true);
		_SampleVoiceController = target;
	}

	void _StopSampleVoice(){
		if (_SampleVoiceController == null || !this._IsPlaySampleVoice) {
			return;
		}
		_SampleVoiceController.StopVoice ();
		_SampleVoiceController = null;
		this._IsPlaySampleVoice = false;
	}

	/// <summary>
	/// Advances the queue. For example, RequestVoice("a","b") plays "a" and leaves ["b"]. The first
	/// call plays "b". The second finds the queue empty, so it clears IsPlayVoice and fires and
	/// drops the end callback. An empty name in the queue also ends the sequence early.
	/// </summary>
	public void CallBack_VoiceEnd(bool isCharaOrder = false){
		if (VoiceTask.isEmpty ()) {
			IsPlayVoice = false;
			if (_VoiceEndCallBack != null) {
				_VoiceEndCallBack ();
			}
			_VoiceEndCallBack = null;
			return;
		}
		string _voice = VoiceTask.pop_front ();
		if (!_voice.HasValue ()) {
			IsPlayVoice = false;
			if (_VoiceEndCallBack != null) {
				_VoiceEndCallBack ();
			}
			_VoiceEndCallBack = null;
			return;
		}
		if (isCharaOrder) {
			PlayVoice (_voice, RequestCharaOnPlayVoice);
		}else {
			PlayVoice (_voice);
		}
	}

	public void CallBack_VoiceEndSample(){
		this._IsPlaySampleVoice = false;
	}


	#endregion
	#region RIGHTFROM_CONTROLLER
	/// <summary>
	/// Controller-side requests always pass isSpecial, so stop or linked rows that carry a
	/// soundGroup are played directly instead of re-entering group dispatch.
	/// </summary>
	public void RequestSEfromController(int id, Action end){
		Singleton<SoundMan>.Ins._RequestSE (id, end, true);
	}
	public void RequestSEfromController(SoundData_SE data, Action end){
		Singleton<SoundMan>.Ins._RequestSE (data, end, true);
	}

	public void RequestBGMfromController(int id, Action end){
		Singleton<SoundMan>.Ins._RequestBGM (id, end, true);
	}
	public void RequestBGMfromController(SoundData_BGM data, Action end){
		Singleton<SoundMan>.Ins._RequestBGM (data, end, true);
	}

	public SoundData_SE GetSECommand(int id){
		return SECommandData.getCommand (id);
	}

	public SoundData_BGM GetBGMCommand(int id){
		return BGMCommandData.getCommand (id);
	}
	#endregion

	#region VolumeAndPreload

	/// <summary>
	/// A muted channel is set to the table's first entry; otherwise its level selects the dB value.
	/// For example, SE level 4 with mute off sets "SEVolume" to -4.
	/// </summary>
	void SetVolumes(){
		if (MuteBGM) {
			mixer.SetFloat ("BGMVolume", VolDBDefine [0]);
		} else {
			mixer.SetFloat ("BGMVolume", VolDBDefine [VolNumBGM]);
		}
		if (MuteSE) {
			mixer.SetFloat ("SEVolume", VolDBDefine [0]);
		} else {
			mixer.SetFloat ("SEVolume", VolDBDefine [VolNumSE]);
		}
		if (MuteVoice) {
			mixer.SetFloat ("VoiceVolume", VolDBDefineVoice [0]);
		} else {
			mixer.SetFloat ("VoiceVolume", VolDBDefineVoice [VolNumVoice]);
		}
	}

	void StartPreload(){
		// Collects the names of effect rows flagged for preload and hands them to the clip pool in
		// one call.
		string[] preloadNames = SECommandData.dataList.Where (se => se.IsPreLoad).Select (se => se.name).ToArray ();
		Singleton<AudioClipPool>.Ins.LoadClipSE (preloadNames);
	}

	#endregion

	#region SoundDefine

	[Serializable]
	public class SoundDefineList{

		#region local

		public List<SoundTypeDefine> dataList;
		Dictionary<string,int> dataIndex;

		#endregion

		#region CsvAccess

		public void excelLoad()
		{


			// Each row gives a name in column 0 and a type in column 2; column 1 is not read. Rows
			// with an empty name are skipped. A type other than "SE" or "BGM" stays _None.
			using (var reader = new StreamReader ( TextAssetUtility.OpenStream("Data/20Sound/SoundList_Setting"))) {
				dataList = new List<SoundTypeDefine> ();
				dataIndex = new Dictionary<string, int> ();

				while (!reader.EndOfStream) {
					var line = reader.ReadLine ();
					var values = line.Split (',');

					var effectData = new SoundTypeDefine ();
					if (!values [0].HasValue()) {
						continue;
					}

					effectData.name = values [0];
					//種類
					switch (values [2]) {
					case "SE":
						effectData.type = DefineType.SE;
						break;
					case "BGM":
						effectData.type = DefineType.BGM;
						break;
					default:
						break;
					}

					dataList.Add (effectData);
				}
				// The index maps name to list position. A repeated name makes Dictionary.Add throw
				// ArgumentException, which aborts the load.
				for (int i = 0; i < dataList.Count; i++) {
					dataIndex.Add (dataList [i].name, i);
				}
			}
		}

		#endregion

		/// <summary>
		/// Before loading, and for unknown names, it returns a new default entry with type _None
		/// rather than null.
		/// </summary>
		public SoundTypeDefine getDefine(string name){
			if (dataList == null || dataIndex == null) {
				return new SoundTypeDefine ();
			}
			if (dataIndex.ContainsKey(name)) {
				return dataList [dataIndex [name]];
			} else {
				return new SoundTypeDefine ();
			}
		}

	}

	[Serializable]
	public class SoundTypeDefine{
		public string name;
		public DefineType type;

		public SoundTypeDefine(){
			name = string.Empty;
			type = DefineType._None;
		}
	}
	#endregion

	#region SoundCommand_BGM
	[Serializable]
	public class BGMCommandList{

		#region local

		public List<SoundData_BGM> dataList;
		Dictionary<int,int> dataIndex;

		#endregion

		#region CsvAccess

		public void excelLoad()
		{

			// Column layout: 0 id, 1 name, 2 skipped, 3 command, 4 end condition, 5 loop mark, 6
			// volume type, 7 volume value, 8 volume time, 9 TriggerSamples, 10 LinkedID, 11
			// soundGroup, 12 StopID. Loop is true only for the circle mark. A row with fewer than
			// 13 columns throws IndexOutOfRangeException.
			using (var reader = new StreamReader ( TextAssetUtility.OpenStream( "Data/20Sound/SoundList_BGM" )  )) {
				dataList = new List<SoundData_BGM> ();
				dataIndex = new Dictionary<int, int> ();

				while (!reader.EndOfStream) {
					var line = reader.ReadLine ();
					var values = line.Split (',');

					var effectData = new SoundData_BGM ();
					int i = 0;
					effectData.id = Utility.ParseInt (values [i]); i++;
					effectData.name = values [i]; i+=2;
					Utility.EnumTryParse (values [i], out effectData.command); i++;
					Utility.EnumTryParse (values [i], out effectData.end); i++;
					if (values [i] == "○") {
						effectData.loop = true;
					}
					i++;
					Utility.EnumTryParse (values [i], out effectData.volType); i++;
					effectData.volValue	= Utility.ParseFloat (values [i]);i++;
					effectData.volTime	= Utility.ParseFloat (values [i]);i++;
					effectData.TriggerSamples	= Utility.ParseInt (values [i]);i++;
					effectData.LinkedID			= Utility.ParseInt (values [i]);i++;
					effectData.soundGroup	= values [i];i++;
					effectData.StopID	= Utility.ParseInt (values [i]);

					dataList.Add (effectData);
				}
				// Ids must be unique; a duplicate makes Dictionary.Add throw.
				for (int i = 0; i < dataList.Count; i++) {
					dataIndex.Add (dataList[i].id, i);
				}
			}
		}

		#endregion

		/// <summary>
		/// A missing id yields a new default row with id -1 and command Stop. Callers test id to
		/// detect the miss.
		/// </summary>
		public SoundData_BGM getCommand(int value){
			if (dataList == null || dataIndex == null) {
				return new SoundData_BGM ();
			}
			if (dataIndex.ContainsKey (value)) {
				return dataList [dataIndex [value]];
			} else {
				return new SoundData_BGM ();
			}
		}

	}

	[Serializable]
	public class SECommandList{

		#region local

		public List<SoundData_SE> dataList;
		Dictionary<int,int> dataIndex;

		#endregion

		#region CsvAccess

		public void excelLoad()
		{


			// Same layout as the music table up to column 8, then 9 soundGroup, 10 StopID and 11
			// preload flag, with no segment columns.
			using (var reader = new StreamReader ( TextAssetUtility.OpenStream("Data/20Sound/SoundList_SE") )) {
				dataList = new List<SoundData_SE> ();
				dataIndex = new Dictionary<int, int> ();

				while (!reader.EndOfStream) {
					var line = reader.ReadLine ();
					var values = line.Split (',');

					var effectData = new SoundData_SE ();
					int i = 0;
					effectData.id = Utility.ParseInt (values [i]); i++;
					effectData.name = values [i]; i+=2;
					Utility.EnumTryParse (values [i], out effectData.command); i++;
					Utility.EnumTryParse (values [i], out effectData.end); i++;
					if (values [i] == "○") {
						effectData.loop = true;
					}
					i++;
					Utility.EnumTryParse (values [i], out effectData.volType); i++;
					effectData.volValue	= Utility.ParseFloat (values [i]);i++;
					effectData.volTime	= Utility.ParseFloat (values [i]);i++;
					effectData.soundGroup	= values [i];i++;
					effectData.StopID	= Utility.ParseInt (values [i]); i++;
					effectData.IsPreLoad = PersePreload (values [i]);

					dataList.Add (effectData);
				}
				for (int i = 0; i < dataList.Count; i++) {
					dataIndex.Add (dataList[i].id, i);
				}
			}
		}

		/// <summary>
		/// Only the exact text "1" turns preload on; blank or any other text leaves it off.
		/// </summary>
		private bool PersePreload (string p)
		{
			if (!p.HasValue ()) {
				return false;
			}
			if (p == "1") {
				return true;
			}
			return false;
		}

		#endregion

		public SoundData_SE getCommand(int value){
			if (dataList == null || dataIndex == null) {
				return new SoundData_SE ();
			}
			if (dataIndex.ContainsKey (value)) {
				return dataList [dataIndex [value]];
			} else {
				return new SoundData_SE ();
			}
		}

	}
	public enum Command{
		Play,
		Stop,
		Control,
	}
	public enum EndCondition{
		None,
		PlayEnd,
		VolEnd,
	}
	public enum VolumeControlType{
		None,
		Fade,
	}
	[Serializable]
	public class SoundData_BaseClass{
		public int id;
		public string name;
		public Command command;
		public EndCondition end;
		public VolumeControlType volType;
		public float volValue;
		public float volTime;
		public string soundGroup;
		public int StopID;
		public bool loop;
		public bool IsPreLoad;

		/// <summary>
		/// id -1 marks a row that does not exist (see IsInvalidData). The default command is Stop,
		/// so a missing row applied to a player acts as a plain stop.
		/// </summary>
		public SoundData_BaseClass(){
			id = -1;
			name = string.Empty;
			command = Command.Stop;
			end = EndCondition.None;
			volType = VolumeControlType.None;
			volValue = 0f;
			volTime = 0f;
			StopID = -1;
			loop = false;

		}
		public SoundData_BaseClass(SoundData_BaseClass other){
			this.id = other.id;
			this.name = other.name;
			this.command = other.command;
			this.end = other.end;
			this.volType = other.volType;
			this.volValue = other.volValue;
			this.volTime = other.volTime;
			this.StopID = other.StopID;
			this.soundGroup = other.soundGroup;
			this.loop = other.loop;
		}

		public bool IsInvalidData(){
			return (id == -1);
		}
	}

	[Serializable]
	public class SoundData_BGM : SoundData_BaseClass{
		/// <summary>
		/// For a loop segment, TriggerSamples is how many sample frames of the clip go into the
		/// joined loop, and LinkedID is the id of the next segment.
		/// </summary>
		public int TriggerSamples;
		public int LinkedID;
		public int RequestSampleDelay;
		public SoundData_BGM() : base(){
			TriggerSamples = -1;
			LinkedID = -1;
			RequestSampleDelay = 0;
		}
		public SoundData_BGM(SoundData_BGM other) : base(other){
			this.TriggerSamples = other.TriggerSamples;
			this.LinkedID = other.LinkedID;
			this.RequestSampleDelay = other.RequestSampleDelay;
		}

	}
	[Serializable]
	public class SoundData_SE : SoundData_BaseClass{
	}
	public enum DefineType{
		_None,
		BGM,
		SE,
		Voice
	}
	#endregion

	#region ControllSubRoutine

	BGMController CreateSplitBGMController(){
		return CreateBGMController ();
	}

	#endregion ControllSubRoutine

	#region EXSoundCommand

	/// <summary>
	/// "ALLSTOP" stops all music. Names starting with PLAY_BGMLOOP build and play a segment loop;
	/// names starting with STOP_BGMLOOP stop it. Anything else is only logged in red.
	/// </summary>
	public void ExecCommand_BGM(SoundData_BGM source){
		switch (source.soundGroup) {
		case "ALLSTOP":
			allStopBGM (source);
			break;
		default:
			if (source.soundGroup.StartsWith ("PLAY_BGMLOOP")) {
				RequestSplit (source);
			}else if (source.soundGroup.StartsWith ("STOP_BGMLOOP")) {
				StopSplitBGM ();
			} else {
				string cmd = string.Format ("そのコマンドは未対応もしくは直接指定できないコマンドです => {0}", source.soundGroup);
				Debug.Log (cmd.Red ());
			}
			break;
		}
	}

	void allStopBGM(SoundData_BGM source){
		foreach (var bgm in BGMs) {
			if (bgm.IsIdle ()) {
				continue;
			}
			// The segment-loop player is skipped here and stopped by StopSplitBGM at the end.
			if (SplitBGMCommandData != null && bgm.CurrentName == SplitBGMCommandData.name) {
				continue;
			}
			// A player with a StopID gets its own stop row (for example a fade) when that row
			// exists with an id above 0. Otherwise it gets the ALLSTOP row itself.
			if (bgm.StopID >= 0) {
				var command = BGMCommandData.getCommand (bgm.StopID);
				if (command.id > 0) {
					bgm.SetData (command, null);
					continue;
				}
			}
			bgm.SetData (source, null);
		}
		StopSplitBGM ();
	}

	void _ForceStopBGM(){
		// A default row (command Stop, no volume control) is applied to every busy player,
		// bypassing per-player stop rows.
		SoundData_BGM source = new SoundData_BGM ();
		foreach(BGMController bgm in BGMs){
			if (bgm.IsIdle ()) {
				continue;
			}
			bgm.SetData (source, null);
		}
		SplitBGMCommandData = null;
	}

	public void ExecCommand_SE(SoundData_SE source){
		switch (source.soundGroup) {
		case "ALLSTOP":
			allStopSE (source);
			break;
		case "PLAY_ROOMBGM":
			playRoomBGM ();
			break;
		case "STOP_ROOMBGM":
			stopRoomBGM ();
			break;
		default:
			string cmd = string.Format ("そのコマンドは未実装です => {0}", source.soundGroup);
			Debug.Log (cmd.Red ());
			break;
		}
	}

	void stopRoomBGM(){
		// Each effect player tagged ROOMBGM that has a StopID receives its stop row as a special
		// request.
		var q = SEs.Where (c => c.soundGroupTag == "ROOMBGM");
		foreach(var c in q){
			if (c.StopID >= 0) {
				_RequestSE (c.StopID, null, true);
			}
		}
	}

	void playRoomBGM(){
		string findtag = string.Empty;
		// Morning and Afternoon share the daytime tag; any other time zone leaves the tag empty,
		// so nothing plays.
		switch (Singleton<MainSystem>.Ins.TimeZoneNow) {
		case MainSystem.TimeZone.Morning:
			findtag = "PLAY_ROOMBGM_DAYTIME";
			break;
		case MainSystem.TimeZone.Afternoon:
			findtag = "PLAY_ROOMBGM_DAYTIME";
			break;
		case MainSystem.TimeZone.Night:
			findtag = "PLAY_ROOMBGM_NIGHT";
			break;
		default:
			break;
		}
		if (findtag.HasValue()) {
			// Takes the first effect row whose soundGroup equals the tag. Its request is special,
			// because that row carries a soundGroup and would otherwise be dispatched back into
			// ExecCommand_SE.
			var id = SECommandData.dataList.Where (c => c.soundGroup == findtag).Select(c => c.id).FirstOrDefault (n => true);
			if (id >= 0) {
				Debug.Log ("Play " + id);
				_RequestSE (id, null, true);
			}
		}
	}

	void allStopSE(SoundData_SE source){
		foreach (var se in SEs) {
			if (se.IsIdle()) {
				continue;
			}
			if (se.StopID >= 0) {
				var command = SECommandData.getCommand (se.StopID);
				if (command.id > 0) {
					se.SetData (command, null);
					continue;
				}
			}
			se.SetData (source, null);
		}
	}

	#endregion EXSoundCommand

	#region SampleSplitPlayMode

	void RequestSplit(SoundData_BGM data){
		// Only one segment loop exists at a time: an active one is stopped before the new build
		// starts.
		if (SplitBGMCommandData != null && !SplitBGMCommandData.IsInvalidData ()) {
			StopSplitBGM ();
		}
		// The coroutine handle is kept so that StopSplitBGM can cancel a build that is still
		// running.
		CreateWaveCoroutine = CreateAndPlaySplitWave (data);
		StartCoroutine (CreateWaveCoroutine);
	}

	IEnumerator CreateWaveCoroutine;
	SoundData_BGM SplitBGMCommandData;
	IEnumerator CreateAndPlaySplitWave(SoundData_BGM data){
		DateTime stime = DateTime.Now;

		// Works on a copy with loop forced on, so the table row is not changed. Its name becomes
		// the clip name, which is also how the playing loop's player is found later.
		SplitBGMCommandData = new SoundData_BGM(data);
		SplitBGMCommandData.loop = true;
		SplitBGMCommandData.name = GetSplitClipName ();
		AudioClip playbgm=null;
		if (Singleton<AudioClipPool>.Ins.IsCachedBGM (SplitBGMCommandData.name)) {
			playbgm = Singleton<AudioClipPool>.Ins.GetBGM (SplitBGMCommandData.name);
		}else{
			List<KeyValuePair<AudioClip,int>> playlist = new List<KeyValuePair<AudioClip, int>>();

			GetPlaylist (ref playlist);
			// Waits one frame at a time until every segment clip reports Loaded, because GetData
			// needs loaded sample data.
			while (true) {
				if (!IsLoadedAllAudioClip (playlist)) {
					yield return null;
					continue;
				}
				break;
			}
			playbgm = CreateBGMResource (playlist);
			Singleton<AudioClipPool>.Ins.AddBGM (playbgm);
		}

		// The joined clip always plays on the BGM group, whatever the sound-type table says for
		// its name.
		BGMController controller = GetIdleBGMController ();
		controller.Source.outputAudioMixerGroup = amgBGM;
		controller.SetSoundType (DefineType.BGM);

		controller.SetData (SplitBGMCommandData, null, playbgm);

		CreateWaveCoroutine = null;
		Debug.Log ("分割曲ロード 所要時間：{0}".Formats ((DateTime.Now - stime).ToString()));
	}
	bool IsLoadedAllAudioClip(List<KeyValuePair<AudioClip ,int>> playlist){
		foreach (var item in playlist) {
			if (item.Key.loadState != AudioDataLoadState.Loaded) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Follows LinkedID links from the loop row's LinkedID until the walk returns to that first id;
	/// loopi makes the first pass run. For example, 101 links to 102, 102 to 103, 103 to 101,
	/// giving three segments. The chain must lead back to its start, or the walk never ends.
	/// </summary>
	void GetPlaylist(ref List<KeyValuePair<AudioClip,int>> playlist){
		playlist.Clear ();
		int nxt = SplitBGMCommandData.LinkedID;
		int first = nxt;

		int loopi = 0;
		while (nxt != first || loopi == 0) {
			loopi++;
			
			var item = BGMCommandData.getCommand (nxt);
			var resource = AssetBundleManager.LoadAsset<AudioClip> ("Sound/BGM/" + item.name);
			playlist.push_back (
				new KeyValuePair<AudioClip, int>(
					resource
					, item.TriggerSamples
				)
			);
			nxt = item.LinkedID;
		}
	}
	/// <summary>
	/// Channel count and frequency come from the first segment and are used for the whole clip. The
	/// buffer is interleaved. For example, two stereo segments with TriggerSamples 44100 and 22050
	/// give 66150 frames, or 132300 floats.
	/// </summary>
	AudioClip CreateBGMResource(List<KeyValuePair<AudioClip,int>> playlist){
		var channels = playlist.front ().Key.channels;
		var frequency = playlist.front ().Key.frequency;

		var total = GetTotalSamples (playlist);
		float[] samples = new float[total * channels];

		int currentSetIndex = 0;

		foreach (var item in playlist) {
			Combine (item, ref samples, ref currentSetIndex);
		}
		var result = AudioClip.Create (GetSplitClipName (), total, channels, frequency, false, false);
		result.SetData (samples, 0);
		return result;
	}

	int GetTotalSamples(List<KeyValuePair<AudioClip,int>> playlist){
		int samples = 0;
		foreach (var item in playlist) {
			samples += item.Value;
		}
		return samples;
	}
	
	/// <summary>
	/// Copies only the first TriggerSamples frames of the segment; the rest of the clip is dropped.
	/// The write index then moves on by that many frames times the channel count.
	/// </summary>
	void Combine(KeyValuePair<AudioClip,int> data, ref float[] samples, ref int currentSetIndex){
		float[] tempsamples = new float[data.Key.samples * data.Key.channels];
		
		data.Key.GetData (tempsamples, 0);
		
		for (int i = 0; i < data.Value * data.Key.channels; i++) {
			samples [currentSetIndex + i] = tempsamples [i];
		}
		currentSetIndex = currentSetIndex + data.Value * data.Key.channels;
	}

	/// <summary>
	/// Takes the second underscore-separated part of soundGroup. For example, "PLAY_BGMLOOP01"
	/// yields "BGMLOOP01".
	/// </summary>
	string GetSplitClipName(){
		return SplitBGMCommandData.soundGroup.Split ('_') [1];
	}

	void StopSplitBGM(){
		if (SplitBGMCommandData == null || SplitBGMCommandData.IsInvalidData ()) {
			return;
		}
		// Cancels a build that has not finished yet, so a loop that was stopped cannot start
		// playing afterwards.
		if (CreateWaveCoroutine != null) {
			StopCoroutine (CreateWaveCoroutine);
		}
		// The player is found by the loop clip's name and given its StopID row. If that row is
		// missing, the default row is used, which is a plain stop.
		BGMController ctrl = BGMs.Find (c => {return c.CurrentName == SplitBGMCommandData.name;});
		if (ctrl != null) {
			var command = BGMCommandData.getCommand (ctrl.StopID);
			ctrl.SetData (command, null);
		}
		SplitBGMCommandData = null;
	}
	#endregion SampleSplitPlayMode


}
