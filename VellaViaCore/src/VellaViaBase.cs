/*
 * Game base that publishes shared services as statics and fixes the frame order: Update stores
 * elapsed seconds, reads input, handles queued messages, updates screens, then calls the subclass
 * Update. Draw clears, draws screens, then the subclass, then the debug log on top.
 */
using VellaVia.Core.Debug;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VellaVia.Core
{
	public abstract class VellaViaBase : Microsoft.Xna.Framework.Game
	{
	    /// <summary>
	    /// Set by the constructor, so it holds the most recently created game.
	    /// </summary>
	    public static VellaViaBase Instance { get; private set; }

	    public static float ElapsedGameTimeSeconds;
	    public static bool IsPixelAligned = false;
		public static Microsoft.Xna.Framework.Content.ContentManager ContentManager;
		public static ScreenLog Log;
		public static GraphicsDeviceManager Graphics;

		protected ScreenManager ScreenManager;
		public static Input Input;

        /// <summary>
        /// Null skips clearing the screen each frame.
        /// </summary>
        protected Color? BackgroundColor = Color.Black;

		protected VellaViaBase()
		{
			Graphics = new GraphicsDeviceManager(this);
			Content.RootDirectory = "Content";
            Instance = this;
		}

		protected override void LoadContent()
		{
			ContentManager = Content;

			ScreenManager = new ScreenManager();
			ScreenManager.LoadContent();

			Log = new ScreenLog();
			Log.Initialize();
			Log.LoadContent();

			Input = new Input();
		}

		protected override void UnloadContent()
		{
			ContentManager = null;
		}

		protected override void Update(GameTime gameTime)
		{
			// Set first so everything updated later in this frame sees the same elapsed time.
			ElapsedGameTimeSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            Input.Update();

            MessageQueue.Instance.HandleMessages();
            ScreenManager.Update();
			Update();
		}

		protected override void Draw(GameTime gameTime)
		{
		    if (BackgroundColor.HasValue)
		    {
                GraphicsDevice.Clear(BackgroundColor.Value);
            }
			ScreenManager.Draw();
			Draw();
			Log.Draw();
		}

		protected abstract void Update();
		protected abstract void Draw();
	}
}
