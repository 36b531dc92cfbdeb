/*
 * Base drawable object: holds transform, texture and colour fields, owns a list of behaviors it
 * updates, and draws itself through a caller's SpriteBatch. Behaviors enter through AddBehavior,
 * which initializes and loads them first; Behavior<T> finds the first one of a type, optionally by
 * case-insensitive name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VellaVia.Core
{
    public abstract class Sprite
    {
        private Vector2 m_drawPosition = Vector2.Zero;

        public List<Behavior> Behaviors = new List<Behavior>();
        public Color Color = Color.White;
        public Collision Collision;
        public float Depth;
        public SpriteEffects FlipEffects;
        public bool IsVisible = true;
        public Vector2 Origin = Vector2.Zero;
        public Vector2 Position = Vector2.Zero;
        public float Rotation;
        public Rectangle? SourceRectangle;
        public SpriteState State = SpriteState.Enabled | SpriteState.Visible;
        public Texture2D Texture;
        public Vector2 Scale = Vector2.One;

        public Vector2 Size
        {
            // Scaled size of the source region; throws when SourceRectangle is null.
            get { return new Vector2(SourceRectangle.Value.Width * Scale.X, SourceRectangle.Value.Height * Scale.Y); }
        }

        protected void AddBehavior(Behavior behavior)
        {
            behavior.Initialize();
            behavior.LoadContent();
            Behaviors.Add(behavior);
        }

        public T Behavior<T>() where T : Behavior
        {
            // Returns null when none match, since FirstOrDefault yields the default.
            return (T)Behaviors.FirstOrDefault(b => b is T);
        }

        public T Behavior<T>(string name) where T : Behavior
        {
            return (T)Behaviors.FirstOrDefault(b => b is T && b.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        public virtual void Initialize()
        {
            // Replaces the list, so behaviors added before Initialize are dropped.
            Behaviors = new List<Behavior>();
        }

        public virtual void Update()
        {
            foreach (Behavior b in Behaviors)
            {
                // Only behaviors whose Type includes Updateable run; a ButtonBehavior, typed
                // Input, is skipped here.
                if (b.Type.HasFlag(BehaviorType.Updateable))
                {
                    b.Update();
                }
            }
        }

        public virtual void LoadContent()
        {
        }

        public virtual void UnloadContent()
        {
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            if (!IsVisible)
            {
                return;
            }

            if (VellaViaBase.IsPixelAligned)
            {
                // Only the draw position is rounded, Position keeps its fraction; 10.6 draws at
                // 11, and Math.Round rounds halves to even, so 10.5 draws at 10.
                m_drawPosition.X = (float)Math.Round(Position.X);
                m_drawPosition.Y = (float)Math.Round(Position.Y);
                spriteBatch.Draw(Texture, m_drawPosition, SourceRectangle, Color, Rotation, Origin, Scale, FlipEffects,
                    Depth);
            }
            else
            {
                spriteBatch.Draw(Texture, Position, SourceRectangle, Color, Rotation, Origin, Scale, FlipEffects, Depth);
            }
        }
    }
}
