/*
 * Rolling on-screen debug log: Log calls append lines and drop the oldest beyond MaxLines, and
 * Draw renders the rest top-down from the top-left corner, one line height apart. LoadContent must
 * run before Draw, since it creates the batch and font.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VellaVia.Core.Debug
{
    public class ScreenLog
    {
        private readonly Queue<string> m_lines = new Queue<string>();
        public Color Color = Color.White;

        private SpriteFont m_font;
        private float m_height;
        public int MaxLines = 40;
        private SpriteBatch m_spriteBatch;

        public void Log(string message)
        {
            if (message != null)
            {
                m_lines.Enqueue(message);
                // A loop rather than one Dequeue, so lowering MaxLines trims the queue on the next
                // Log call.
                while (m_lines.Count > MaxLines)
                {
                    m_lines.Dequeue();
                }
            }
        }

        public void Log(string format, params object[] args)
        {
            m_lines.Enqueue(string.Format(format, args));
            while (m_lines.Count > MaxLines)
            {
                m_lines.Dequeue();
            }
        }

        public void Initialize()
        {
        }

        public void LoadContent()
        {
            m_spriteBatch = new SpriteBatch(VellaViaBase.Graphics.GraphicsDevice);
            m_font = VellaViaBase.ContentManager.Load<SpriteFont>("bin/DebugFont");
            // Height of one line, measured from a single character.
            m_height = m_font.MeasureString("0").Y;
        }

        public void Update()
        {
        }

        public void Draw()
        {
            m_spriteBatch.Begin();

            var position = Vector2.Zero;
            foreach (var line in m_lines)
            {
                m_spriteBatch.DrawString(m_font, line, position, Color);
                position.Y += m_height;
            }

            m_spriteBatch.End();
        }
    }
}
