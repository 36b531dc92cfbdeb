/*
 * Integrates motion for its sprite: velocity first gains acceleration, then position gains the new
 * velocity, each scaled by elapsed seconds.
 */
using Microsoft.Xna.Framework;

namespace VellaVia.Core.Behaviors
{
    public class AccellerationBehavior : Behavior
    {
        public Vector2 Acceleration;
        public Vector2 Velocity;

        public AccellerationBehavior(Sprite sprite)
            : base(sprite)
        {
        }

        public override void Initialize()
        {
            Type = BehaviorType.Updateable;
            // Zeroing here discards values set before AddBehavior, which calls Initialize.
            Velocity = Acceleration = Vector2.Zero;
        }

        public override void Update()
        {
            Velocity += Acceleration * VellaViaBase.ElapsedGameTimeSeconds;
            Sprite.Position += Velocity * VellaViaBase.ElapsedGameTimeSeconds;
        }
    }
}
