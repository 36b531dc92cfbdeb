using System;

namespace VellaVia.Core
{
    /// <summary>
    /// Keeps an interval and mode but never counts down or invokes the callback in Update.
    /// </summary>
    public class Timer
    {
        public enum Mode
        {
            Once, Repeat
        }
        
        private readonly float m_intervalSeconds;
        private readonly Action m_callback;
        private readonly Mode m_mode;
        private float m_timeLeft;
        private bool m_isStarted;

        public Timer(Action callback, Mode mode, float intervalSeconds)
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
        }
    }
}
