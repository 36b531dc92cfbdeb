/*
 * Draws the Document's lines in a fixed-width font and keeps the caret at one spot by moving the
 * text around it. LoadContent derives the line width from the font and passes it to the Document.
 * Update reflows the Document and caches its lines, which Draw reads, so Update must run before
 * the first Draw.
 */
using System.Collections.Generic;
using VellaVia.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IntelliWriter.Core
{
    public class Paper : Sprite
    {
        private readonly Document m_document;
        private SpriteFont m_font;
        private List<string> m_lines;
        private Vector2 m_charDimensions;

        private int m_maxCharactersPerLine;
        private readonly int m_widthPixels;

        public Paper(Document document, int widthPixels)
        {
            m_document = document;
            m_widthPixels = widthPixels;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            m_font = VellaViaBase.ContentManager.Load<SpriteFont>("bin/Consolasfont");
            m_charDimensions = m_font.MeasureString("X");

            // Half the width in characters: a 1200 pixel area with a 10 pixel glyph gives 60
            // characters per line.
            m_maxCharactersPerLine = (int)(m_widthPixels / m_charDimensions.X / 2.0f);
            m_document.MaxCharactersPerLine = m_maxCharactersPerLine;
        }

        public override void Update()
        {
            base.Update();
            m_document.Update();
            m_lines = m_document.Lines;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // both shift keys held: show the whole block of text without the caret
            bool tblock = VellaViaBase.Input.CurrentKeyboardState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.LeftShift) &&
                VellaViaBase.Input.CurrentKeyboardState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.RightShift);

            // scroll the text so that the cursor stays at the sprite position
            var startingPos = Position;

            if (m_lines.Count > 0)
            {
                // The text shifts left by the cursor column and up by the cursor line, plus half a
                // character to the right, so the caret drawn at Position marks the cursor.
                startingPos = new Vector2(startingPos.X - (m_document.CursorColumn * m_charDimensions.X) + (m_charDimensions.X / 2.0f),
                    startingPos.Y - (m_document.CursorLine * m_charDimensions.Y));
            }

            if (tblock)
            {
                // With both shift keys held, the lines start at minus half the line width instead
                // of following the cursor column.
                startingPos.X = -m_charDimensions.X * m_maxCharactersPerLine / 2.0f;
            }

            foreach (var line in m_lines)
            {
                spriteBatch.DrawString(m_font, line, startingPos, Color, Rotation, Origin, Scale, FlipEffects, 
                    Depth);

                startingPos.Y += m_charDimensions.Y;
            }

            // caret
            if (!tblock)
            {
                spriteBatch.DrawString(m_font, "|", Position, Color, Rotation, Origin, Scale, FlipEffects,
                    Depth);
            }
        }
    }
}
