/*
 * Base screen with a camera and a full-viewport black fade overlay. FadeOut and FadeIn set the
 * Fade flag and a direction; each Update moves FadeOutLevel toward 1 or 0 at a rate set by
 * FadeSpeedSeconds, expiring the screen once fully faded out or clearing Fade once fully faded in.
 * Draw renders the subclass content through the camera transform, then the overlay while fading.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VellaVia.Core
{
    [System.Flags]
    public enum ScreenState : ushort
    {
        Enabled = 0x01,
        Visible = 0x02,
        Fade = 0x04,
        /// <summary>
        /// Covers the low 12 bits, including Enabled, Visible and Fade, so HasFlag(Expired) is true
        /// only when all 12 are set.
        /// </summary>
        Expired = 0x0FFF,
        All = 0xFFFF
    }

    public abstract class Screen
    {
        #region Fields (8)

        public ScreenState State = ScreenState.Enabled | ScreenState.Visible;

        public Camera Camera;

        private Texture2D m_blackoutTexture;
        private Rectangle m_blackoutSourceRectangle;
        private Rectangle m_blackoutDestinationRectangle;

        protected float FadeSpeedSeconds = 0.5f;
        /// <summary>
        /// 0 leaves the screen clear and 1 is fully black; it scales the overlay colour.
        /// </summary>
        protected float FadeOutLevel;

        private bool m_fadeOut;

        #endregion Fields (8)

        #region Methods (8)

        // Public Methods (8)
        public abstract void DrawScreen(SpriteBatch spriteBatch);

        public virtual void Initialize(Camera camera)
        {
            Camera = camera;
        }


        public virtual void LoadContent()
        {
            m_blackoutTexture = VellaViaBase.ContentManager.Load<Texture2D>("black_4x4");
            m_blackoutSourceRectangle = new Rectangle(0, 0, m_blackoutTexture.Width, m_blackoutTexture.Height);
            // Sized from the viewport when content loads, so Initialize must have set Camera
            // first.
            m_blackoutDestinationRectangle = new Rectangle(0, 0, Camera.ViewPort.Width, Camera.ViewPort.Height);
        }

        public virtual void UnloadContent()
        {
        }

        public void FadeOut()
        {
            State |= ScreenState.Fade;
            m_fadeOut = true;
        }

        public void FadeIn()
        {
            State |= ScreenState.Fade;
            m_fadeOut = false;
        }

        public virtual void Update()
        {
            Camera.Update();

            if (State.HasFlag(ScreenState.Fade))
            {
                if (m_fadeOut)
                {
                    if (FadeOutLevel >= 1.0f)
                    {
                        // Replaces every flag; the next ScreenManager update removes the screen.
                        State = ScreenState.Expired;
                    }
                    else
                    {
                        // Rate is 1 / FadeSpeedSeconds per second: with 0.5 s and 1/60 s frames
                        // the level rises about 0.033 per update, reaching 1 after about 30
                        // updates.
                        FadeOutLevel += 1.0f / FadeSpeedSeconds * VellaViaBase.ElapsedGameTimeSeconds;
                    }
                }
                else
                {
                    if (FadeOutLevel <= 0.0f)
                    {
                        FadeOutLevel = 0.0f;
                        State &= ~ScreenState.Fade;
                    }
                    else
                    {
                        FadeOutLevel -= 1.0f / FadeSpeedSeconds * VellaViaBase.ElapsedGameTimeSeconds;
                    }
                }
            }
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            Camera.SwitchTo();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, transformMatrix: Camera.WorldToViewPort);
            DrawScreen(spriteBatch);
            spriteBatch.End();

            if (State.HasFlag(ScreenState.Fade))
            {
                // Separate batch without the camera transform, so the overlay rectangle lines up
                // with the viewport in screen coordinates.
                spriteBatch.Begin(SpriteSortMode.Deferred);
                spriteBatch.Draw(m_blackoutTexture, m_blackoutDestinationRectangle, m_blackoutSourceRectangle, Color.Black * FadeOutLevel);
                spriteBatch.End();
            }
        }

        #endregion Methods (8)
    }
}
