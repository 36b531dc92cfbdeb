/*
 * Circle shape centred on the sprite's Position: circles overlap when their centre distance is
 * below the sum of radii, and a point hits when it lies strictly inside the radius. Disabled
 * sprites never collide, and shapes other than circles always return false.
 */
using Microsoft.Xna.Framework;

namespace VellaVia.Core.Collisions
{
    public class CircleCollision : Collision
    {
        public CircleCollision(Sprite parent) : base(parent)
        {
            // Half the scaled source width; SourceRectangle must be set, since .Value throws on
            // null. A 32-wide source at scale 2 gives 32.
            Radius = parent.SourceRectangle.Value.Width*0.5f*parent.Scale.X;
        }

        public float Radius { get; set; }

        public override bool CollidingWith(Collision rhs, ref Vector2 normal, ref float distance)
        {
            var asCircle = rhs as CircleCollision;
            return asCircle != null && CollidesWith(asCircle, ref normal, ref distance);
        }

        private bool CollidesWith(CircleCollision rhs, ref Vector2 normal, ref float distance)
        {
            if (Sprite.State.HasFlag(SpriteState.Enabled) &&
                rhs.Sprite.State.HasFlag(SpriteState.Enabled))
            {
                var minDistance = (Radius + rhs.Radius);
                // Comparing squared distances avoids a square root when there is no hit.
                var minDistanceSquared = minDistance*minDistance;
                var delta = rhs.Sprite.Position - Sprite.Position;
                var distToMeSquared = delta.LengthSquared();

                if (distToMeSquared < minDistanceSquared)
                {
                    normal = delta;

                    // If the distance is zero, the normalize method returns NaN which propagates
                    if (normal != Vector2.Zero)
                    {
                        normal.Normalize();
                    }

                    // Penetration depth plus one: radii 10 and 10 with centres 15 apart give 20 -
                    // 15 + 1 = 6.
                    distance = minDistance - delta.Length() + 1;

                    return true;
                }
            }
            return false;
        }

        public override bool CollidingWith(Vector2 rhs)
        {
            if (Sprite.State.HasFlag(SpriteState.Enabled))
            {
                var delta = rhs - Sprite.Position;
                return delta.Length() < Radius;
            }

            return false;
        }
    }
}
