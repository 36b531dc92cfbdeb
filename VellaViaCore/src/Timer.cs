/*
 * Runs a callback after an interval measured in the frame time VellaViaBase reports, so it
 * advances only while its owner calls Update each frame and does nothing until Start.
 */
using System;

namespace VellaVia.Core
{
    /// <summary>
    /// Counts the interval down by the frame time in Update and calls back when it has passed;
    /// Repeat then starts the next interval, Once stops.
    /// </summary>
    public class Timer
    {
        public enum Mode
        {
            Once, Repeat
        }
        
        private readonly float m_intervalSeconds;
        private readonly System.Action m_callback;
        private readonly Mode m_mode;
        private float m_timeLeft;
        private bool m_isStarted;

        public Timer(System.Action callback, Mode mode, float intervalSeconds)
        {
            m_callback = callback;
            m_mode = mode;
            m_intervalSeconds = intervalSeconds;
        }

        public void Start()
        {
            m_timeLeft = m_intervalSeconds;
            m_isStarted = true;
        }

        public void Stop()
        {
            m_timeLeft = 0;
            m_isStarted = false;
        }

        public void Update()
        {
            if (m_isStarted)
            {
                m_timeLeft -= VellaViaBase.ElapsedGameTimeSeconds;
                // Fires at most once per Update, even if one frame spans several intervals.
                if (m_timeLeft <= 0)
                {
                    m_callback();
                    if (m_mode == Mode.Repeat)
                    {
                        // The overshoot is dropped: with a 1.0 interval and 0.3 s frames, time
                        // left goes 0.7, 0.4, 0.1, -0.2, firing at 1.2 s, then restarting from
                        // 1.0.
                        m_timeLeft = m_intervalSeconds;
                    }
                    else
                    {
                        // Runs after the callback, so a Start called from inside a Once callback
                        // is undone.
                        Stop();
                    }
                }
            }
        }
    }
}
