/*
 * Sets the window size and frame rate, then builds the edit screen with a camera covering the back
 * buffer. The screen appears through a queued ChangeToEditScreen message, whose handler adds it to
 * ScreenManager and fades it in.
 */
using System.Resources;

using VellaVia.Core;
using Microsoft.Xna.Framework;

namespace IntelliWriter.Core
{
    public class IntelliWriterGame : VellaViaBase
    {
        private EditScreen m_editScreen;
        private readonly ISaveOpenHandler m_saveOpenHandler;

        public IntelliWriterGame(ISaveOpenHandler saveOpenHandler)
        {
            m_saveOpenHandler = saveOpenHandler;
            IsMouseVisible = true;
            // 166666 ticks of 100 ns are about 16.7 ms, a target of roughly 60 frames per second.
            TargetElapsedTime = System.TimeSpan.FromTicks(166666L);
            Graphics.PreferredBackBufferWidth = 1200;
            Graphics.PreferredBackBufferHeight = 675;
            Graphics.ApplyChanges();

            BackgroundColor = new Color(64, 64, 64, 64);
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            var cam = new Camera(new Microsoft.Xna.Framework.Rectangle(0, 0, Graphics.PreferredBackBufferWidth, Graphics.PreferredBackBufferHeight));

            m_editScreen = new EditScreen(m_saveOpenHandler);
            m_editScreen.Initialize(cam);
            m_editScreen.LoadContent();


            // The handler is registered before the message is queued, so it is in place when that
            // message is handled.
            MessageQueue.Instance.AddMessageHandler((int)MessageTypes.ChangeToEditScreen, HandleChangeToEditScreen);
            MessageQueue.Instance.EnqueueMessage((int)MessageTypes.ChangeToEditScreen, null);
        }

        protected override void Update()
        {
            // Refreshes the input state for this frame.
            Input.Update();
        }

        protected override void Draw()
        {

        }

        private void HandleChangeToEditScreen(MessageQueue.Message message)
        {
            ScreenManager.AddScreen(m_editScreen);
            m_editScreen.FadeIn();
        }
    }
}
