/*
 * Builds the editing screen: one Document shared by the Paper on the text layer, the
 * SuggestionsSprite on a layer at 0.1, and the KeyboardHandler that edits it. Each frame runs
 * input, then layout, then suggestions. Any exception thrown in Update or Draw is caught and
 * dropped so the next frame still runs.
 */
using VellaVia.Core;
using Microsoft.Xna.Framework.Graphics;

namespace IntelliWriter.Core
{
    public class EditScreen : LayeredScreen
    {
        private const string TextLayerName = "Text";
        private const string SuggestionsLayerName = "Sugg";

        private Paper m_paper;
        private SuggestionsSprite m_suggestions;
        private KeyboardHandler m_keyboardHandler;
        private readonly ISaveOpenHandler m_saveOpenHandler;

        public EditScreen(ISaveOpenHandler saveOpenHandler)
        {
            m_saveOpenHandler = saveOpenHandler;
        }

        public override void Initialize(Camera camera)
        {
            base.Initialize(camera);
            // The world area is set here, before LoadContent, which reads its width to size the
            // Paper.
            camera.WorldArea = camera.ViewPort.Bounds;
            camera.VisibleWorldDimension = new Microsoft.Xna.Framework.Vector2(camera.WorldArea.Width, camera.WorldArea.Height);
            this.FadeOutLevel = 1.0f;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            var textLayer = this.AddLayer(TextLayerName, 0.0f);
            var suggLayer = this.AddLayer(SuggestionsLayerName, 0.1f);

            var document = new Document();

            m_paper = new Paper(document, Camera.WorldArea.Width);
            m_paper.Initialize();
            m_paper.LoadContent();
            textLayer.AddSprite(m_paper);

            m_suggestions = new SuggestionsSprite(document);
            m_suggestions.Initialize();
            m_suggestions.LoadContent();
            suggLayer.AddSprite(m_suggestions);

            m_keyboardHandler = new KeyboardHandler(document, m_suggestions, m_saveOpenHandler);
        }

        public override void Update()
        {
            try
            {
                base.Update();
           
                // The keyboard edits first, so the Paper lays out this frame's text and the
                // suggestions read the words around the new cursor.
                m_keyboardHandler.Update();
                m_paper.Update();
                m_suggestions.Update();
            }
            catch (System.Exception)
            {
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            try
            {
                base.Draw(spriteBatch);
            }
            catch (System.Exception)
            {
            }
        }
    }
}
