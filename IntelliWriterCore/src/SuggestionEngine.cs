/*
 * Fills a fixed three-entry Suggestions array from a PrognosticationEngine. It uses the word
 * before the cursor as context and, when there is one, the partly typed word. Its Autocomplete
 * cycles through that same array, so Update leaves the array alone while a cycle is active.
 * LoadContent must run before Update.
 */
using Prognosticator;

namespace IntelliWriter.Core
{
    public class SuggestionEngine
    {
        private readonly Document m_document;
        private PrognosticationEngine m_prognostications;
        private Autocomplete m_autocomplete;

        public SuggestionEngine(Document document)
        {
            m_document = document;
            Suggestions = new string[3];
        }

        public string[] Suggestions { get; private set; }

        public void LoadContent()
        {
            m_prognostications = new PrognosticationEngine();
            m_prognostications.Initialize();
            m_autocomplete = new Autocomplete(m_document);
        }

        public void Update()
        {
            // do not generate completions while we are actively autocompleting
            if (m_autocomplete.IsActive)
            {
                return;
            }

            var prevWord = m_document.GetLastWord();
            var currentWord = m_document.GetCurrentWord();

            // A missing context, or one ending a sentence with '.', '!' or '?', becomes the
            // "_START" marker.
            if (string.IsNullOrWhiteSpace(prevWord) || 
                prevWord.EndsWith(".") || 
                prevWord.EndsWith("!") || 
                prevWord.EndsWith("?"))
            {
                prevWord = "_START";
            }

            string[] suggs;
            // An empty current word, as right after a space, asks for next words; otherwise the
            // typed word is passed too. Either way, an empty result is retried once with the
            // context in lower case, e.g. "The" as "the".
            if (string.IsNullOrEmpty(currentWord))
            {
                suggs = m_prognostications.GetNextWords(prevWord, 
                    Suggestions.Length);

                if (suggs.Length == 0)
                {
                    suggs = m_prognostications.GetNextWords(prevWord.ToLowerInvariant(),
                        Suggestions.Length);
                }
            }
            else
            {
                suggs = m_prognostications.GetNextWords(prevWord, currentWord, 
                    Suggestions.Length);

                if (suggs.Length == 0)
                {
                    suggs = m_prognostications.GetNextWords(prevWord.ToLowerInvariant(),
                        currentWord, Suggestions.Length);
                }
            }
            // Slots with no result get empty strings, so all three entries stay filled for drawing
            // and cycling.
            for (int i = 0; i < Suggestions.Length; i++)
            {
                if (i < suggs.Length)
                {
                    Suggestions[i] = suggs[i];
                }
                else
                {
                    Suggestions[i] = string.Empty;
                }
            }
        }

        public void Complete()
        {
            m_autocomplete.Complete(Suggestions);
        }

        public void CancelComplete()
        {
            m_autocomplete.CancelComplete();
        }

        public void Completed()
        {
            m_autocomplete.Completed();
        }
    }
}
