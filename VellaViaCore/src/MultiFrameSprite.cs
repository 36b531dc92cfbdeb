/*
 * Sprite that cycles through a looping list of timed source rectangles, switching frames in Update
 * once the current frame's time has run out.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace VellaVia.Core
{
    public class MultiFrameSprite : Sprite
    {
        private class Frame
        {
            public float Duration;
            public Rectangle SourceRectangle;
        }

        private readonly List<Frame> m_frames = new List<Frame>();
        /// <summary>
        /// Starts at -1 with no time left so the first Update moves to frame 0.
        /// </summary>
        private int m_currentFrameIndex = -1;
        private float m_timeLeftSeconds = 0.0f;

        protected void AddFrame(float durationSeconds, Rectangle sourceRectangle)
        {
            m_frames.Add(new Frame { Duration = durationSeconds, SourceRectangle = sourceRectangle });

            if (m_frames.Count == 1)
            {
                SourceRectangle = sourceRectangle;
            }
        }

        protected void SetNextFrame(int frameIndex)
        {
            m_currentFrameIndex = frameIndex - 1;       // Next update will increment it
            m_timeLeftSeconds = 0;
        }

        public override void Update()
        {
            base.Update();

            if (m_timeLeftSeconds <= 0)
            {
                // Wraps to frame 0 after the last; throws DivideByZeroException if no frame was
                // added.
                m_currentFrameIndex = (m_currentFrameIndex + 1) % m_frames.Count;
                m_timeLeftSeconds = m_frames[m_currentFrameIndex].Duration;
                SourceRectangle = m_frames[m_currentFrameIndex].SourceRectangle;
            }
            else
            {
                // Time is only subtracted on updates that don't switch: a 0.5 s frame at 0.25 s
                // per update goes 0.5, 0.25, 0, then switches on the third update after it
                // appears.
                m_timeLeftSeconds -= VellaViaBase.ElapsedGameTimeSeconds;
            }
        }
    }
}
