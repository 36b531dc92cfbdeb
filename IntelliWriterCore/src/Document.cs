/*
 * Keeps the text as one flat list of characters with a single cursor index, and edits and moves
 * that cursor. Update reflows the characters into display lines no wider than
 * MaxCharactersPerLine, breaking at newlines and at spaces, and derives CursorLine and
 * CursorColumn in the same pass. Up, Down, Home and End use those values, so they work on the
 * layout from the most recent Update. The other edits change Characters and CursorPosition at
 * once. GetLastWord and GetCurrentWord read the words behind the cursor for suggestions and
 * autocomplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IntelliWriter.Core
{
    public class Document
    {
        public List<char> Characters { get; private set; }
        /// <summary>
        /// Stays null until the first Update, and each Update replaces it with a new list.
        /// </summary>
        public List<String> Lines { get; private set; }

        /// <summary>
        /// Ranges from 0 to Characters.Count, where Count means after the last character.
        /// </summary>
        public int CursorPosition { get; private set; }

        /// <summary>
        /// Must be above zero before Update, since the layout divides by it; Paper sets it from its
        /// pixel width.
        /// </summary>
        public int MaxCharactersPerLine { get; set; }
        /// <summary>
        /// Can equal Lines.Count when the text ends in a newline and the cursor is at the very end.
        /// </summary>
        public int CursorLine { get; private set; }
        public int CursorColumn { get; private set; }

        public Document()
        {
            Characters = new List<char>(4096);
            CursorPosition = 0;
        }

        public void Load(string text)
        {
            // Replaces the text and puts the cursor after the last character; Lines keeps the old
            // layout until the next Update.
            Characters = text.ToCharArray().ToList();
            CursorPosition = Characters.Count;
        }

        public void Left()
        {
            if (CursorPosition > 0)
            {
                CursorPosition--;
            }
        }

        public void Right()
        {
            if (CursorPosition < Characters.Count)
            {
                CursorPosition++;
            }
        }

        /// <summary>
        /// Moves to the same column on the previous line, clamped to its length; skips counts
        /// characters between the two positions, e.g. column 5 with a 3 character line above gives
        /// 5 + 0 = 5 steps, plus one more when a newline ends the line above.
        /// </summary>
        public void Up()
        {
            if (CursorLine > 0)
            {
                var lineAbove = Lines[CursorLine - 1];
                var cursorOffset = CursorColumn;
                var clampedCursorOffset = lineAbove.Length < cursorOffset ? lineAbove.Length : cursorOffset;
                var skips = cursorOffset + (lineAbove.Length - clampedCursorOffset);
                // This is the character just before the current line's first position; a newline
                // there costs one extra step back.
                if (Characters[CursorPosition - cursorOffset - 1] == '\n')
                {
                    CursorPosition--;
                }

                CursorPosition -= skips;

            }
        }

        public void Down()
        {
            if (CursorLine < Lines.Count - 1)
            {
                var lineBelow = Lines[CursorLine + 1];
                var cursorOffset = CursorColumn;
                var clampedCursorOffset = lineBelow.Length < cursorOffset ? lineBelow.Length : cursorOffset;
                // Example: an 8 character line, cursor at column 2 and a 4 character line below
                // give 8 - 2 + 2 = 8 steps, plus one when a newline ends the current line.
                var skips = Lines[CursorLine].Length - cursorOffset + clampedCursorOffset;

                // This index is just after the current line's text, where the newline of a hard
                // break would stand.
                if (Characters[CursorPosition - cursorOffset + Lines[CursorLine].Length] == '\n')
                {
                    CursorPosition++;
                }

                CursorPosition += skips;
            }
        }

        public void Home()
        {
            // Steps back by the column from the last Update, landing on the line's first position.
            CursorPosition -= CursorColumn;
        }

        public void End()
        {
            // The guard skips the empty line after a trailing newline, which has no entry in
            // Lines.
            if (CursorLine < Lines.Count)
            {
                CursorPosition += Lines[CursorLine].Length - CursorColumn;
            }
        }

        public void AbsoluteHome()
        {
            CursorPosition = 0;
        }

        public void AbsoluteEnd()
        {
            CursorPosition = Characters.Count;
        }

        public void Update()
        {
            UpdateLines(MaxCharactersPerLine);
        }

        private void UpdateLines(int maxCharsPerLine)
        {
            // Capacity is only an estimate: 1000 characters at 80 per line give 12 by integer
            // division, then 13.2, truncated to 13.
            Lines = new List<string>((int)(Characters.Count / maxCharsPerLine * 1.1f));
            var index = 0;
            // An empty text never enters the loop, and its cursor stands at line 0, column 0.
            CursorLine = 0;
            CursorColumn = 0;
            while (index < Characters.Count)
            {
                // A position at a soft wrap belongs to the end of the line above, so a line claims
                // its first position only at the start of the text or after a newline.
                var firstCursorPosition = index == 0 || Characters[index - 1] == '\n' ? index : index + 1;
                var range = -1;
                // range is the window to scan: one full line width, or all the remaining text when
                // less is left.
                if (Characters.Count - index > maxCharsPerLine)
                {
                    range = maxCharsPerLine;
                }
                else
                {
                    range = Characters.Count - index;
                }

                // A newline inside the window ends the line there; otherwise the line is cut by
                // width below.
                var indexOfBreak = Characters.FindIndex(index, range, c => c.Equals('\n'));
                if (indexOfBreak < 0)
                {
                    // The cut moves back to a space only when text continues past the window; the
                    // last piece of text is taken whole.
                    if (index + range + 1 <= Characters.Count)
                    {
                        // Shrinks range until the character before the cut or the one at the cut
                        // is a space. With width 10 on "hello world again", range drops from 10 to
                        // 6, where index 5 is the space, so the line is "hello " and the next one
                        // starts at "world".
                        for(;range > 0 && (Characters[index + range - 1] != ' ' && Characters[index + range] != ' '); range--);

                        // A word longer than a line leaves no space to cut at, so the line is cut
                        // hard at full width.
                        if (range <= 0)
                        {
                            range = MaxCharactersPerLine;
                        }
                    }

                    Lines.Add(new string(Characters.GetRange(index, range).ToArray()));

                    // The cursor is on this line from its first claimable position through the
                    // position just after its last character; the column counts from the line's
                    // first character.
                    if (CursorPosition >= firstCursorPosition && CursorPosition <= index + range)
                    {
                        CursorLine = Lines.Count - 1;
                        CursorColumn = CursorPosition - index;
                    }

                    index = index + range;
                }
                else
                {
                    // The line's text stops before the newline, so no entry in Lines holds a
                    // newline.
                    range = indexOfBreak - index;
                    Lines.Add(new string(Characters.GetRange(index, range).ToArray()));

                    if (index >= Characters.Count)
                    {
                        Lines.Add(string.Empty);
                    }

                    // For a hard break, the position index + range is the newline itself, which
                    // counts as the end of this line.
                    if (CursorPosition >= firstCursorPosition && CursorPosition <= index + range)
                    {
                        CursorLine = Lines.Count - 1;
                        CursorColumn = CursorPosition - index;
                    }

                    // remove the newline
                    index = index + range + 1;

                    // Text ending in a newline has no following line in the list, so a cursor at the
                    // very end is put on the line after the last one at column 0.
                    if (index == Characters.Count && CursorPosition == index)
                    {
                        var lastCharIsReturn = Characters.Last() == '\n';
                        if (lastCharIsReturn)
                        {
                            CursorLine = Lines.Count;
                            CursorColumn = 0;
                        }
                    }
                }
            }
        }

        public string GetLastWord()
        {
            // At position 0 there is nothing behind the cursor, so null is returned.
            if (CursorPosition <= 0)
            {
                return null;
            }
            
            int cursorPos = CursorPosition - 1;

            // Scans back from the character before the cursor to the nearest space or newline,
            // which ends the previous word. Reaching index 0 means there is no such separator and
            // no previous word, so null is returned.
            for(; Characters[cursorPos] != ' ' && Characters[cursorPos] != '\n' && cursorPos > 0; cursorPos--);

            if (cursorPos == 0)
            {
                return null;
            }

            int wordRangeMin = cursorPos - 1;
            // Reaching index 0 on a letter means the word starts at the very first character; the
            // decrement lets the +1 below include it.
            for (; Characters[wordRangeMin] != ' ' && Characters[wordRangeMin] != '\n' && wordRangeMin > 0; wordRangeMin--);
            if (wordRangeMin == 0 && Characters[0] != ' ' && Characters[0] != '\n')
            {
                wordRangeMin--;
            }

            // Example: "the cat" with the cursor at 7 stops at the space at 3, and the second scan
            // reaches 0 and drops to -1. The start is then 0 and the length 3 - (-1) - 1 = 3,
            // giving "the". Two separators in a row give an empty string.
            var word = new string(Characters.ToArray(), wordRangeMin + 1, cursorPos - wordRangeMin - 1);

            return word;
        }

        public string GetCurrentWord()
        {
            // At position 0 both word readers return null; Autocomplete.Replace treats that as an
            // empty word.
            if (CursorPosition <= 0)
            {
                return null;
            }

            int cursorPos = CursorPosition - 1;
            // scan back to a space character or a new line
            for (; Characters[cursorPos] != ' ' && Characters[cursorPos] != '\n' && cursorPos > 0; cursorPos--) ;

            // With no separator before the cursor, the word starts at index 0 and includes it,
            // e.g. "cat" at 3 gives "cat".
            if (cursorPos == 0 && Characters[0] != ' ' && Characters[0] != '\n')
            {
                return new string(Characters.ToArray(), cursorPos, CursorPosition - cursorPos);
            }

            return new string(Characters.ToArray(), cursorPos + 1, CursorPosition - cursorPos - 1);
        }

        public void AddChar(char c)
        {
            // Inserts before the cursor and moves the cursor past the new character, so repeated
            // calls type in order.
            Characters.Insert(CursorPosition++, c);
        }

        public void Backspace()
        {
            if (CursorPosition > 0)
            {
                // Removes the character before the cursor, and the cursor moves onto its index.
                Characters.RemoveAt(--CursorPosition);
            }
        }

        public void Delete()
        {
            if (CursorPosition < Characters.Count)
            {
                // Removes the character under the cursor and leaves CursorPosition unchanged.
                Characters.RemoveAt(CursorPosition);
            }
        }
    }
}
