/*
 * Builds an indexed vocabulary from a word list and an affix rule file, expanding each word's
 * affix codes into variant forms, and separately predicts next words from a serialized table of
 * weighted word-to-word transitions. Words are identified by their position in a list of unique
 * strings, so the word entries, the lookup maps and the serialized indicators all share that
 * numbering. Dictionary.LoadAsync reads the word list before the affix file, because variants are
 * attached to entries made by the first step and new variant strings are appended to the same
 * list. PrognosticationEngine.Initialize reads an embedded XML resource and builds the lookups
 * that GetFirstWords and GetNextWords read, so it must run first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Prognosticator
{
    /// <summary>
    /// A dictionary containing a distinct list of vocabulary word strings.
    /// </summary>
    public class Dictionary
    {
        /// <summary>
        /// Mapping of unique words to their dictionary entries.
        /// </summary>
        Dictionary<string, DictionaryWord> m_words;

        /// <summary>
        /// Unique strings; a word's index is its position within this list.
        /// </summary>
        private readonly List<string> m_singleInstanceStrings = new List<string>();
        public List<string> SingleInstanceStrings { get { return m_singleInstanceStrings; } }

        /// <summary>
        /// Guards the list and the index map together, so a string's list position and its map
        /// entry are assigned as one step.
        /// </summary>
        private readonly object m_singleInstanceStringsLock = new object();

        private readonly Dictionary<string, int> m_stringToSingleInstanceIndex = new Dictionary<string, int>();
        public Dictionary<string, int> SingleInstanceIndexLookup { get { return m_stringToSingleInstanceIndex; } }

        /// <summary>
        /// The order is required: m_words stays null until LoadDictionary runs, so running the
        /// affix step first would throw when it enumerates m_words.Values.
        /// </summary>
        public async Task LoadAsync(Stream dictionaryStream, Stream affixStream)
        {
            await LoadDictionary(dictionaryStream);
            await LoadAffix(affixStream);
        }

        /// <summary>
        /// Gathers the indexes of every base word and each of its variants in parallel; the bag
        /// accepts concurrent adds, and the HashSet drops repeats, such as a variant that is also a
        /// base word. Calling it before loading throws because m_words is null.
        /// </summary>
        public HashSet<int> ToHashSet()
        {
            var bag = new ConcurrentBag<int>();
            Parallel.ForEach(m_words.Values, word =>
            {
                bag.Add(word.WordIndex);
                foreach (int variantIndex in word.VariantIndexes)
                    bag.Add(variantIndex);
            });
            return new HashSet<int>(bag);
        }

        /// <summary>
        /// Same traversal as ToHashSet, but maps each index to its string through the unique list.
        /// </summary>
        public List<string> ToSortedList()
        {
            var bag = new ConcurrentBag<string>();
            Parallel.ForEach(m_words.Values, word =>
            {
                bag.Add(m_singleInstanceStrings[word.WordIndex]);
                foreach (int variantIndex in word.VariantIndexes)
                    bag.Add(m_singleInstanceStrings[variantIndex]);
            });
            // The bag order is arbitrary, so the list is sorted afterwards; a word produced more
            // than once is listed once.
            var list = bag.Distinct().ToList();
            list.Sort();
            return list;
        }

        /// <summary>
        /// Expects an integer count on the first line, used only as the map's initial capacity,
        /// then one "word" or "word/codes" line per entry. For example, "walk/DG" stores "walk"
        /// with AffixCode "DG", and "the" gets a null code. Reading stops at the first blank line
        /// or the end of the stream, and a word seen twice throws from the index map's Add.
        /// </summary>
        private async Task LoadDictionary(Stream dictionaryStream)
        {
            using (StreamReader reader = new StreamReader(dictionaryStream))
            {
                string line = await reader.ReadLineAsync();
                int lineCount = Int32.Parse(line);
                // The map is created only on the first load, so loading again adds to the existing
                // entries.
                if (this.m_words == null)
                {
                    this.m_words = new Dictionary<string, DictionaryWord>(lineCount);
                }
                line = await reader.ReadLineAsync();
                while (!string.IsNullOrWhiteSpace(line))
                {
                    string[] split = line.Split('/');
                    int wordIndex = AddSingleInstanceString(split[0]);
                    this.m_words.Add(split[0], new DictionaryWord() { WordIndex = wordIndex, AffixCode = split.Length > 1 ? split[1] : null });
                    line = await reader.ReadLineAsync();
                }
            }
        }

        /// <summary>
        /// The new string's index is the list count minus one, so the third string added gets index
        /// 2. Adding a string that is already present throws ArgumentException from the map's Add.
        /// </summary>
        private int AddSingleInstanceString(string str)
        {
            int newIndex;
            lock (m_singleInstanceStringsLock)
            {
                m_singleInstanceStrings.Add(str);
                newIndex = m_singleInstanceStrings.Count - 1;
                m_stringToSingleInstanceIndex.Add(str, newIndex);
                return newIndex;
            }
        }

        /// <summary>
        /// Parses all affix rules first, then expands variants on a thread-pool task. A variant
        /// already in the unique list reuses its index, so a variant spelled like another
        /// dictionary word shares that word's index. If two rules produce the same variant,
        /// VariantIndexes receives that index twice.
        /// </summary>
        private async Task LoadAffix(Stream affixStream)
        {
            var resolver = new AffixResolver();
            await resolver.LoadAsync(affixStream);

            await Task.Run(() =>
            {
                // Create any written words that haven't been mentioned in the dictionary.
                foreach (DictionaryWord baseWord in m_words.Values)
                {
                    if (!string.IsNullOrEmpty(baseWord.AffixCode))
                    {
                        string[] variants = resolver.Resolve(m_singleInstanceStrings[baseWord.WordIndex], baseWord.AffixCode);
                        foreach (string variant in variants)
                        {
                            int variantIndex;
                            if (!m_stringToSingleInstanceIndex.TryGetValue(variant, out variantIndex))
                            {
                                variantIndex = AddSingleInstanceString(variant);
                            }
                            baseWord.VariantIndexes.Add(variantIndex);
                        }
                    }
                }
            });
        }
    }

    /// <summary>
    /// One word-list entry: the base word's index, its raw affix code letters, and the indexes of
    /// the derived forms that LoadAffix adds.
    /// </summary>
    public class DictionaryWord
    {
        /// <summary>
        /// Position of word within the unique list.
        /// </summary>
        public int WordIndex;

        /// <summary>
        /// The affix code, if any.
        /// </summary>
        public string AffixCode;

        /// <summary>
        /// List of indexes of the original string mapped to its variants.
        /// </summary>
        public List<int> VariantIndexes = new List<int>();
    }

    /// <summary>
    /// CompareTo compares other against this, so sorting puts the highest Count first; counts 3 and
    /// 7 sort as 7, 3.
    /// </summary>
    public class Indicator : IComparable<Indicator>
    {
        [XmlAttribute()]
        public int Count;
        [XmlAttribute]
        public int WordIndex;

        public int CompareTo(Indicator other)
        {
            return other.Count.CompareTo(this.Count);
        }

        [XmlElement("Next")]
        public List<IndicatorNext> Nexts = new List<IndicatorNext>();
    }

    /// <summary>
    /// Sorts in descending Count order, the same way as Indicator.
    /// </summary>
    public class IndicatorNext : IComparable<IndicatorNext>
    {
        [XmlAttribute()]
        public int Count;
        [XmlAttribute()]
        public int WordIndex;

        public int CompareTo(IndicatorNext other)
        {
            return other.Count.CompareTo(this.Count);
        }
    }

    /// <summary>
    /// Root of the XML document: indicators written as repeated Indicator elements, plus the string
    /// table that every WordIndex refers to.
    /// </summary>
    public class WeightedIndicators
    {
        [XmlElement("Indicator")]
        public List<WeightedIndicator> WeightedIndications { get; set; }
        public List<string> SingleInstanceStrings { get; set; }

        /// <summary>
        /// The stream is flushed but left open, so the caller still owns it and must dispose of it.
        /// </summary>
        public void Serialize(Stream destinationStream)
        {
            XmlSerializer ser = new XmlSerializer(typeof(WeightedIndicators));
            ser.Serialize(destinationStream, this);
            destinationStream.Flush();
        }

        public static WeightedIndicators Deserialize(Stream sourceStream)
        {
            XmlSerializer ser = new XmlSerializer(typeof(WeightedIndicators));
            return (WeightedIndicators)ser.Deserialize(sourceStream);
        }
    }

    /// <summary>
    /// Sorts by descending Weight, so the heaviest indicator comes first.
    /// </summary>
    public class WeightedIndicator : IComparable<WeightedIndicator>
    {
        [XmlAttribute()]
        public double Weight;
        
        [XmlAttribute]
        public int WordIndex;

        [XmlElement("Next")]
        public List<WeightedIndicatorNext> Nexts = new List<WeightedIndicatorNext>();

        public int CompareTo(WeightedIndicator other)
        {
            return other.Weight.CompareTo(this.Weight);
        }
    }

    /// <summary>
    /// Sorts by descending Weight, like WeightedIndicator.
    /// </summary>
    public class WeightedIndicatorNext : IComparable<WeightedIndicatorNext>
    {
        [XmlAttribute()]
        public double Weight;
        [XmlAttribute()]
        public int WordIndex;

        public int CompareTo(WeightedIndicatorNext other)
        {
            return other.Weight.CompareTo(this.Weight);
        }
    }

    public class PrognosticationEngine
    {
        private const string DefaultIndicatorsResourceName = "Prognosticator.indicator.data";
        /// <summary>
        /// Only GetFirstWords checks this cutoff, and it stops at the first candidate whose weight
        /// is below it.
        /// </summary>
        private const double MinimumWeight = 0.00000001;

        /// <summary>
        /// Stays at -1 until Initialize finds the "_START" string; the other paths compare
        /// previousIndex against it.
        /// </summary>
        int m_startWordIndex = -1;
        WeightedIndicators m_indicators;
        Dictionary<int, WeightedIndicator> m_indicatorLookup;
        Dictionary<string, int> m_wordLookup;
        Dictionary<char, List<WeightedIndicator>> m_wordsByFirstChar;

        /// <summary>
        /// Fills three lookups: indicators by word index, string to index, and indicators grouped
        /// by the first character of their word. Each group keeps the serialized order, which
        /// StartsWith later scans. A repeated WordIndex or a repeated string throws from Add, and a
        /// missing "_START" string throws.
        /// </summary>
        public void Initialize()
        {
            using (Stream resourceStream = this.GetType().GetTypeInfo().Assembly.GetManifestResourceStream(DefaultIndicatorsResourceName))
                m_indicators = WeightedIndicators.Deserialize(resourceStream);

            m_indicatorLookup = new Dictionary<int, WeightedIndicator>(m_indicators.WeightedIndications.Count);
            foreach (var indicator in m_indicators.WeightedIndications)
            {
                m_indicatorLookup.Add(indicator.WordIndex, indicator);
            }
            m_wordLookup = new Dictionary<string, int>();
            m_wordsByFirstChar = new Dictionary<char, List<WeightedIndicator>>(64);
            for (int i = 0; i < m_indicators.SingleInstanceStrings.Count; i++)
            {
                string str = m_indicators.SingleInstanceStrings[i];
                m_wordLookup.Add(str, i);
                if (m_startWordIndex < 0 && str == "_START")
                {
                    m_startWordIndex = i;
                }
            }
            if (m_startWordIndex < 0)
            {
                throw new Exception("Start word index not found.");
            }
            foreach (var indicator in m_indicators.WeightedIndications)
            {
                string word = m_indicators.SingleInstanceStrings[indicator.WordIndex];
                // An empty word string throws here because it has no first character.
                char firstChar = word[0];
                List<WeightedIndicator> wordsStartingWithChar;
                if (!m_wordsByFirstChar.TryGetValue(firstChar, out wordsStartingWithChar))
                {
                    wordsStartingWithChar = new List<WeightedIndicator>();
                    m_wordsByFirstChar.Add(firstChar, wordsStartingWithChar);
                }
                wordsStartingWithChar.Add(indicator);
            }
        }

        private string GetWord(int wordIndex)
        {
            return m_indicators.SingleInstanceStrings[wordIndex];
        }

        /// <summary>
        /// Takes the first wordCount successors of "_START" in stored order and stops early at a
        /// weight below MinimumWeight. Unfilled slots stay null: asking for 5 when only 3 qualify
        /// returns 2 nulls at the end. If "_START" has no indicator, the lookup throws, because
        /// this method catches nothing.
        /// </summary>
        public string[] GetFirstWords(int wordCount)
        {
            var results = new string[wordCount];

            // Get the first words by taking the first x best weighted indicator.
            var sentenceStarter = m_indicatorLookup[m_startWordIndex];
            for (int i = 0; i < wordCount && i < sentenceStarter.Nexts.Count; i++)
            {
                var nextWord = sentenceStarter.Nexts[i];
                if (nextWord.Weight < MinimumWeight)
                    break;
                results[i] = GetWord(nextWord.WordIndex);
            }
            return results;
        }

        /// <summary>
        /// Returns an empty array when the word is unknown, or when it has no indicator (the
        /// KeyNotFoundException is caught). Otherwise it returns the first wordCount successors
        /// with no weight cutoff, and missing slots stay null.
        /// </summary>
        public string[] GetNextWords(string previous, int wordCount)
        {
            var results = new string[wordCount];

            int previousIndex;
            if (!m_wordLookup.TryGetValue(previous, out previousIndex))
                return new string[0]; //previous not found!

            try
            {
                var prevIndicator = m_indicatorLookup[previousIndex];

                for (int i = 0; i < wordCount && i < prevIndicator.Nexts.Count; i++)
                {
                    var nextWord = prevIndicator.Nexts[i];
                    results[i] = GetWord(nextWord.WordIndex);
                }
            }
            catch (KeyNotFoundException)
            {
                return new string[0]; //previous does not have next words!
            }
            return results;
        }

        /// <summary>
        /// Fills results with successors whose text starts with the prefix, keeping stored order,
        /// then pads from the first-character groups. When the previous word is unknown or has no
        /// successors, only the group search runs. Setting previousIndex to -1 in that case keeps
        /// the capitalization step below from applying.
        /// </summary>
        public string[] GetNextWords(string previous, string startsWith, int wordCount)
        {
            var results = new string[wordCount];

            int previousIndex;
            if (!m_wordLookup.TryGetValue(previous, out previousIndex) || !m_indicatorLookup.ContainsKey(previousIndex))
            {
                // Previous doesn't exist or has no next words, so either a dictionary error or the test data just isn't trained yet.
                // Find the top most weighted matching strings.
                previousIndex = -1;
                StartsWith(startsWith, wordCount, 0, results);
            }
            else
            {
                // At a sentence start the prefix is lowercased for matching, and the results are
                // capitalized afterwards. For example, "Th" matches "the", which is returned as
                // "The".
                if (previousIndex == this.m_startWordIndex)
                    startsWith = startsWith.ToLowerInvariant();
                var prevIndicator = m_indicatorLookup[previousIndex];

                int resultIndex = 0;
                // resultIndex advances separately from i because successors that fail the prefix
                // test use no result slot.
                for (int i = 0; resultIndex < wordCount && i < prevIndicator.Nexts.Count; i++)
                {
                    var nextWord = prevIndicator.Nexts[i];
                    string str = GetWord(nextWord.WordIndex);
                    if (str.StartsWith(startsWith))
                    {
                        results[resultIndex++] = str;
                    }
                }

                // If we are missing some words pad with best matches.
                if (resultIndex < wordCount)
                {
                    // Passing resultIndex makes the padding start after the successors already
                    // found and skip any word that is already among them.
                    StartsWith(startsWith, wordCount, resultIndex, results);
                }
            }
            // Only the first character is uppercased; empty and null slots are left as they are.
            if (previousIndex == this.m_startWordIndex)
                for (int i = 0; i < results.Length; i++)
                    if (!string.IsNullOrEmpty(results[i]))
                        results[i] = results[i].ToUpper()[0] + results[i].Substring(1);
            return results;
        }

        /// <summary>
        /// Writes matches into the caller's array starting at resultIndex. resultIndex is passed by
        /// value, so the caller cannot tell how many slots were filled, and unfilled slots stay
        /// null. An empty prefix throws at startsWith[0], and a first character with no group
        /// returns without adding anything.
        /// </summary>
        private void StartsWith(string startsWith, int wordCount, int resultIndex, string[] results)
        {
            List<WeightedIndicator> wordsStartingWith;
            if (!m_wordsByFirstChar.TryGetValue(startsWith[0], out wordsStartingWith))
            {
                return;
            }
            int i = 0;
            while (resultIndex < wordCount && i < wordsStartingWith.Count)
            {
                var indicator = wordsStartingWith[i++];
                string str = GetWord(indicator.WordIndex);

                if (str.StartsWith(startsWith))
                {
                    // Make sure we don't already have it.
                    bool contains = false;
                    // Every slot below resultIndex has been filled, so results[j] is never null
                    // here.
                    for (int j = 0; j < resultIndex; j++)
                    {
                        if (results[j].Equals(str))
                        {
                            contains = true;
                            break;
                        }
                    }
                    if (!contains)
                    {
                        results[resultIndex++] = str;
                    }
                }
            }
        }
    }

    /// <summary>
    /// One affix rule group: a single-character code, whether it is a prefix or suffix, a
    /// combinable flag, and its entries.
    /// </summary>
    public class Affix
    {
        public enum AffixType
        {
            Suffix,
            Prefix
        }

        public char Code;
        public bool IsCombinable;
        public AffixType Type;
        public List<AffixEntry> Entries = new List<AffixEntry>();

        /// <summary>
        /// RemoveChars is null where the file had "0", and Conditions is null where it had ".";
        /// AddChars is stored exactly as read.
        /// </summary>
        public class AffixEntry
        {
            public string AddChars;
            public string Conditions;
            public string RemoveChars;
        }
    }

    public class AffixResolver
    {
        /// <summary>
        /// Header lines are read by fixed character positions, code at index 4 and the combinable
        /// flag at index 6, so "SFX D Y 4" gives code D, combinable, 4 entries. Exactly that many
        /// entry lines follow, and each needs at least five tokens with the same type and code as
        /// the header. Other lines are skipped. Reusing a code, even across prefix and suffix
        /// groups, throws from m_affixes.Add.
        /// </summary>
        public async Task LoadAsync(Stream affixStream)
        {
            using (StreamReader reader = new StreamReader(affixStream))
            {
                string ln = await reader.ReadLineAsync();
                while (ln != null)
                {
                    if (ln.StartsWith("PFX") || ln.StartsWith("SFX"))
                    {
                        // This is an affix definition.
                        string affixTypeStr = ln.Substring(0, 3);
                        string[] headerChunks = ln.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        int numberOfEntries = Int32.Parse(headerChunks[3]);

                        var newAffix = new Affix()
                        {
                            Code = ln[4],
                            IsCombinable = ln[6] == 'Y',
                            Entries = new List<Affix.AffixEntry>(numberOfEntries),
                            Type = this.GetAffixType(affixTypeStr)
                        };

                        for (int i = 0; i < numberOfEntries; i++)
                        {
                            ln = reader.ReadLine();
                            Affix.AffixEntry entry = new Affix.AffixEntry();
                            string[] lnChunks = ln.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            if (this.GetAffixType(lnChunks[0]) != newAffix.Type)
                                throw new Exception("Unexpected affix type.");
                            if (lnChunks[1][0] != newAffix.Code)
                                throw new Exception("Unexpected affix code.");
                            // Given the entry "SFX D y ied [^aeiou]y", this stores RemoveChars
                            // "y", AddChars "ied" and Conditions "[^aeiou]y".
                            entry.RemoveChars = lnChunks[2] == "0" ? null : lnChunks[2];
                            entry.AddChars = lnChunks[3];
                            entry.Conditions = lnChunks[4] == "." ? null : lnChunks[4];
                            newAffix.Entries.Add(entry);
                        }

                        m_affixes.Add(newAffix.Code, newAffix);
                    }
                    ln = await reader.ReadLineAsync();
                }
            }
        }

        /// <summary>
        /// Anything other than "PFX" or "SFX" throws.
        /// </summary>
        private Affix.AffixType GetAffixType(string typeString)
        {
            switch (typeString)
            {
                case "PFX":
                    return Affix.AffixType.Prefix;
                case "SFX":
                    return Affix.AffixType.Suffix;
                default:
                    throw new Exception("Unexpected affix type.");
            }
        }

        private readonly Dictionary<char, Affix> m_affixes = new Dictionary<char, Affix>();

        /// <summary>
        /// Each code character selects an affix group, and unknown characters are skipped. Every
        /// entry of a group is applied to the base word on its own, so prefixes and suffixes never
        /// combine. Empty results are dropped. For "try" with the entry above, the condition
        /// matches "ry", the "y" is removed and "ied" is appended, giving "tried".
        /// </summary>
        public string[] Resolve(string word, string affixCode)
        {
            char[] affixChars = affixCode.ToCharArray();
            List<string> words = new List<string>();
            foreach (char ch in affixChars)
            {
                Affix affix;
                if (m_affixes.TryGetValue(ch, out affix))
                {
                    foreach (var entry in affix.Entries)
                    {
                        string result = affix.Type == Affix.AffixType.Prefix ? ResolvePrefix(word, entry) : ResolveSuffix(word, entry);
                        if (!string.IsNullOrEmpty(result))
                            words.Add(result);
                    }
                }
            }
            return words.ToArray();
        }

        /// <summary>
        /// The condition regex is anchored at the start and built on each call. RemoveChars is
        /// stripped only when the word begins with it; otherwise the word is kept whole and
        /// AddChars is still prepended. For example, "do" with AddChars "un" and no condition gives
        /// "undo".
        /// </summary>
        private string ResolvePrefix(string word, Affix.AffixEntry entry)
        {
            string result = word;
            if (!string.IsNullOrEmpty(entry.Conditions))
            {
                Regex regex = new Regex("^" + entry.Conditions);
                if (!regex.IsMatch(result))
                    return string.Empty;
            }
            if (!string.IsNullOrEmpty(entry.RemoveChars))
            {
                if (result.StartsWith(entry.RemoveChars))
                {
                    result = result.Substring(entry.RemoveChars.Length);
                }
            }
            return entry.AddChars + result;
        }

        /// <summary>
        /// The mirror of ResolvePrefix: the condition is anchored at the end, and the characters
        /// are removed and added at the end of the word.
        /// </summary>
        private string ResolveSuffix(string word, Affix.AffixEntry entry)
        {
            string result = word;
            if (!string.IsNullOrEmpty(entry.Conditions))
            {
                Regex regex = new Regex(entry.Conditions + "$");
                if (!regex.IsMatch(result))
                    return string.Empty;
            }
            if (!string.IsNullOrEmpty(entry.RemoveChars))
            {
                if (result.EndsWith(entry.RemoveChars))
                {
                    result = result.Substring(0, result.Length - entry.RemoveChars.Length);
                }
            }
            return result + entry.AddChars;
        }
    }
}
