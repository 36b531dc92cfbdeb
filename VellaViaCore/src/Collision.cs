/*
 * Abstract collision shape tied to its sprite: subclasses test another shape, filling normal and
 * distance, or a single point.
 */
using Microsoft.Xna.Framework;

namespace VellaVia.Core
{
    public abstract class Collision
    {
        public Sprite Sprite;

        protected Collision(Sprite sprite)
        {
            Sprite = sprite;
        }

        public abstract bool CollidingWith(Collision rhs, ref Vector2 normal, ref float distance);
        public abstract bool CollidingWith(Vector2 rhs);
    }
}
