/*
 * Plays a character's body and face motions through an AnimatorGroup, one request at a time.
 * RequestAnimation sets the pending request and drops the queue, while QueueAnimation appends to
 * it. Update plays the pending request once neither animator is in transition. It then watches for
 * that motion to end, tells VisitController, and makes the next queued motion the new request.
 * Transition times are percentages scaled by 0.01. The object survives scene loads, and it also
 * drives the two eye animators and hides or restores the model's renderers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// One-shot: the next crossfaded body motion starts at time 0, then the flag clears.
    /// </summary>
    public bool isBodyFirstPlay;

    private AnimatorGroup _AnimGroup = null;

    private Animator _EyeL = null;
    private Animator _EyeR = null;
    // キューからモーションを再生する時にtrueになり、遷移時間を通常値にするフラグ。
    [NonSerialized]
    public bool IsNoSkipMotion = false;

    /// <summary>
    /// One-shot: the next body motion plays with no crossfade, then the flag clears.
    /// </summary>
    public bool NonCrossFadeBody;

    private string EyeAnimNo = string.Empty;

    /// <summary>
    /// Percentages, so 2 becomes 0.02 in PlayMotion.
    /// </summary>
    private static readonly float NormalBodyHokanPercent = 2.0f;

    private static readonly float NormalFacialHokanPercent = 5.0f;

    /// <summary>
    /// Used when a request passes hokan -1; 10 becomes a 0.1 crossfade.
    /// </summary>
    private static readonly float DefalutBodyHokanPercent = 10.0f;

    /// <summary>
    /// Recomputed by Update each frame; reset to false whenever a new request is set or played.
    /// </summary>
    public bool IsMotionEnd = false;


    /// <summary>
    /// True from playing a request until its end is reported, so OnMotionEnd fires once per played
    /// motion.
    /// </summary>
    private bool IsPlayed = false;
    /// <summary>
    /// The very first motion ever played uses zero transition time.
    /// </summary>
    private bool _FirstMotionSet = false;

    /// <summary>
    /// Face transition for normal requests: 5 becomes 0.05.
    /// </summary>
    private static readonly float SkipFacialHokanPercent = 5.0f;

    /// <summary>
    /// リクエストしたmotions
    /// </summary>
    [Serializable]
    public class MotionData
    {
        public string Body = string.Empty;
        public string Facial = string.Empty;
        public float BodyHokan = 0f;
        public MotionData() { }

        public MotionData(string body, string facial, float bodyhokan)
        {
            Body = body;
            Facial = facial;
            // For example, RequestAnimation("a") passes -1, which stores BodyHokan 10.
            BodyHokan = bodyhokan == -1.0f ? DefalutBodyHokanPercent : bodyhokan;
        }

        /// <summary>
        /// Copies the fields, so later edits to the caller's object do not change a stored request.
        /// </summary>
        public MotionData(MotionData previousMotionData)
        {
            Body = previousMotionData.Body;
            Facial = previousMotionData.Facial;
            BodyHokan = previousMotionData.BodyHokan;
        }


        public bool IsExistData()
        {
            return Body.HasValue() || Facial.HasValue();
        }

        public void Clear()
        {
            // BodyHokan is left as it was.
            Body = string.Empty;
            Facial = string.Empty;
        }

        public bool IsEqualData (MotionData data)
        {
            // BodyHokan is ignored in the comparison.
            return (Body == data.Body) && (Facial == data.Facial); 
        }

        public bool IsLoopMotionData()
        {
            // Counts as looping only when every non-empty name ends in "_s": ("idle_s", "") is
            // true, ("idle_s", "smile") is false, and two empty names give true.
            if (Body.HasValue() && !Body.EndsWith("_s"))
            {
                return false;
            }

            if (Facial.HasValue() && !Facial.EndsWith("_s"))
            {
                return false;
            }
            return true;
        }

        public string ToString()
        {
            return "b:{0} f:{1} h:{2}".Formats(Body, Facial, BodyHokan);
        }
    };

    public CostumeChange Costume
    {
        get; private set;
    }

    /// <summary>
    /// Looked up once and cached; while it stays null, Update does nothing.
    /// </summary>
    public AnimatorGroup AnimGroup
    {
        get
        {
            _AnimGroup = _AnimGroup ?? this.GetComponent<AnimatorGroup>();
            return _AnimGroup;
        }
    }

    /// <summary>
    /// Motions waiting for the played one to end, in the order they were added.
    /// </summary>
    List<MotionData> _QueueMotion = new List<MotionData>();
    /// <summary>
    /// The request Update plays on the next frame with no transition running; empty when nothing is
    /// pending.
    /// </summary>
    MotionData _ReqMotion = new MotionData();

    /// <summary>
    /// Holds the last played names per part; a request with an empty facial keeps the previous face
    /// here.
    /// </summary>
    public MotionData _PlayingMotion = new MotionData();

    /// <summary>
    /// Renderers that SetDraw(false) turned off and SetDraw(true) turns back on.
    /// </summary>
    private List<Renderer> modelrenderer = new List<Renderer>();

    public Animator EyeL
    {
        get
        {
            // Tries hm101 first, then hm102, and caches once found; while neither exists, each
            // access searches again.
            if (_EyeL == null)
            {
                var index03_47 = transform.FindChild("hm101/he0300/meL");
                if( index03_47 != null)
                    _EyeL = index03_47.GetComponent<Animator>();
            }
            if( _EyeL == null)
            {
                var index03_48 = transform.FindChild("hm102/he0300/meL");
                if (index03_48 != null)
                    _EyeL = index03_48.GetComponent<Animator>();
            }

            return _EyeL;
        }
    }

    public Animator EyeR
    {
        get
        {
            if (_EyeR == null)
            {
                var index03_47 = transform.FindChild("hm101/he0300/meR");
                if (index03_47 != null)
                    _EyeR = index03_47.GetComponent<Animator>();
            }

            if (_EyeR == null)
            {
                var index03_48 = transform.FindChild("hm102/he0300/meR");
                if (index03_48 != null)
                    _EyeR = index03_48.GetComponent<Animator>();
            }

            return _EyeR;
        }
    }

    void Awake()
    {
        // Kept across scene loads, so the request, the queue and the flags carry over.
        GameObject.DontDestroyOnLoad(this.gameObject);
        Costume = this.GetComponent<CostumeChange>();
    }

    void Update()
    {
        // AnimatorGroupが取れてない場合は処理しない
        if (AnimGroup == null)
            return;

        // A pending request takes priority over end detection, and the early return keeps
        // IsMotionEnd false for this frame.
        if (_ReqMotion.IsExistData() && !IsAnimatorInTransition())
        {
            Debug.Log("Play " + _ReqMotion.ToString());
            PlayMotion();

            IsPlayed = true;
            IsMotionEnd = false;
            return;
        }

        // The queue only advances after a motion started by Update has ended, so queued entries
        // wait until some request has been played.
        IsMotionEnd = IsPlayingMotionEnd();

        // 再生してたリクエスト終わってたらなんかする
        if (IsMotionEnd && IsPlayed)
        {
            IsPlayed = false;
            Singleton<VisitController>.Ins.OnMotionEnd(_PlayingMotion);

            // 終わってた場合はリクエストキューに入ってるものを再生する
            PlayQueueMotion();
        }
    }

    /// <summary>
    /// Animatorが遷移中か判断する関数
    /// </summary>
    /// <returns>動いてるか</returns>
    private bool IsAnimatorInTransition()
    {
        // Checks the same layers PlayMotion uses: body on layer 0, face on layer 2.
        if ( AnimGroup.BodyAnimator.IsInTransition( 0 ))
        {
            return true;
        }

        if (AnimGroup.FaceAnimator.IsInTransition( 2 ))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// モーションが終了したか判断する関数
    /// </summary>
    /// <returns>終了したか判断</returns>
    private bool IsPlayingMotionEnd()
    {
        // Either part ending is enough. Body states are named "Body." + name and face states
        // "Face." + name; "_s" names loop and never count as ended, and normalizedTime 1.0 means
        // one full pass.
        var stateInfo = AnimGroup.BodyAnimator.GetCurrentAnimatorStateInfo(0);

        // EntryStateをAnimatorから引いてきて終了しているかを判定する。
        var body = Animator.StringToHash("Body." + _PlayingMotion.Body);
        if (!_PlayingMotion.Body.EndsWith("_s") && (stateInfo.fullPathHash == body) && (stateInfo.normalizedTime >= 1.0f))
        {
            return true;
        }

        var faceInfo = AnimGroup.FaceAnimator.GetCurrentAnimatorStateInfo(2);
        var facial = Animator.StringToHash("Face." + _PlayingMotion.Facial);

        if (!_PlayingMotion.Facial.EndsWith("_s") && (faceInfo.fullPathHash == facial) && (faceInfo.normalizedTime >= 1.0f))
        {
            return true;
        }

        return false;
    }

    // 再生
    private void PlayMotion()
    {
        // リクエストの体の遷移時間
        var hokan = _ReqMotion.BodyHokan * 0.01f;

        // スキップ遷移時間
        var skip = SkipFacialHokanPercent * 0.01f;

        // 遷移遅延強制時間が設定されている場合
        if (IsNoSkipMotion)
        {
            // Queued motions use these fixed times instead of their own BodyHokan: 0.02 for the
            // body and 0.05 for the face.
            hokan   = NormalBodyHokanPercent * 0.01f;       // 体の通常遷移時間
            skip    = NormalFacialHokanPercent * 0.01f;     // 顔の通常遷移時間
        }

        // The first motion snaps, overriding every time chosen above with 0.
        if (!_FirstMotionSet)
        {
            _FirstMotionSet = true;
            hokan = skip = 0.0f;
        }

        // Cleared so the next direct request uses its own BodyHokan again.
        IsNoSkipMotion = false;
        IsMotionEnd = false;

        // モーションリクエストが何かしら値がある場合
        if (_ReqMotion.Body.HasValue())
        {
            // Plays from time 0 with no blend and uses the flag up.
            if (NonCrossFadeBody)
            {
                AnimGroup.Play(_ReqMotion.Body, 0, 0.0f);
                NonCrossFadeBody = false;
            }
            else
            {
                if (isBodyFirstPlay)
                {
                    AnimGroup.CrossFade(_ReqMotion.Body, hokan, 0, 0.0f);
                    isBodyFirstPlay = false;
                }
                else
                {
                    AnimGroup.CrossFade(_ReqMotion.Body, hokan, 0);
                }
            }

            // Only parts that were requested are recorded, so an empty part keeps showing the
            // earlier motion.
            _PlayingMotion.Body = _ReqMotion.Body;
        }

        // ２(face)モーションにリクエストした顔モーション表情を見せる
        if (_ReqMotion.Facial.HasValue())
        {
            // The face on layer 2 always restarts from time 0 using the face transition time.
            AnimGroup.CrossFade(_ReqMotion.Facial, skip, 2, 0.0f);
            _PlayingMotion.Facial = _ReqMotion.Facial;
        }

        // リクエスト内容初期化
        _ReqMotion.Clear();
    }


    // 外部からモーションリクエスト
    public void RequestAnimation(string body, string facial = "", float hokan = -1.0f)
    {
        // Replaces any pending request and empties the queue, so motions queued earlier never
        // follow this one.
        SetRequestAnimation(new MotionData(body, facial, hokan));
        _QueueMotion.Clear();
    }

    public void RequestAnimation(MotionData data)
    {
        SetRequestAnimation(new MotionData(data));
        _QueueMotion.Clear();
    }

    public void QueueAnimation(string body, string facial, float hokan = -1.0f)
    {
        // Queued entries play only after the current played motion ends, one per end.
        _QueueMotion.Add(new MotionData(body, facial, hokan));
    }

    public void QueueAnimation(MotionData data)
    {
        _QueueMotion.Add(new MotionData(data));
    }

    private void SetRequestAnimation(MotionData data)
    {
        IsMotionEnd = false;
        // Overwrites a pending request that has not played yet.
        _ReqMotion = data;
    }

    private void PlayQueueMotion(bool motionend = true)
    {
        if (_QueueMotion.isEmpty())
        {
            return;
        }

        // With the default true, queued motions play with the fixed normal transition times.
        IsNoSkipMotion = motionend;

        // キューに入ってるモーションを１個とってきて再生する
        Debug.Log("Request {0}".Formats(_QueueMotion.front().ToString()));
        // The entry from pop_front becomes the pending request; Update plays it on a later frame.
        SetRequestAnimation(_QueueMotion.pop_front());
    }

    // 眼の制御
    public void SetEyeAnimation(string id)
    {
        // Repeating the current id does nothing, so calling this every frame does not restart the
        // eyes; id "01" plays "meL_eye01" and "meR_eye01".
        if (EyeAnimNo == id)
        {
            return;
        }

        if (EyeL != null)
        {
            EyeL.Play("meL_eye" + id, 0);
        }

        if (EyeR != null)
        {
            EyeR.Play("meR_eye" + id, 0);
        }

        EyeAnimNo = id;
    }

    internal void SetDraw(bool p)
    {
        if (p)
        {
            // Showing with nothing recorded does nothing.
            if (modelrenderer.isEmpty())
            {
                return;
            }
            foreach (var r in modelrenderer)
            {
                r.enabled = true;
            }
        }
        else
        {
            // Each hide rebuilds the list from renderers enabled at that moment, including those
            // under inactive children, so showing later restores only those.
            modelrenderer = new List<Renderer>();
            var renderers = GetComponentsInChildren<Renderer>(true);
            foreach (var r in renderers)
            {
                if (r.enabled)
                {
                    modelrenderer.Add(r);
                }
                r.enabled = false;
            }
        }
    }

    public void InitLipMotion()
    {
        Debug.Log("リップシンク初期化".Lime());
        // Reads the _AnimGroup field directly, so it expects the AnimGroup property to have filled
        // it already; Update does this each frame.
        _AnimGroup.FaceAnimator.SetNormalizeTime(1.0f, 3);
    }

    
    public class TextureBlend
    {
        public string Base;
        public string Sub;
        public float[] Value = new float[11];
    }
}
