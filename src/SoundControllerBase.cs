/*
 * The base of SoundMan's players (BGMController, SEController, VoiceController): one AudioSource
 * run by a command row of the sound tables. SetData takes the row. Play sets the clip (the one
 * handed in, or SetResource's) and starts it at the row's volume, or from silence fading up to it;
 * Stop fades down to the row's volume and then stops, or stops at once; Control fades what plays to
 * the row's volume. The row's end condition says when the request's end callback runs: None at
 * once, PlayEnd when the clip has ended or been stopped, VolEnd when the volume has reached the
 * row's value. When the clip ends or is stopped the player turns idle and RequestNextVoice lets the
 * subclass go on. Pause holds the source unless the player was made non-pausable. SoundMan pauses
 * its players itself, so PauseManager leaves them running (INonPause).
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public abstract class SoundControllerBase : MonoBehaviour, INonPause
{
	public enum PlayState{
		Idle,	// 待機中
		Play,	// 再生中
		End,	// 停止中（フェードアウト）
	}

	public PlayState CurrentState { get; private set; }

	private AudioSource _Source;
	public AudioSource Source{ get{ return (_Source = _Source ?? GetComponent<AudioSource> ()); } }

	/// <summary>
	/// The row of the latest request; CurrentName, StopID and soundGroupTag keep the row that
	/// started the sound.
	/// </summary>
	protected SoundMan.SoundData_BaseClass CurrentData = new SoundMan.SoundData_BaseClass ();

	/// <summary>
	/// True when SetData was handed the clip to play, so SetResource loads nothing.
	/// </summary>
	protected bool IsSetCustomClip;

	/// <summary>
	/// Set by a subclass when it stops its sound, so that the end which follows does not go on to
	/// the next one.
	/// </summary>
	protected bool _IsEnd;

	public SoundMan.DefineType SoundType { get; private set; }
	public string CurrentName { get; private set; }
	public int StopID { get; private set; }
	/// <summary>
	/// The second part of the playing row's soundGroup: PLAY_ROOMBGM_DAYTIME and PLAY_ROOMBGM_NIGHT
	/// both give ROOMBGM. Empty when the row has no group.
	/// </summary>
	public string soundGroupTag { get; private set; }

	Action _EndCallBack;
	bool _IsNonPausable;
	bool _IsPaused;
	bool _IsFading;
	float _FadeFrom;
	float _FadeTo;
	float _FadeTime;
	float _FadeElapsed;

	/// <returns>
	/// Whether the clip of CurrentData is set; false ends the request as if the clip had ended.
	/// </returns>
	protected abstract bool SetResource ();

	/// <summary>
	/// Called each time the sound has ended or been stopped and the player is idle again.
	/// </summary>
	protected virtual void RequestNextVoice (){
	}

	public void SetSoundType(SoundMan.DefineType type){
		SoundType = type;
	}

	/// <summary>
	/// Set on every effect request; a non-pausable player keeps playing through Pause.
	/// </summary>
	public void SetPausable(bool isNonPausable){
		_IsNonPausable = isNonPausable;
	}

	public bool IsIdle(){
		return CurrentState == PlayState.Idle;
	}

	public bool IsEndState(){
		return CurrentState == PlayState.End;
	}

	public void SetData(SoundMan.SoundData_BaseClass data, Action end = null, AudioClip clip = null){
		// A request still waiting for its end is over once another row takes the player.
		CallEnd ();
		CurrentData = data;
		_EndCallBack = end;

		switch (data.command) {
		case SoundMan.Command.Play:
			IsSetCustomClip = (clip != null);
			if (IsSetCustomClip) {
				Source.clip = clip;
			}
			CurrentName = data.name;
			StopID = data.StopID;
			soundGroupTag = data.soundGroup.HasValue () && data.soundGroup.Contains ("_") ? data.soundGroup.Split ('_') [1] : string.Empty;
			_IsPaused = false;
			if (!SetResource ()) {
				Finish ();
				return;
			}
			Source.loop = data.loop;
			CurrentState = PlayState.Play;
			// A fade-in starts from silence.
			StartVolume (data.volType == SoundMan.VolumeControlType.Fade ? 0f : data.volValue, data);
			Source.Play ();
			break;
		case SoundMan.Command.Control:
			if (CurrentState != PlayState.Play) {
				CallEnd ();
				return;
			}
			StartVolume (Source.volume, data);
			break;
		case SoundMan.Command.Stop:
		default:
			if (CurrentState == PlayState.Idle) {
				CallEnd ();
				return;
			}
			CurrentState = PlayState.End;
			StartVolume (Source.volume, data);
			break;
		}

		if (data.end == SoundMan.EndCondition.None) {
			CallEnd ();
		}
		if (!_IsFading) {
			VolumeEnd ();
		}
	}

	public void Pause(){
		if (_IsNonPausable || _IsPaused || CurrentState == PlayState.Idle) {
			return;
		}
		_IsPaused = true;
		Source.Pause ();
	}

	public void Resume(){
		if (!_IsPaused) {
			return;
		}
		_IsPaused = false;
		Source.UnPause ();
	}

	void Update(){
		if (CurrentState == PlayState.Idle || _IsPaused) {
			return;
		}
		if (_IsFading) {
			_FadeElapsed += Time.unscaledDeltaTime;
			float rate = Mathf.Clamp01 (_FadeElapsed / _FadeTime);
			Source.volume = Mathf.Lerp (_FadeFrom, _FadeTo, rate);
			if (rate >= 1f) {
				_IsFading = false;
				VolumeEnd ();
				return;
			}
		}
		if (CurrentState == PlayState.Play && !Source.isPlaying) {
			Finish ();
		}
	}

	/// <summary>
	/// Sets the volume to from, then fades it to the row's volValue over volTime when the row
	/// fades, or sets volValue at once.
	/// </summary>
	void StartVolume(float from, SoundMan.SoundData_BaseClass data){
		_IsFading = (data.volType == SoundMan.VolumeControlType.Fade && data.volTime > 0f);
		_FadeFrom = from;
		_FadeTo = data.volValue;
		_FadeTime = data.volTime;
		_FadeElapsed = 0f;
		Source.volume = _IsFading ? from : data.volValue;
	}

	/// <summary>
	/// The volume has reached the row's value: a stopping player stops, a VolEnd row ends.
	/// </summary>
	void VolumeEnd(){
		if (CurrentState == PlayState.End) {
			Finish ();
			return;
		}
		if (CurrentData.end == SoundMan.EndCondition.VolEnd) {
			CallEnd ();
		}
	}

	/// <summary>
	/// Idle first, so that the end callback and the next voice may take this player again.
	/// </summary>
	void Finish(){
		Source.Stop ();
		_IsFading = false;
		_IsPaused = false;
		CurrentState = PlayState.Idle;
		CallEnd ();
		RequestNextVoice ();
	}

	void CallEnd(){
		var end = _EndCallBack;
		_EndCallBack = null;
		end.Call ();
	}
}
