/*
 * Spins its sprite: each update adds acceleration to rotational velocity, then adds that velocity
 * to Sprite.Rotation, both scaled by elapsed seconds.
 */
namespace VellaVia.Core.Behaviors
{
    public class AngularAccellerationBehavior : Behavior
    {
        public float RotationalAcceleration;
        public float RotationalVelocity;

        public AngularAccellerationBehavior(Sprite sprite)
            : base(sprite)
        {
        }

        public override void Initialize()
        {
            // Unlike the linear behavior, Initialize leaves both values unchanged.
            Type = BehaviorType.Updateable;
        }

        public override void Update()
        {
            RotationalVelocity += RotationalAcceleration * VellaViaBase.ElapsedGameTimeSeconds;
            Sprite.Rotation += RotationalVelocity * VellaViaBase.ElapsedGameTimeSeconds;
        }
    }
}
