/*
 * Sprite that builds its own texture on load instead of reading one from content: a 16 by 16 image
 * in two colours drawn as a crosshair. Origin is set to the texture's middle, so Position marks
 * the cross point and rotation turns around it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VellaVia.Core
{
    public class IndicatorSprite : Sprite
    {
        /// <summary>
        /// First colour fills the background, the second draws the cross lines.
        /// </summary>
        private readonly Color m_c1 = Color.White;
        private readonly Color m_c2 = Color.Black;

        /// <summary>
        /// Needs VellaViaBase.Graphics to hold a GraphicsDevice, so it must run after the game's
        /// device exists.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            // Create a 16 x 16 texture with a crosshair in it.

            Texture = new Texture2D(VellaViaBase.Graphics.GraphicsDevice, 16, 16);
            // Row-major pixels: columns 7-8 and rows 7-8 use the second colour, forming a
            // two-pixel cross.
            Texture.SetData(new[]
            {   // Row 0
                    m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c2, m_c2, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1,
                    // Row 1
                    m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c2, m_c2, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1,
                    // Row 2
                    m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c2, m_c2, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1,
                    // Row 3
                    m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c2, m_c2, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1,
                    // Row 4
                    m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c2, m_c2, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1,
                    // Row 5
                    m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c2, m_c2, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1,
                    // Row 6
                    m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c2, m_c2, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1,
                    // Row 7
                    m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2,
                    // Row 8
                    m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2, m_c2,
                    // Row 9
                    m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c2, m_c2, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1,
                    // Row 10
                    m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c2, m_c2, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1,
                    // Row 11
                    m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c2, m_c2, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1,
                    // Row 12
                    m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c2, m_c2, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1,
                    // Row 13
                    m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c2, m_c2, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1,
                    // Row 14
                    m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c2, m_c2, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1,
                    // Row 15
                    m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c2, m_c2, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1, m_c1
                });
            // Whole texture as the source, which Size and CircleCollision read through
            // SourceRectangle.Value.
            SourceRectangle = new Rectangle(0, 0, Texture.Width, Texture.Height);
            // Origin (8, 8); the cross covers pixel columns and rows 7 and 8, which span 7 to 9,
            // so its centre sits exactly at 8.
            Origin = new Vector2(SourceRectangle.Value.Width / 2.0f, SourceRectangle.Value.Height / 2.0f);
        }
    }
}
