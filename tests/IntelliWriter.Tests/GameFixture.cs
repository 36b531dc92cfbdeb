using System;
using System.Linq;
using IntelliWriter.Core;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IntelliWriter.Tests
{
    /// <summary>
    /// A save and open handler that keeps the text instead of showing a dialog.
    /// </summary>
    public class MemorySaveOpenHandler : ISaveOpenHandler
    {
        public string Saved;
        public string ToOpen;

        public bool Save(string text)
        {
            Saved = text;
            return true;
        }

        public bool Open(out string text)
        {
            text = ToOpen ?? string.Empty;
            return ToOpen != null;
        }
    }

    /// <summary>
    /// The real game, created once under the X display and run one frame, so that the graphics
    /// device, the content and the model are loaded for every test that needs them.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public readonly MemorySaveOpenHandler Handler = new MemorySaveOpenHandler();
        public readonly IntelliWriterGame Game;
        public readonly Color[] FirstFrameCentre;

        public GameFixture()
        {
            Game = new IntelliWriterGame(Handler);
            Game.RunOneFrame();
            FirstFrameCentre = Centre();
        }

        /// <summary>
        /// The 40 by 40 pixels in the middle of the last frame drawn.
        /// </summary>
        public Color[] Centre()
        {
            var data = new Color[40 * 40];
            Game.GraphicsDevice.GetBackBufferData(new Rectangle(580, 318, 40, 40), data, 0, data.Length);
            return data;
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
