/*
 * Checks the window's start on the shared game: a 1200 by 675 back buffer, a first-frame centre
 * darker than the grey paper, and within at most 200 more frames a centre showing that grey
 * together with a bright red caret pixel. Frames run by other tests on the shared fixture count
 * toward the fade, and the loop stops early once grey appears.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace IntelliWriter.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameFixture m_fixture;

        public StartTests(GameFixture fixture)
        {
            m_fixture = fixture;
        }

        [Fact]
        public void WindowFadesInFromBlackToGreyPaperWithTheCaretInTheMiddle()
        {
            var grey = new Color(64, 64, 64, 64);
            Assert.Equal(1200, m_fixture.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
            Assert.Equal(675, m_fixture.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
            Assert.All(m_fixture.FirstFrameCentre, c => Assert.True(c.R < grey.R));

            for (int i = 0; i < 200 && !m_fixture.Centre().Contains(grey); i++)
            {
                m_fixture.Game.RunOneFrame();
            }

            var centre = m_fixture.Centre();
            Assert.Contains(grey, centre);
            Assert.Contains(centre, c => c.R > 200);
        }
    }
}
