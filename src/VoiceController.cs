/*
 * Loads and plays voice clips for the shared sound manager, picking each clip's folder under
 * Sound/VO. A character-specific request uses that character's folder. Otherwise the clip name's
 * three-letter prefix is looked up in a small prefix-to-folder table, and any other prefix falls
 * back to the current character's folder. PlayVoice and StopVoice only set state and hand a
 * command record to SetData. The overridden SetResource and RequestNextVoice are called later and
 * read the flags set here.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections.Generic;


public class VoiceController : SoundControllerBase
{
    /// <summary>
    /// SetResource takes exactly this many leading characters of the clip name as its lookup key,
    /// so names must be at least that long.
    /// </summary>
    const int VoicePrefixLength = 3;
    const string VoicePrefix_Jailer = "vok";
    const string VoicePrefix_Player = "vop";
    /// <summary>
    /// Two entries: "vop" maps to folder "03" and "vok" to folder "04".
    /// </summary>
    readonly ResourceRelations VoicePrefixes;

    public VoiceController()
        : base()
    {
        var r = new ResourceRelations();
        r.Add(
            new ResourceRelation()
            {
                Prefix = VoicePrefix_Player,
                ResDir = "03",
            }
        );

        r.Add(
            new ResourceRelation()
            {
                Prefix = VoicePrefix_Jailer,
                ResDir = "04",
            }
        );

        VoicePrefixes = r;
    }

    private class ResourceRelations : List<ResourceRelation>
    {
        public ResourceRelations()
            : base()
        { }

        /// <summary>
        /// Linear search that returns the first matching entry. On a miss it sets succeed to false
        /// and returns an empty string, which the caller then does not use.
        /// </summary>
        public string TryGetDir(out bool succeed, string prefix)
        {
            foreach (var i in this)
            {
                if (i.Prefix == prefix)
                {
                    succeed = true;
                    return i.ResDir;
                }
            }

            succeed = false;
            return string.Empty;
        }
    }

    private struct ResourceRelation
    {
        public string Prefix;
        public string ResDir;
    }

    private bool _IsSampleVoice = false;
    private bool _IsRequestCharactor = false;
    private bool _IsVoiceCharactor = false;

    private UIDef.Chara _OrderChara;

    /// <returns>
    /// リソース設定に成功したかどうか
    /// falseなら、CurrentDataを次に進めて、次のリソースを設定することを期待されている。
    /// </returns>
    protected override bool SetResource()
    {
        _IsVoiceCharactor = _IsRequestCharactor;

        if (IsSetCustomClip)
        {
            return true;
        }

        // A character-specific request takes priority over the prefix lookup.
        if (_IsRequestCharactor)
        {
            return SetSampleResource();
        }

        // For example, "vop_001" gives "vop", which loads Sound/VO/03/vop_001. Despite its name,
        // isPlayerVoice is true for either listed prefix.
        var prefix = CurrentData.name.Substring(0, VoicePrefixLength);
        var isPlayerVoice = false;
        var relationDir = VoicePrefixes.TryGetDir(out isPlayerVoice, prefix);

        if (isPlayerVoice)
        {
            var path = "Sound/VO/" + relationDir + "/" + CurrentData.name;
            Source.clip = AB.AssetBundleManager.LoadAsset<AudioClip>(path);

            if (Source.clip == null)
            {
                Debug.LogError("ファイルがありません。 path => " + path);
            }
        }
        else
        {
            // The folder number is one-based and zero-padded, so CharacterNoNow 1 gives "02".
            var no = Singleton<MainSystem>.Ins.CharacterNoNow + 1;
            Source.clip = AB.AssetBundleManager.LoadAsset<AudioClip>("Sound/VO/" + no.ToString("00") + "/" + CurrentData.name);

            if (Source.clip == null)
            {
                Debug.LogError("ファイルがありません。 path => Sound/VO/" + no.ToString("00") + "/" + CurrentData.name);
            }
        }


        // Reports success even if the clip failed to load; only the character path returns false
        // on a missing clip.
        return true;
    }

    /// <summary>
    /// ボイス終了コールバックに処理をまわす
    /// </summary>
    protected override void RequestNextVoice()
    {
        // StopVoice sets _IsEnd, so a voice that ends after a stop does not trigger the end
        // callbacks.
        if (_IsEnd)
        {
            return;
        }

        if (_IsSampleVoice)
        {
            Singleton<SoundMan>.Ins.CallBack_VoiceEndSample();
        }
        else
        {
            Singleton<SoundMan>.Ins.CallBack_VoiceEnd(_IsVoiceCharactor);
        }
    }

    private bool SetSampleResource()
    {
        // Cleared before loading, so the ordered character is used for only one resource set, even
        // when the load fails.
        _IsRequestCharactor = false;

        // Enum value plus one, padded: a Chara value of 0 gives folder "01".
        var no = (int)_OrderChara + 1;
        Source.clip = AB.AssetBundleManager.LoadAsset<AudioClip>("Sound/VO/" + no.ToString("00") + "/" + CurrentData.name);

        if (Source.clip == null)
        {
            Debug.LogError("ファイルがありません。 path => Sound/VO/" + no.ToString("00") + "/" + CurrentData.name);
            return false;
        }

        return true;
    }

    public void PlayVoice(string voice, bool isSampleVoice = false)
    {
        SoundMan.SoundData_BaseClass r = new SoundMan.SoundData_BaseClass();
        r.name = voice;
        r.command = SoundMan.Command.Play;
        r.volType = SoundMan.VolumeControlType.None;
        r.volValue = 1f;

        // Clears a previous stop so the end-of-voice callback works again for this request.
        _IsEnd = false;

        _IsSampleVoice = isSampleVoice;
        _IsRequestCharactor = false;
        SetData(r);
    }

    public void PlayVoice(string voice, UIDef.Chara chara, bool isSampleVoice = false)
    {
        SoundMan.SoundData_BaseClass r = new SoundMan.SoundData_BaseClass();
        r.name = voice;
        r.command = SoundMan.Command.Play;
        r.volType = SoundMan.VolumeControlType.None;
        r.volValue = 1f;

        _IsEnd = false;

        _IsSampleVoice = isSampleVoice;
        _IsRequestCharactor = true;
        _OrderChara = chara;
        SetData(r);
    }

    public void StopVoice()
    {
        SoundMan.SoundData_BaseClass r = new SoundMan.SoundData_BaseClass();
        r.command = SoundMan.Command.Stop;

        // Set before SetData so that RequestNextVoice returns early for the stopped voice.
        _IsEnd = true;
        SetData(r);
    }
}
