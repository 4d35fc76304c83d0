/*
 * Counts game time toward a limit. Update adds the frame's delta time, scaled by its argument,
 * and says whether the limit is reached. TimeRate is the elapsed share of the limit and
 * ClampTimeRate the same kept within 0 to 1. ResetTime starts again from zero, optionally with a
 * new limit; SetTimeRate jumps to a share of the limit.
 */
using UnityEngine;

public class GameTimer
{
    float _Time;

    float _LimitTime;

    /// <summary>
    /// True: the timer follows unscaled time, so pausing Time.timeScale does not stop it.
    /// </summary>
    bool _IsUnscaled;

    public GameTimer(float limitTime, bool isUnscaled = false)
    {
        _LimitTime = limitTime;
        _IsUnscaled = isUnscaled;
    }

    public float LimitTime
    {
        get { return _LimitTime; }
        set { _LimitTime = value; }
    }

    public float TimeRate
    {
        get { return _LimitTime <= 0f ? 1f : _Time / _LimitTime; }
    }

    public float ClampTimeRate
    {
        get { return Mathf.Clamp01(TimeRate); }
    }

    public bool IsTimeUp()
    {
        return _Time >= _LimitTime;
    }

    public bool Update(float speed = 1f)
    {
        _Time += (_IsUnscaled ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
        return IsTimeUp();
    }

    public void ResetTime()
    {
        _Time = 0f;
    }

    public void ResetTime(float limitTime)
    {
        _LimitTime = limitTime;
        _Time = 0f;
    }

    public void SetTimeRate(float rate)
    {
        _Time = _LimitTime * rate;
    }
}
