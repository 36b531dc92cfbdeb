/*
 * Drives the edit screen's document, paper, suggestion sprite and keyboard handler with simulated
 * keyboard states, then checks the text, cursor, suggestions, saves, opens and drawn pixels that
 * result. Input changes only in Frame: it moves the current keyboard state to the previous one,
 * sets the new keys and updates the handler, paper and suggestions in that order; Press and Type
 * are built on it. Each test gets new parts from the constructor, but the game, its graphics
 * device and the memory save and open handler come from the shared "Game" collection fixture.
 */
using System.Linq;
using IntelliWriter.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using VellaVia.Core;
using Xunit;

namespace IntelliWriter.Tests
{
    /// <summary>
    /// The edit screen's parts joined as EditScreen joins them, with key states set on the input
    /// frame by frame as Input.Update would.
    /// </summary>
    [Collection("Game")]
    public class EditorTests
    {
        private readonly GameFixture m_fixture;
        private readonly Document m_document = new Document();
        private readonly Paper m_paper;
        private readonly SuggestionsSprite m_suggestions;
        private readonly KeyboardHandler m_keys;

        /// <summary>
        /// xUnit runs this constructor before every test, so each test starts from an empty
        /// document; the static input is replaced first so keys left down by an earlier test do not
        /// carry over.
        /// </summary>
        public EditorTests(GameFixture fixture)
        {
            m_fixture = fixture;
            VellaViaBase.Input = new Input();
            m_paper = new Paper(m_document, 1200);
            m_paper.Initialize();
            m_paper.LoadContent();
            m_suggestions = new SuggestionsSprite(m_document);
            m_suggestions.Initialize();
            m_suggestions.LoadContent();
            // The handler gets the fixture's memory handler, so Ctrl+S and Ctrl+O store and read
            // strings rather than showing dialogs.
            m_keys = new KeyboardHandler(m_document, m_suggestions, fixture.Handler);
            // An empty first frame makes the previous keyboard state all keys up before a test's
            // first press.
            Frame();
        }

        /// <summary>
        /// The document's characters joined in order, line breaks included, e.g. "Hi1!,?\nA".
        /// </summary>
        private string Text
        {
            get { return new string(m_document.Characters.ToArray()); }
        }

        private void Frame(params Keys[] keys)
        {
            // Copied before the new state is set, as Input.Update would, so a key held over two
            // frames is down in both states and is not typed again.
            VellaViaBase.Input.PreviousKeyboardState = VellaViaBase.Input.CurrentKeyboardState;
            VellaViaBase.Input.CurrentKeyboardState = new KeyboardState(keys);
            // The handler runs first, so the paper and suggestions update against the text as
            // edited in this same frame.
            m_keys.Update();
            m_paper.Update();
            m_suggestions.Update();
        }

        /// <summary>
        /// A down frame followed by an up frame, so pressing the same keys twice in a row gives two
        /// separate presses.
        /// </summary>
        private void Press(params Keys[] keys)
        {
            Frame(keys);
            Frame();
        }

        private void Type(string text)
        {
            foreach (var ch in text)
            {
                // Space, period and newline have their own keys; any other character is
                // upper-cased and cast to Keys, which works for letters and digits because Keys.A
                // to Keys.Z and Keys.D0 to Keys.D9 share their character codes, e.g. 'h' becomes
                // (Keys)'H'.
                var key = ch == ' ' ? Keys.Space : ch == '.' ? Keys.OemPeriod : ch == '\n' ? Keys.Enter : (Keys)char.ToUpperInvariant(ch);
                // Shift goes down in the same frame as the letter, so "Hi" is Shift+H, then I.
                Press(char.IsUpper(ch) ? new[] { Keys.LeftShift, key } : new[] { key });
            }
        }

        /// <summary>
        /// Compares position, line and column as one array so a failure shows all three.
        /// </summary>
        private void AssertCursor(int position, int line, int column)
        {
            Assert.Equal(new[] { position, line, column }, new[] { m_document.CursorPosition, m_document.CursorLine, m_document.CursorColumn });
        }

        [Fact]
        public void TypingGivesLettersDigitsSymbolsAndEdits()
        {
            Type("Hi");
            Press(Keys.D1);
            Press(Keys.LeftShift, Keys.D1);
            Press(Keys.OemComma);
            Press(Keys.RightShift, Keys.OemQuestion);
            Press(Keys.Enter);
            Press(Keys.CapsLock);
            Type("aBc");
            Press(Keys.Back);
            Press(Keys.Left);
            Press(Keys.Delete);

            Assert.Equal("Hi1!,?\nA", Text);
            Assert.Equal(new[] { "Hi1!,?", "A" }, m_document.Lines);
        }

        [Fact]
        public void CapsLockCapitalisesEveryLetterHoweverManyKeysAreDown()
        {
            Press(Keys.CapsLock);
            // Only keys that go down in a frame are typed: A held from the last frame is not
            // repeated, and Shift with caps lock gives lower case, so the frames type A, B, c,
            // then d and e together.
            Frame(Keys.A);
            Frame(Keys.A, Keys.B);
            Frame(Keys.A, Keys.B, Keys.LeftShift, Keys.C);
            Frame(Keys.LeftShift, Keys.D, Keys.E);
            Frame();

            Assert.Equal("ABcde", Text);
        }

        [Fact]
        public void CursorMovesOverWrappedLines()
        {
            m_document.MaxCharactersPerLine = 10;
            Type("hello world this is a test");
            Assert.Equal(new[] { "hello ", "world this", " is a test" }, m_document.Lines);
            AssertCursor(26, 2, 10);

            Press(Keys.Up);
            AssertCursor(16, 1, 10);
            Press(Keys.Home);
            Press(Keys.Right);
            AssertCursor(7, 1, 1);
            Press(Keys.Up);
            AssertCursor(1, 0, 1);
            Press(Keys.End);
            AssertCursor(6, 0, 6);
            Press(Keys.Down);
            AssertCursor(12, 1, 6);
            Press(Keys.End);
            AssertCursor(16, 1, 10);
            Press(Keys.LeftControl, Keys.Home);
            AssertCursor(0, 0, 0);
            Press(Keys.LeftControl, Keys.End);
            AssertCursor(26, 2, 10);
        }

        [Fact]
        public void CursorMovesOverLinesOfOtherLengths()
        {
            Type("ab\nabcd\n\nab");
            Press(Keys.Up);
            AssertCursor(8, 2, 0);
            // Going up from the empty line keeps its column 0, not the column 2 held before it.
            Press(Keys.Up);
            AssertCursor(3, 1, 0);
            Press(Keys.End);
            Press(Keys.Up);
            AssertCursor(2, 0, 2);
            Press(Keys.Down);
            AssertCursor(5, 1, 2);
            Press(Keys.LeftControl, Keys.Home);
            Press(Keys.Down);
            AssertCursor(3, 1, 0);
            Press(Keys.Down);
            AssertCursor(8, 2, 0);
        }

        [Fact]
        public void CursorInTextEndingInANewline()
        {
            // A text deleted to nothing has its cursor at line 0, column 0, where Home leaves it.
            Type("x");
            Press(Keys.Back);
            AssertCursor(0, 0, 0);
            Press(Keys.Home);
            Type("abc\n");
            AssertCursor(4, 1, 0);
            Press(Keys.End);
            AssertCursor(4, 1, 0);

            Press(Keys.Up);
            AssertCursor(0, 0, 0);
            Type("x");
            AssertCursor(1, 0, 1);
            Assert.Equal("xabc\n", Text);
        }

        [Fact]
        public void WordsAroundTheCursor()
        {
            // An empty document has no current word (null), while after a space the current word
            // is the empty string.
            Assert.Null(m_document.GetCurrentWord());
            Type("one two th");
            Assert.Equal("two", m_document.GetLastWord());
            Assert.Equal("th", m_document.GetCurrentWord());
            Type(" ");
            Assert.Equal("th", m_document.GetLastWord());
            Assert.Equal(string.Empty, m_document.GetCurrentWord());
            Press(Keys.LeftControl, Keys.Home);
            // After one Right the current word is only the part before the cursor, "o" of "one",
            // and no earlier word exists, so the last word is null.
            Press(Keys.Right);
            Assert.Null(m_document.GetLastWord());
            Assert.Equal("o", m_document.GetCurrentWord());
        }

        [Fact]
        public void SuggestionsFollowTheTextAndHideAtTheStartAndAfterEscape()
        {
            // A separate engine over the same document; its Update is called by hand after typing,
            // since Frame does not run it.
            var engine = new SuggestionEngine(m_document);
            engine.LoadContent();
            Assert.False(m_suggestions.IsVisible);

            Type("the ");
            engine.Update();
            Assert.True(m_suggestions.IsVisible);
            Assert.Equal(new[] { "park", "city", "train" }, engine.Suggestions);
            Type("pa");
            engine.Update();
            Assert.Equal(new[] { "park", "paper", "path" }, engine.Suggestions);
            // After ". " the next word starts a sentence, so the completions of "th" come
            // capitalised, matching the model's _START completions in PrognosticatorTests.
            Type("rk. th");
            engine.Update();
            Assert.Equal(new[] { "The", "Thank", "Through" }, engine.Suggestions);

            // Escape hides the list and moving the cursor shows it again.
            Press(Keys.Escape);
            Assert.False(m_suggestions.IsVisible);
            Press(Keys.Left);
            Assert.True(m_suggestions.IsVisible);
        }

        [Fact]
        public void TabCyclesThroughSuggestionsAndEscapePutsTheTypedWordBack()
        {
            Type("the pa");
            // Tab replaces the typed "pa" with each of the three suggestions in turn, and a fourth
            // Tab brings back "pa", a cycle of four.
            Press(Keys.Tab);
            Assert.Equal("the park", Text);
            Press(Keys.Tab);
            Press(Keys.Tab);
            Assert.Equal("the path", Text);
            Press(Keys.Tab);
            Assert.Equal("the pa", Text);
            Press(Keys.Tab);
            Press(Keys.Tab);
            // Escape during the cycle restores the typed word; with the list hidden by Escape, the
            // next Tab inserts four spaces instead.
            Press(Keys.Escape);
            Assert.Equal("the pa", Text);

            Press(Keys.Tab);
            Assert.Equal("the pa    ", Text);
        }

        [Fact]
        public void AnotherKeyKeepsTheSuggestionAndALaterEscapeKeepsTheText()
        {
            Type("the pa");
            Press(Keys.Tab);
            // Typing after a Tab keeps the chosen word, so the later Escape leaves the text
            // unchanged.
            Type(" tr");
            Assert.Equal("the park tr", Text);
            Press(Keys.Escape);
            Assert.Equal("the park tr", Text);
        }

        [Fact]
        public void CtrlSSavesAndCtrlOOpens()
        {
            Type("Saved text\nhere");
            // Frame rather than Press leaves Ctrl and S down, so the following Press begins with a
            // frame where they are still held.
            Frame(Keys.LeftControl, Keys.S);
            Assert.Equal("Saved text\nhere", m_fixture.Handler.Saved);
            // Holding the keys for another frame saves no second time.
            m_fixture.Handler.Saved = null;
            Press(Keys.LeftControl, Keys.S);
            Assert.Null(m_fixture.Handler.Saved);

            m_fixture.Handler.ToOpen = "opened\ntext";
            Press(Keys.RightControl, Keys.O);
            // Reset because the handler is shared by every test in the collection.
            m_fixture.Handler.ToOpen = null;
            Assert.Equal("opened\ntext", Text);
            AssertCursor(11, 1, 4);
        }

        /// <summary>
        /// Renders the paper and suggestions into an off-screen 1200 by 675 target, translated by
        /// (600, 337) so world point (0, 0) lands at pixel (600, 337), and returns the pixels row
        /// by row.
        /// </summary>
        private Color[] Draw()
        {
            var device = m_fixture.Game.GraphicsDevice;
            using var target = new RenderTarget2D(device, 1200, 675);
            using var batch = new SpriteBatch(device);
            device.SetRenderTarget(target);
            device.Clear(Color.Black);
            batch.Begin(transformMatrix: Matrix.CreateTranslation(600, 337, 0));
            m_paper.Draw(batch);
            m_suggestions.Draw(batch);
            batch.End();
            // The back buffer is set again before the target's pixels are read.
            device.SetRenderTarget(null);
            var pixels = new Color[1200 * 675];
            target.GetData(pixels);
            return pixels;
        }

        /// <summary>
        /// The width 1200 is fixed in the index, so the area must lie within the 1200 by 675 pixels
        /// Draw returns.
        /// </summary>
        private static bool Any(Color[] pixels, Rectangle area, System.Func<Color, bool> test)
        {
            return Enumerable.Range(area.Top, area.Height).Any(y => Enumerable.Range(area.Left, area.Width).Any(x => test(pixels[y * 1200 + x])));
        }

        [Fact]
        public void BothShiftsShowTheWholeBlockWithoutCaretOrSuggestions()
        {
            // After a space only the caret is drawn at the sprite position.
            Type("we walk ");
            var caret = new Rectangle(600, 337, 8, 20);
            var normal = Draw();
            Assert.True(Any(normal, caret, c => c.R > 200));
            Assert.True(Any(normal, new Rectangle(0, 0, 1200, 675), c => c == Color.Yellow));

            // Set without a Frame, so no Update sees both shifts and the change in the picture
            // comes from Draw reading the current keyboard state.
            VellaViaBase.Input.CurrentKeyboardState = new KeyboardState(Keys.LeftShift, Keys.RightShift);
            var block = Draw();
            // With both shifts down no red caret remains at the sprite position and no yellowish
            // pixel anywhere, while red now appears 300 pixels left of centre.
            Assert.False(Any(block, caret, c => c.R > 200));
            Assert.False(Any(block, new Rectangle(0, 0, 1200, 675), c => c.B < 100 && c.G > 200));
            Assert.True(Any(block, new Rectangle(300, 337, 80, 20), c => c.R > 200));
        }
    }
}
