/*
 * Maps between world and viewport coordinates for one viewport: the camera centre is clamped to
 * WorldArea, Update rebuilds WorldToViewPort from that centre and VisibleWorldDimension, and
 * ToWorldCoordinates applies the inverse. Update must run after SetPosition or MovePosition for
 * the matrix to follow the new centre.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VellaVia.Core
{
    public class Camera
    {
        public Rectangle WorldArea = new Rectangle(0, 0, 1, 1);
        public Viewport ViewPort;

        public Vector2 VisibleWorldDimension;
        private Vector2 m_centerWorld;

        public Camera(Rectangle viewPortArea)
        {
            ViewPort = new Viewport(viewPortArea);
            // Starts at 1:1, one world unit per viewport pixel.
            VisibleWorldDimension = new Vector2(ViewPort.Width, ViewPort.Height);

            // The centre may range over this whole rectangle, edges included; nothing keeps the
            // visible area itself inside it.
            WorldArea = viewPortArea;
        }

        public Matrix WorldToViewPort { get; private set; }

        public float ViewPortHeightWidthRatio { get { return (float)ViewPort.Height / ViewPort.Width; } }

        public Matrix ViewPortToWorld { get { return Matrix.Invert(WorldToViewPort); } }

        public void SetPosition(Vector2 worldPosition)
        {
            m_centerWorld = worldPosition;
            EnforceBounds();
        }

        public void MovePosition(Vector2 delta)
        {
            // Subtracted, so a delta of (10, 0) moves the centre 10 world units to the left.
            m_centerWorld -= delta;
            EnforceBounds();
        }

        private void EnforceBounds()
        {
            if (m_centerWorld.X < WorldArea.Left)
            {
                m_centerWorld.X = WorldArea.Left;
            }
            else if (m_centerWorld.X > WorldArea.Right)
            {
                m_centerWorld.X = WorldArea.Right;
            }

            if (m_centerWorld.Y < WorldArea.Top)
            {
                m_centerWorld.Y = WorldArea.Top;
            }
            else if (m_centerWorld.Y > WorldArea.Bottom)
            {
                m_centerWorld.Y = WorldArea.Bottom;
            }
        }

        public void SwitchTo()
        {
            VellaViaBase.Graphics.GraphicsDevice.Viewport = ViewPort;
        }

        public void Update()
        {
            WorldToViewPort = Matrix.Identity;

            // Centre to origin, scale to pixels, then origin to viewport middle; with row vectors
            // the leftmost factor applies first. Example: 800 pixels wide showing 400 world units
            // gives scale 2, so a point 10 units right of the centre lands at x = 20 + 400 = 420.
            WorldToViewPort *= Matrix.CreateTranslation(-m_centerWorld.X, -m_centerWorld.Y, 0);
            WorldToViewPort *= Matrix.CreateScale(ViewPort.Width / VisibleWorldDimension.X,
                ViewPort.Height / VisibleWorldDimension.Y, 1);
            WorldToViewPort *= Matrix.CreateTranslation(ViewPort.Width * 0.5f, ViewPort.Height * 0.5f, 0);
        }

        public Vector2 ToWorldCoordinates(Point position)
        {
            var asVector = new Vector2(position.X, position.Y);
            return Vector2.Transform(asVector, ViewPortToWorld);
        }
    }
}
