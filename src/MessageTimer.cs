/*
 * Schedules when a reply arrives and tracks the flags that decide whether a typing animation
 * shows. SetCount turns a delay into a wall-clock time, scaled by Time.timeScale. Update then
 * compares the current time against that target each frame until IsCountOK latches. MessageSendOK
 * and IsWriting read these flags, and TimerReset or SetCount clears them.
 */
using UnityEngine;
using System;

/// <summary>
/// 通信掲示板が返事が来るのと、ユーザが入力待ち状態をカウントするクラス
/// </summary>
public class MessageTimer : InitSingleton<MessageTimer>
{
    //入力待ち状態かどうかのフラグ  UIWritingAnimationが参照する
    private bool _IsMobileMotion;
    public bool IsMobileMotion
    {
        get
        {
            return _IsMobileMotion;
        }
        set
        {
            _IsMobileMotion = value;
        }
    }

    /// <summary>
    /// カウント終了状態かどうかのフラグ
    /// </summary>
    public bool IsCountOK { get; private set; }

    /// <summary>
    /// タップ・送信完了かどうかのフラグ
    /// </summary>
    public bool IsSendOK { get; private set; }

    /// <summary>
    /// アクティブ状態かどうかのフラグ
    /// </summary>
    public bool IsActive { get; private set; }

    /// <summary>
    /// 返信を受け取る人間の種類
    /// </summary>
    public string ReplyType { get; private set; }

    /// <summary>
    /// 返信が来る時刻
    /// </summary>
    public DateTime IncomingScheduledTime { get; private set; }

    /// <summary>
    /// 返信時刻とのオフセット
    /// </summary>
    public float TimeOffset{ get; private set; }

    void Start () 
	{
		base.Start();
    }

    public override void OnTriggerInitialize()
    {
        //現在時刻に初期化
        TimerReset();
    }

    void Update () 
	{
        if (!IsActive)
        {
            IsCountOK = false;
            return;
        }

        // Runs only while active; when inactive, IsCountOK is forced back to false every frame.
        this.IsIncoming();
    }

    /// <summary>
    /// 返事が来る時間を計算し、
    /// オフセット以上時間が過ぎていたら、返事が来ると判定する。
    /// </summary>
    private bool IsIncoming()
    {
        // Once set, the result stays true until SetCount, TimerReset or deactivation clears it.
        if (IsCountOK) return true;

        float relativeTime = GetRelativeTime();

        if (relativeTime >= 0)
        {
            //現在時刻とオフセットの差が 0 以上の時、返事が来る領域と判定する。
            IsCountOK = true;
            return true;
        }

        // Fires when the target lies further ahead than TimeOffset, for example offset 4 s with
        // the target 10 s away (-10 < -4); the target is then reset to now plus 4 s.
        if (relativeTime < -TimeOffset)
        {
            /*
             * タイムスケールの設定をしたことにより待ち時間を更新されていない場合の処理。
             * タイムスケールを設定した時点で待ち時間を4分の1にしているため、
             * 数値が負数になる。
             * その時に待ち時間再設定する処理。
             */

            IncomingScheduledTime = GetIncomingTime(TimeOffset);
        }

        return false;
    }

    /// <summary>
    /// 返事が来る時刻を計算する
    /// </summary>
    /// <param name="time">何秒後か</param>
    public void SetCount(float time)
    {
        // A time scale of zero is treated as 1. With time 8 and timeScale 2, the reply is due 4
        // real seconds later.
        var editTimeScale = Time.timeScale;
        if (editTimeScale == 0f) editTimeScale = 1f;

        time /= editTimeScale;
        IncomingScheduledTime = GetIncomingTime(time);
        TimeOffset = time;

        IsActive = true;
        IsCountOK = false;
        IsSendOK = false;
    }

    /// <summary>
    /// 返信が来る時刻を取得する
    /// </summary>
    /// <param name="time">何秒後か</param>
    private DateTime GetIncomingTime(float time)
    {
        var date = DateTime.Now;
        date = date.AddSeconds( time );
        return date;
    }

    /// <summary>
    /// タイマー情報を初期化する
    /// </summary>
    public void TimerReset()
    {
        IsActive = false;
        IsCountOK = false;
        IsSendOK = false;
        IncomingScheduledTime = new DateTime();
        TimeOffset = 0f;
    }

    /// <summary>
    /// 返信メッセージのタップを行った時・システムがタップを行った時
    /// </summary>
    public void MessageSendOK()
    {
        if (!IsCountOK)
        {
            IsSendOK = false;
            return;
        }

        IsSendOK = true;
        SetReplyType();
    }

    /// <summary>
    /// 返信を受け取り側の人間の種類を指定する
    /// </summary>
    public void SetReplyType()
    {
        ReplyType = MonitoringSystem.Ins.GetCurrentReplyType();
    }

    /// <summary>
    /// ユーザが入力待ち状態を判定するメソッド。
    /// フリック時にこのメソッドが呼ばれ、フラグを管理している。
    /// フラグのリセットはフローでは無く、全シーンの入っているGameObjectで
    /// 行われるため。被操作オブジェクトである画像にこのスクリプトを添付した。
    /// </summary>
    /// <returns>アニメーション実行フラグ</returns>
    public bool IsWriting(bool isSecondMessage)
    {
        // The typing animation shows only when the count is done or isSecondMessage is true,
        // IsMobileMotion is set, and no send has happened yet.
        if (!isSecondMessage && !IsCountOK){
            return false;
        }
        if (!IsMobileMotion)
        {
            return false;
        }
        if (IsSendOK)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 倍速モードを設定した場合に次のメッセージまでの時間をスキップする。
    /// その結果、経過時間が0になりうまく動作しないため、機能追加。
    /// </summary>
    public void SkipMessage()
    {
        if (!IsActive)
        {
            return;
        }
        // Moving the target to now makes the next Update see a relative time of at least 0 and set
        // IsCountOK.
        IncomingScheduledTime = DateTime.Now;
    }

    /// <summary>
    /// 相対時間を返す
    /// </summary>
    public float GetRelativeTime()
    {
        // Returns 0 when inactive. Otherwise it returns seconds past the target, negative while
        // still waiting.
        if (!this.IsActive) return 0f;

        var currentDate = DateTime.Now;
        return (float)(currentDate - this.IncomingScheduledTime).TotalSeconds;
    }

}
