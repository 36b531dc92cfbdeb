/*
 * Keeps the list of active screens, adding queued ones at the start of each Update, updating those
 * that are enabled, and removing and unloading expired ones after the pass. Draw renders visible
 * screens in the order they were added with one shared SpriteBatch, so later screens draw over
 * earlier ones.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VellaVia.Core
{
    public class ScreenManager
    {
        private readonly List<Screen> m_expired = new List<Screen>();
        private readonly Queue<Screen> m_pending = new Queue<Screen>();
        private readonly List<Screen> m_screens = new List<Screen>();

        private Vector2 m_deviceDimensions;
        private SpriteBatch m_spriteBatch;

        public void Initialize()
        {
            m_deviceDimensions = new Vector2(VellaViaBase.Graphics.PreferredBackBufferWidth, VellaViaBase.Graphics.PreferredBackBufferHeight);
            m_screens.Clear();
            m_pending.Clear();
            m_expired.Clear();
        }

        public void AddScreen(Screen screen)
        {
            // Only queues the screen; this class calls neither its Initialize nor its LoadContent.
            m_pending.Enqueue(screen);
        }

        public void LoadContent()
        {
            // Draw depends on this batch, so LoadContent must run before the first Draw.
            m_spriteBatch = new SpriteBatch(VellaViaBase.Graphics.GraphicsDevice);
        }

        public void Update()
        {
            while(m_pending.Count > 0)
            {
                var screen = m_pending.Dequeue();
                m_screens.Add(screen);
            }
            m_pending.Clear();

            foreach (var screen in m_screens)
            {
                // Expired must be checked first because its value includes the Enabled bit, so an
                // expired screen would otherwise pass the Enabled test.
                if (screen.State.HasFlag(ScreenState.Expired))
                {
                    m_expired.Add(screen);
                }
                else if (screen.State.HasFlag(ScreenState.Enabled))
                {
                    screen.Update();
                }
            }

            if (m_expired.Count > 0)
            {
                foreach(var screen in m_expired)
                {
                    m_screens.Remove(screen);
                    screen.UnloadContent();
                }
                m_expired.Clear();
            }
        }

        public void Draw()
        {
            foreach (var screen in m_screens)
            {
                if(screen.State.HasFlag(ScreenState.Visible))
                    screen.Draw(m_spriteBatch);
            }
        }
    }
}
