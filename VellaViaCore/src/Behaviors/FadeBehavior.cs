/*
 * Fades the sprite's colour from wherever it stood when Fade was called toward a fixed target,
 * advancing a 0-to-1 progress by elapsed seconds on each Update. Initialize clears the state, so
 * nothing changes until Fade runs, and Stop leaves the colour where it is.
 */
using Microsoft.Xna.Framework;

namespace VellaVia.Core.Behaviors
{
    /// <summary>
    /// Fades the sprite colour toward a target over a set number of seconds.
    /// </summary>
    public class FadeBehavior : Behavior
    {
        private readonly float m_fadeTimeSeconds;
        private readonly Color m_target;

        private Color m_starting;
        private float m_fadeProgress;
        private bool m_isFading;

        public FadeBehavior(Sprite sprite, Color target, float fadeTimeSeconds)
            : base(sprite)
        {
            m_target = target;
            m_fadeTimeSeconds = fadeTimeSeconds;
        }

        public override void Initialize()
        {
            base.Initialize();

            m_isFading = false;
            m_fadeProgress = 0.0f;

            Type = BehaviorType.Updateable;
        }

        /// <summary>
        /// Restarts from the sprite's current colour each call.
        /// </summary>
        public void Fade()
        {
            m_isFading = true;
            m_fadeProgress = 0.0f;
            m_starting = Sprite.Color;
        }

        public void Stop()
        {
            m_isFading = false;
        }

        public override void Update()
        {
            base.Update();

            if (m_isFading)
            {
                // Each frame adds its share of the total time: with a 0.5 second fade and 1/60
                // second frames, progress grows by 1/30 and reaches 1 after 30 frames.
                m_fadeProgress += VellaViaBase.ElapsedGameTimeSeconds / m_fadeTimeSeconds;
                if (m_fadeProgress >= 1.0f)
                {
                    // Clamping makes the last blend land exactly on the target before fading
                    // stops.
                    m_fadeProgress = 1.0f;
                    m_isFading = false;
                }

                // The blended colour is written straight into the sprite's colour through the ref
                // argument.
                ElmeroMathHelper.Lerp(m_starting, m_target, ref Sprite.Color, m_fadeProgress);
            }
        }
    }
}
