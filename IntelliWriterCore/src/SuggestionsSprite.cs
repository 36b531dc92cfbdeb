/*
 * Shows the suggestions as one line of yellow text in a box drawn from three texture slices, with
 * only the middle slice stretched to the text. Break hides the box until the cursor leaves the
 * position Break was called at. The box also stays hidden at position 0 or while both shift keys
 * are held. Completion calls pass through to the SuggestionEngine, which Update refreshes every
 * frame even while the box is hidden.
 */
using System.Linq;

using VellaVia.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace IntelliWriter.Core
{
    public class SuggestionsSprite : Sprite
    {
        private readonly SuggestionEngine m_engine;
        private readonly Document m_document;
 
        private SpriteFont m_font;
        private Vector2 m_charDimensions;
        private Vector2 m_wordPositionOffset;
        /// <summary>
        /// -1 means no break is recorded.
        /// </summary>
        private int m_breakPosition = -1;

        private readonly Rectangle[] m_splitRectangles = new Rectangle[3];

        public bool IsBreak => m_breakPosition != -1;

        public SuggestionsSprite(Document document)
        {
            m_document = document;
            m_engine = new SuggestionEngine(m_document);
        }

        public void Break()
        {
            m_breakPosition = m_document.CursorPosition;
        }

        public void Complete()
        {
            m_engine.Complete();
        }

        public void CancelComplete()
        {
            m_engine.CancelComplete();
        }

        public void Completed()
        {
            m_engine.Completed();
        }

        public override void LoadContent()
        {
            m_engine.LoadContent();

            m_font = VellaViaBase.ContentManager.Load<SpriteFont>("bin/Consolasfont");
            m_charDimensions = m_font.MeasureString("X");
            // The text starts two character cells in, one cell past the box's left edge, which is
            // one cell in.
            m_wordPositionOffset = m_charDimensions * 2.0f;

            Position = m_charDimensions * 1.5f;
            Texture = VellaViaBase.ContentManager.Load<Texture2D>("Box");
            Origin = Vector2.Zero;
            // The vertical scale makes the box three character heights tall, whatever the texture
            // height.
            Scale = new Vector2(1, m_charDimensions.Y * 3.0f / Texture.Height);

            // we expand the sprite so scale it differently depending on the text size
            m_splitRectangles[0] = new Rectangle(0, 0, 4, Texture.Height + 1);
            // Slices are a 4 pixel left cap, the middle without both caps, and a 4 pixel right
            // cap, each one pixel taller than the texture.
            m_splitRectangles[1] = new Rectangle(4, 0, Texture.Width - 8, Texture.Height + 1);
            m_splitRectangles[2] = new Rectangle(Texture.Width - 4, 0, 4, Texture.Height + 1);
        }

        public override void Update()
        {
            if (m_document.CursorPosition == 0)
            {
                IsVisible = false;
            }
            // check if we need to break off e.g. the cursor has moved
            else if (m_breakPosition != -1)
            {
                // Any move, typing included, clears the break; IsVisible stays false this frame
                // and turns true on the next Update.
                if (m_document.CursorPosition != m_breakPosition)
                {
                    m_breakPosition = -1;
                }
                else
                {
                    IsVisible = false;
                }
            }
            else
            {
                IsVisible = true;
            }

            m_engine.Update();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (IsVisible)
            {
                if (VellaViaBase.Input.CurrentKeyboardState.IsKeyDown(Keys.LeftShift) &&
                    VellaViaBase.Input.CurrentKeyboardState.IsKeyDown(Keys.RightShift))
                {
                    // paste block is active and we shouldn't suggest while in this mode
                    return;
                }

                // Example: "the", "a" and "" join to "the a ", length 6.
                var textToDraw = m_engine.Suggestions.Aggregate((a, b) => a + ' ' + b);

                // position the sprite according its contents
                Position = m_charDimensions;
                for (int i = 0; i < m_splitRectangles.Length; i++)
                {
                    SourceRectangle = m_splitRectangles[i];
                    if (i == 1)
                    {
                        // Only the middle slice stretches, to one character more than the text: 7
                        // characters for "the a ", divided by the slice's pixel width.
                        Scale.X = m_charDimensions.X * (textToDraw.Length + 1) / SourceRectangle.Value.Width;
                    }
                    else
                    {
                        Scale.X = 1.0f;
                    }

                    base.Draw(spriteBatch);

                    // Each slice starts where the previous one ended, at its drawn width.
                    Position.X += SourceRectangle.Value.Width * Scale.X;
                }

                spriteBatch.DrawString(m_font, textToDraw, m_wordPositionOffset, Color.Yellow);
            }
        }
    }
}
