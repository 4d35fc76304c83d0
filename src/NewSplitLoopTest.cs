/*
 * Test for chaining AudioSources so that one clip hands off to the next at a set sample position.
 * Each Update reads this source's position. Once past PlayReadyWaitTrigger samples, it schedules
 * NextSource to start in time to line up with NextSamples. After NextSamples it stops itself, so
 * playback moves to the next component in the chain.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class NewSplitLoopTest : MonoBehaviour {
    const int PlayReadyWaitTrigger = 10000;
    private AudioSource _MySource;
    public AudioSource MySource
    {
        get {
            return _MySource = _MySource ?? GetComponent<AudioSource>();
        }
    }

    public int CurrentSamples;
    public bool isPlaying;

    public NewSplitLoopTest NextSource;
    public int NextSamples;
    public bool isNextReady = false;

    [Button("RecvPlay","func",new object[]{0})]
    public int playstarttrigger;

	void Start () {
	}
	
	void Update () {
        CurrentSamples = MySource.timeSamples;
        isPlaying = MySource.isPlaying;

        // Runs once per play: isNextReady blocks a repeat, and RecvPlay clears it so this source
        // can in turn schedule its own successor. The delay passed on is NextSamples minus the
        // current position.
        if (!isNextReady && MySource.timeSamples > PlayReadyWaitTrigger) {
            if (NextSource != null) {
                
                Debug.Log(gameObject.name + " PlayReadyWaitTrigger ( " + MySource.timeSamples + " )");
                NextSource.RecvPlay(
                    samples: (NextSamples - MySource.timeSamples)
                    );
            }

            isNextReady = true;
        }

        if (isNextReady && MySource.timeSamples > NextSamples) {
            MySource.Stop();   
        }
	}

    public void RecvPlay(int samples)
    {
        Debug.Log(gameObject.name + " RecvPlay ( " + samples + " )");
        

        Debug.Log(gameObject.name + " frequency : " + MySource.clip.frequency);

        // Turns the sample delay into seconds for PlayDelayed: 430500 samples at 44100 Hz gives
        // about 9.76 s.
        var time =  (float)samples / (float)MySource.clip.frequency;

        Debug.Log(gameObject.name + " IncomingTime : " + time);
        MySource.PlayDelayed(time);
        
        isNextReady = false;
    }
}
