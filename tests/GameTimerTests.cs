/*
 * Steps a GameTimer on the host's frames. A half-second limit is reached on the 15th step, so one
 * step is 1/30 s. After a reset, the time rate is read with the time scale halved and then set
 * directly with SetTimeRate.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class GameTimerTests
    {
        [Fact]
        public void TimerCountsScaledFrameTimeToItsLimit()
        {
            Host.Reset();
            var timer = new GameTimer(0.5f);
            int frames = 0;
            while (true)
            {
                Host.Step();
                frames++;
                if (timer.Update()) break;
            }
            Assert.Equal(15, frames);
            Assert.Equal(1f, timer.ClampTimeRate);

            timer.ResetTime(1f);
            Assert.False(timer.IsTimeUp());
            Time.timeScale = 0.5f;
            Host.Step();
            timer.Update(2f);
            Assert.Equal(1f / 30f, timer.TimeRate, 4);
            timer.SetTimeRate(0.5f);
            Assert.Equal(0.5f, timer.ClampTimeRate, 4);
            // Time.timeScale is global, so it is put back to 1 for what runs next.
            Time.timeScale = 1f;
        }
    }
}
