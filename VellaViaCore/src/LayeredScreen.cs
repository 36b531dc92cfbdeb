/*
 * Screen that owns named layers and runs them in ascending ZOrder: each frame every layer updates
 * and then handles this frame's world-space touches, and drawing follows the same order, so higher
 * ZOrder layers draw on top.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace VellaVia.Core
{
    public class LayeredScreen : Screen
    {
        /// <summary>
        /// Lookup ignores case, so names differing only in case collide and Dictionary.Add in
        /// AddLayer throws.
        /// </summary>
        public readonly Dictionary<string, Layer> Layers = new Dictionary<string, Layer>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Layer> m_layers = new List<Layer>();

        protected Layer AddLayer(string name, float zorder)
        {
            var layer = new Layer(name) { ZOrder = zorder };
            m_layers.Add(layer);
            // Resorting after every add keeps m_layers ordered; List.Sort is unstable, so layers
            // with equal ZOrder may swap.
            m_layers.Sort(Layer.LayerComparer.ZOrderComparison);
            Layers.Add(name, layer);
            return layer;
        }

        public override void Initialize(Camera camera)
        {
            base.Initialize(camera);
            // Clearing here means subclasses must add their layers after calling base.Initialize.
            m_layers.Clear();
            Layers.Clear();
        }

        public override void LoadContent()
        {
            base.LoadContent();

            foreach (var layer in m_layers)
            {
                layer.LoadContent();
            }
        }

        public override void UnloadContent()
        {
            base.UnloadContent();

            foreach (var layer in m_layers)
            {
                layer.UnloadContent();
            }
        }

        public override void Update()
        {
            base.Update();

            // The camera has updated in base.Update, so the touches map into this frame's world.
            var touches = VellaViaBase.Input.GetInputStateWorld(Camera.ViewPortToWorld);
            foreach (var layer in m_layers)
            {
                layer.Update();
                layer.HandleInput(touches);
            }
        }

        public override void DrawScreen(SpriteBatch spriteBatch)
        {
            foreach (var layer in m_layers)
            {
                layer.Draw(spriteBatch);
            }
        }
    }
}
