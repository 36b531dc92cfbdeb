/*
 * Base for sprite components: it holds the owning sprite, names itself after its runtime class,
 * and offers empty lifecycle, update, draw and touch hooks for subclasses.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace VellaVia.Core
{
    public abstract class Behavior
    {
        public string Name;
        protected Sprite Sprite;
        public BehaviorType Type;

        protected Behavior(Sprite sprite)
        {
            Sprite = sprite;
            Name = GetType().Name;
        }

        public virtual void Initialize()
        {
        }

        public virtual void LoadContent()
        {
        }

        public virtual void UnloadContent()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
        }

        /// <summary>
        /// True means the touch was consumed; the base consumes none.
        /// </summary>
        public virtual bool HandleTouch(TouchLocation touch)
        {
            return false;
        }
    }
}
