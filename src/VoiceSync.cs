/*
 * Follows SoundMan's voice queue: SoundMan tells it the name of each voice line as it starts, and
 * clears it when the queue is stopped.
 */

public class VoiceSync : Singleton<VoiceSync>
{
	/// <summary>
	/// The voice line last started; empty before the first and after a stop.
	/// </summary>
	public string CurrentVoice { get; private set; } = string.Empty;

	public void VoiceSet(string voicename){
		CurrentVoice = voicename;
	}

	public void VoiceClear(){
		CurrentVoice = string.Empty;
	}
}
