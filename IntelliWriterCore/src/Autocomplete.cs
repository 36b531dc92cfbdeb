namespace IntelliWriter.Core
{
    /// <summary>
    /// Cycles the current word through a list of suggestions and restores what was typed when the
    /// cycle runs past the end or is cancelled.
    /// </summary>
    public class Autocomplete
    {
        private readonly Document m_document;
        /// <summary>
        /// -1 means no completion is in progress; otherwise it indexes the suggestion now in the
        /// document.
        /// </summary>
        private int m_suggestionIndex = -1;
        private string m_originalWord;
 
        public bool IsActive
        {
            get
            {
                return m_suggestionIndex >= 0;
            }
        }
       
        public Autocomplete(Document document)
        {
            m_document = document;
        }

        /// <summary>
        /// The same suggestions array is expected on every call of one cycle, since the index
        /// carries over between calls.
        /// </summary>
        public void Complete(string[] suggestions)
        {
            // start of a completion: remember what was typed
            if (m_suggestionIndex < 0)
            {
                m_suggestionIndex = 0;
                m_originalWord = m_document.GetCurrentWord();
                Replace(suggestions[m_suggestionIndex]);
            }
            else if (++m_suggestionIndex >= suggestions.Length)
            {
                // at end of word list
                m_suggestionIndex = -1;
                // Running past the last suggestion puts the typed word back and ends the cycle, so
                // the next Tab starts over at the first suggestion.
                Replace(m_originalWord);
            }
            else
            {
                Replace(suggestions[m_suggestionIndex]);
            }
        }

        /// <summary>
        /// Works through Backspace and AddChar, so it replaces exactly the characters left of the
        /// cursor back to the last space or newline.
        /// </summary>
        private void Replace(string word)
        {
            if (word == null)
            {
                return;
            }

            var oldWord = m_document.GetCurrentWord() ?? string.Empty;

            // remove the old word
            for (int i = 0; i < oldWord.Length; i++)
            {
                m_document.Backspace();
            }

            // add the word
            foreach (var wordChar in word)
            {
                m_document.AddChar(wordChar);
            }
        }

        /// <summary>
        /// Restores the typed word while a cycle is active; otherwise the document is left as it is.
        /// </summary>
        public void CancelComplete()
        {
            if (IsActive)
            {
                m_suggestionIndex = -1;
                Replace(m_originalWord);
            }
        }

        /// <summary>
        /// Keeps the suggestion in place and only ends the cycle.
        /// </summary>
        public void Completed()
        {
            m_suggestionIndex = -1;
        }
    }
}
