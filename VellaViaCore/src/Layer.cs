/*
 * Holds one group of sprites and runs them each frame. Sprites enter through a pending queue and
 * join the live list, with their input behaviors, at the start of the next Update; expired sprites
 * are collected during the update pass and removed, with their input behaviors, after it.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace VellaVia.Core
{
    public class Layer
    {
        /// <summary>
        /// Sort key used by LayerComparer; LayeredScreen keeps its layers in ascending order of
        /// this value, so lower values update and draw first.
        /// </summary>
        public float ZOrder;
        public string Name;

        #region Fields (4)

        private readonly List<Sprite> m_expired = new List<Sprite>();
        /// <summary>
        /// Sprites added with AddSprite wait here, so adding one from inside a sprite's Update does
        /// not change m_sprites while it is being enumerated.
        /// </summary>
        private readonly Queue<Sprite> m_pending = new Queue<Sprite>();
        private readonly List<Sprite> m_sprites = new List<Sprite>();

        /// <summary>
        /// Input behaviors of the live sprites, kept in step with m_sprites by Update.
        /// </summary>
        private readonly List<Behavior> m_inputBehaviors = new List<Behavior>();

        #endregion Fields (4)

        public class LayerComparer : IComparer<Layer>
        {
            public static readonly IComparer<Layer> ZOrderComparison = new LayerComparer();

            public int Compare(Layer x, Layer y)
            {
                return x.ZOrder.CompareTo(y.ZOrder);
            }
        }

        public Layer(string name)
        {
            Name = name;
        }

        public void Initialize()
        {
            m_pending.Clear();
            m_sprites.Clear();
            m_expired.Clear();
            m_inputBehaviors.Clear();
        }

        public void LoadContent()
        {
            // Pending sprites are included because sprites added before the first Update are still
            // queued.
            foreach (var sprite in m_sprites.Concat(m_pending))
            {
                sprite.LoadContent();
            }
        }

        public void UnloadContent()
        {
            foreach (var sprite in m_sprites.Concat(m_pending))
            {
                sprite.UnloadContent();
            }
        }

        public void AddSprite(Sprite sprite)
        {
            m_pending.Enqueue(sprite);
        }

        public void Update()
        {
            while (m_pending.Count > 0)
            {
                var sprite = m_pending.Dequeue();
                m_sprites.Add(sprite);

                foreach (var behavior in sprite.Behaviors.Where(b => b.Type.HasFlag(BehaviorType.Input)))
                {
                    m_inputBehaviors.Add(behavior);
                }
            }

            foreach (var sprite in m_sprites)
            {
                // Expired is tested first; its value spans the low 28 bits, so HasFlag is true
                // only when all of them are set, and an expired sprite also reports Enabled.
                if (sprite.State.HasFlag(SpriteState.Expired))
                {
                    m_expired.Add(sprite);
                }
                else if (sprite.State.HasFlag(SpriteState.Enabled))
                {
                    sprite.Update();
                }
            }

            if (m_expired.Count > 0)
            {
                foreach(var sprite in m_expired)
                {
                    m_sprites.Remove(sprite);

                    foreach(var behavior in sprite.Behaviors.Where(b => b.Type.HasFlag(BehaviorType.Input)))
                    {
                        m_inputBehaviors.Remove(behavior);
                    }
                }
                m_expired.Clear();
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (var sprite in m_sprites)
            {
                sprite.Draw(spriteBatch);
            }
        }

        public void HandleInput(List<TouchLocation> touches)
        {
            foreach(var touch in touches)
            {
                // Any stops at the first behavior whose HandleTouch returns true, and a handled
                // touch ends the loop, so later touches in the list are not offered to this layer.
                var handled = m_inputBehaviors.Any(behavior => behavior.HandleTouch(touch));
                if (handled)
                {
                    break;
                }
            }
        }
    }
}
