/*
 * Polls the keyboard once per call and turns new key presses into edits and cursor moves on the
 * shared Document, completion steps on the SuggestionsSprite, and save or open requests on the
 * ISaveOpenHandler. Update reads Shift and Control first and then sends each newly pressed key
 * either to HandleControlKey, while Ctrl is held, or to the letter, digit or other-key handler.
 * Caps Lock is kept as a flag here, which the letter handler combines with Shift. Every edit goes
 * straight to the document's character list, so its lines and cursor line and column stay as they
 * were at the document's last Update.
 */
using VellaVia.Core;

using Microsoft.Xna.Framework.Input;

namespace IntelliWriter.Core
{
    /// <summary>
    /// Turns key presses into document edits, completion steps and save or open calls.
    /// </summary>
    public class KeyboardHandler
    {
        /// <summary>
        /// Number of spaces Tab inserts when the suggestions are in a break.
        /// </summary>
        private const int TabSpaces = 4;
        /// <summary>
        /// Edits and moves are applied to this document at once; it is not re-laid out here, so Up,
        /// Down, Home and End read the line and column from its last Update.
        /// </summary>
        private readonly Document m_document;
        private readonly SuggestionsSprite m_suggestions;
        private readonly ISaveOpenHandler m_saveOpenHandler;
        public KeyboardHandler(Document document, SuggestionsSprite suggestions, ISaveOpenHandler saveOpenHandler)
        {
            m_document = document;
            m_suggestions = suggestions;
            m_saveOpenHandler = saveOpenHandler;
        }

        public bool IsShiftDown { get; private set; }
        public bool IsControlDown { get; private set; }
        /// <summary>
        /// Flipped on each new CapsLock press and starts false; it is tracked here and not read
        /// from the system.
        /// </summary>
        public bool IsCapsLockOn { get; private set; }

        /// <summary>
        /// Reads keys by polling; a key counts only on the frame it goes from up to down, so
        /// holding it does not repeat.
        /// </summary>
        public void Update()
        {
            // The modifiers are read once before the key loop, so every key handled in this frame
            // sees the same Shift and Control state; either the left or the right key counts.
            IsShiftDown = VellaViaBase.Input.CurrentKeyboardState.IsKeyDown(Keys.LeftShift) ||
                          VellaViaBase.Input.CurrentKeyboardState.IsKeyDown(Keys.RightShift);
            IsControlDown = VellaViaBase.Input.CurrentKeyboardState.IsKeyDown(Keys.LeftControl) ||
                            VellaViaBase.Input.CurrentKeyboardState.IsKeyDown(Keys.RightControl);

            // All keys held in this frame are listed, so several new presses in one frame are each
            // handled in the order this array gives them.
            foreach (var key in VellaViaBase.Input.CurrentKeyboardState.GetPressedKeys())
            {
                // While Ctrl is held a pressed key goes to the control handler on the frame it goes
                // down, and holding it does not repeat.
                if (IsControlDown)
                {
                    if (VellaViaBase.Input.PreviousKeyboardState.IsKeyUp(key))
                    {
                        // Keys handled under Ctrl never reach the Completed call below, so a
                        // completion cycle that is running stays active after Ctrl+S or Ctrl+O.
                        HandleControlKey(key);
                    }
                }
                else
                {
                    // CapsLock still goes on to HandleNonAlphaNumericKey below, which has no case
                    // for it, so it only toggles the flag and types nothing.
                    if (key == Keys.CapsLock && VellaViaBase.Input.PreviousKeyboardState.IsKeyUp(Keys.CapsLock))
                    {
                        IsCapsLockOn = !IsCapsLockOn;
                    }

                    if (VellaViaBase.Input.PreviousKeyboardState.IsKeyUp(key))
                    {
                        if (key >= Keys.A && key <= Keys.Z)
                        {
                            // Shift and Caps Lock cancel out: either one alone gives upper case,
                            // both together or neither give lower case.
                            HandleAlphaKey(key, IsShiftDown != IsCapsLockOn);
                        }
                        else if (key >= Keys.D0 && key <= Keys.D9)
                        {
                            HandleNumericKey(key);
                        }
                        else
                        {
                            // Keys with no case there, such as function keys, change nothing, but
                            // still end a completion cycle below.
                            HandleNonAlphaNumericKey(key);
                        }

                        // Any key except Tab ends the completion cycle, keeping the chosen
                        // suggestion.
                        if (key != Keys.Tab)
                        {
                            m_suggestions.Completed();
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Shift picks the shifted character on the punctuation keys; Caps Lock has no effect on
        /// any key here.
        /// </summary>
        private void HandleNonAlphaNumericKey(Keys key)
        {
            switch (key)
            {
                case Keys.Space:
                    {
                        m_document.AddChar(' ');
                        break;
                    }
                case Keys.Back:
                    {
                        // At the start of the text the document ignores this, so nothing is
                        // removed.
                        m_document.Backspace();
                        break;
                    }
                case Keys.Enter:
                    {
                        // The newline becomes a line break only when the document's Update
                        // rebuilds its lines.
                        m_document.AddChar('\n');
                        break;
                    }
                case Keys.Left:
                    {
                        m_document.Left();
                        break;
                    }
                case Keys.Right:
                    {
                        m_document.Right();
                        break;
                    }
                case Keys.Up:
                    {
                        // Up and Down move by the line lengths and column from the document's last
                        // Update, so two vertical moves in one frame both start from the same
                        // stale line.
                        m_document.Up();
                        break;
                    }
                case Keys.Down:
                    {
                        m_document.Down();
                        break;
                    }
                case Keys.Home:
                    {
                        // Moves back by the column from the last Update, to the start of the
                        // display line, which may be a soft wrap rather than a newline.
                        m_document.Home();
                        break;
                    }
                case Keys.End:
                    {
                        m_document.End();
                        break;
                    }
                case Keys.Delete:
                    {
                        // Removes the character after the cursor and leaves the cursor where it
                        // is; at the end of the text nothing happens.
                        m_document.Delete();
                        break;
                    }
                case Keys.Tab:
                    {
                        // After Escape at the current cursor position Tab inserts spaces instead
                        // of completing.
                        if (m_suggestions.IsBreak)
                        {
                            for (int i = 0; i < TabSpaces; i++)
                            {
                                m_document.AddChar(' ');
                            }
                        }
                        else
                        {
                            // Tab is the only key left out of the Completed call in Update, so a
                            // cycle started here carries over to the next Tab press.
                            m_suggestions.Complete();
                        }

                        break;
                    }
                // The typed word is restored first, so the break starts where the cursor then is
                // and the suggestions stay hidden until it moves.
                case Keys.Escape:
                    {
                        m_suggestions.CancelComplete();
                        m_suggestions.Break();
                        break;
                    }
                // Each punctuation key types its plain character, or with Shift its shifted one,
                // e.g. OemComma gives ',' or '<'.
                case Keys.OemComma:
                    {
                        m_document.AddChar(IsShiftDown ? '<' : ',');
                        break;
                    }
                case Keys.OemPeriod:
                    {
                        m_document.AddChar(IsShiftDown ? '>' : '.');
                        break;
                    }
                case Keys.OemQuestion:
                    {
                        m_document.AddChar(IsShiftDown ? '?' : '/');
                        break;
                    }
                case Keys.OemSemicolon:
                    {
                        m_document.AddChar(IsShiftDown ? ':' : ';');
                        break;
                    }
                case Keys.OemQuotes:
                    {
                        m_document.AddChar(IsShiftDown ? '\"' : '\'');
                        break;
                    }
                case Keys.OemOpenBrackets:
                    {
                        m_document.AddChar(IsShiftDown ? '{' : '[');
                        break;
                    }
                case Keys.OemCloseBrackets:
                    {
                        m_document.AddChar(IsShiftDown ? '}' : ']');
                        break;
                    }
                case Keys.OemTilde:
                    {
                        m_document.AddChar(IsShiftDown ? '~' : '`');
                        break;
                    }
                case Keys.OemMinus:
                    {
                        m_document.AddChar(IsShiftDown ? '_' : '-');
                        break;
                    }
                case Keys.OemPlus:
                    {
                        m_document.AddChar(IsShiftDown ? '+' : '=');
                        break;
                    }
                case Keys.OemPipe:
                    {
                        m_document.AddChar(IsShiftDown ? '|' : '\\');
                        break;
                    }
            }
        }

        /// <summary>
        /// Shift turns the number row into the symbols above the digits, e.g. Shift with D2 gives
        /// '@' and with D0 gives ')'; Caps Lock does not affect digits.
        /// </summary>
        private void HandleNumericKey(Keys key)
        {
            if (IsShiftDown)
            {
                switch (key)
                {
                    case Keys.D0:
                        {
                            m_document.AddChar(')');
                            break;
                        }
                    case Keys.D1:
                        {
                            m_document.AddChar('!');
                            break;
                        }
                    case Keys.D2:
                        {
                            m_document.AddChar('@');
                            break;
                        }
                    case Keys.D3:
                        {
                            m_document.AddChar('#');
                            break;
                        }
                    case Keys.D4:
                        {
                            m_document.AddChar('$');
                            break;
                        }
                    case Keys.D5:
                        {
                            m_document.AddChar('%');
                            break;
                        }
                    case Keys.D6:
                        {
                            m_document.AddChar('^');
                            break;
                        }
                    case Keys.D7:
                        {
                            m_document.AddChar('&');
                            break;
                        }
                    case Keys.D8:
                        {
                            m_document.AddChar('*');
                            break;
                        }
                    case Keys.D9:
                        {
                            m_document.AddChar('(');
                            break;
                        }
                }
            }
            else
            {
                // Keys D0 to D9 have the same values as the characters '0' to '9', so the cast
                // gives the digit.
                m_document.AddChar((char) key);
            }
        }

        /// <summary>
        /// Worked example: Keys.Q casts to 'Q' (81); without capitalize, 81 + 32 = 113, which is
        /// 'q'.
        /// </summary>
        private void HandleAlphaKey(Keys key, bool capitalize)
        {
            var ch = (char)key;

            if (!capitalize)
            {
                // Key A to Z values match the upper case letters; adding 32 gives the lower case
                // letter.
                ch += (char)32;
            }

            m_document.AddChar(ch);
        }

        /// <summary>
        /// Only S, O, End and Home act under Ctrl; any other key pressed with Ctrl is dropped
        /// without typing anything.
        /// </summary>
        private void HandleControlKey(Keys key)
        {
            switch (key)
            {
                case Keys.S:
                    {
                        // The whole text is sent to the handler; its return value is not used.
                        m_saveOpenHandler.Save(new string(m_document.Characters.ToArray()));
                        break;
                    }
                case Keys.O:
                    {
                        string text;
                        // The document is only replaced when the handler reports success.
                        if (m_saveOpenHandler.Open(out text))
                        {
                            // Load puts the cursor at the end of the new text; its lines are
                            // rebuilt only when the document's Update runs.
                            m_document.Load(text);
                        }
                        break;
                    }
                case Keys.End:
                    {
                        // Unlike End, this goes to the end of the whole text, not of the current
                        // line, and does not depend on the last layout.
                        m_document.AbsoluteEnd();
                        break;
                    }
                case Keys.Home:
                    {
                        // Sets position zero directly, so it works even when the line and column
                        // from the last Update are stale.
                        m_document.AbsoluteHome();
                        break;
                    }
            }
        }
    }
}
