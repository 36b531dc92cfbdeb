/*
 * Checks the word-prediction engine against the shipped model, the dictionary's expansion of affix
 * rules, and a serialise and deserialise round trip of the weighted model. The engine is built
 * once in a static field and shared by the prediction tests; the other tests build their own
 * objects, reading from in-memory UTF-8 streams made by Text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Prognosticator;
using Xunit;

namespace IntelliWriter.Tests
{
    public class PrognosticatorTests
    {
        /// <summary>
        /// Static so the model is initialised once for the class rather than once per test.
        /// </summary>
        private static readonly PrognosticationEngine s_engine = Load();

        private static PrognosticationEngine Load()
        {
            var engine = new PrognosticationEngine();
            engine.Initialize();
            return engine;
        }

        private static Stream Text(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        [Fact]
        public void ShippedModelPredictsNextAndFirstWordsAndCompletions()
        {
            Assert.Equal(new[] { "park", "city", "train" }, s_engine.GetNextWords("the", 3));
            // With no previous word the first words come in lower case.
            Assert.Equal(new[] { "i", "we", "the" }, s_engine.GetFirstWords(3));
            // "the" is followed by "paper" and "park"; "path" only pads the list.
            Assert.Equal(new[] { "park", "paper", "path" }, s_engine.GetNextWords("the", "pa", 3));
            Assert.Equal(new[] { "The", "Thank", "Through" }, s_engine.GetNextWords("_START", "Th", 3));
        }

        [Fact]
        public void UnknownOrEndingPreviousWordsStillComplete()
        {
            // An unknown previous word gives no next words at all, yet a prefix still finds the
            // same completions.
            Assert.Empty(s_engine.GetNextWords("xyzzy", 3));
            Assert.Equal(new[] { "park", "paper", "path" }, s_engine.GetNextWords("xyzzy", "pa", 3));

            // "lunch" only ever ends a sentence.
            Assert.Equal(new string[] { null, null, null }, s_engine.GetNextWords("lunch", 3));
            Assert.Equal(new[] { "park", "paper", "path" }, s_engine.GetNextWords("lunch", "pa", 3));
            // A known word with no followers, or too few matches, fills the requested count with
            // nulls: "trai" gives "train" then null.
            Assert.Equal(new string[] { "train", null }, s_engine.GetNextWords("the", "trai", 2));
        }

        [Fact]
        public async Task DictionaryExpandsPrefixesAndSuffixesOnce()
        {
            var dictionary = new Dictionary();
            await dictionary.LoadAsync(
                Text("5\ncat/S\ncats\ntry/SU\ndo/U\nbox/S\n"),
                Text("SET UTF-8\n\nPFX U Y 1\nPFX U 0 un .\n\nSFX S Y 3\nSFX S 0 s [^sxzhy]\nSFX S y ies [^aeiou]y\nSFX S 0 es [sxzh]\n"));

            // The word file's first line is its count; S adds "s", turns consonant-y into "ies" or
            // adds "es" after s, x, z and h, and U prefixes "un": cat/S gives cats, which the
            // plain entry "cats" repeats, try/SU gives tries and untry, do/U gives undo and box/S
            // gives boxes.
            var expected = new[] { "box", "boxes", "cat", "cats", "do", "tries", "try", "undo", "untry" };
            Assert.Equal(expected, dictionary.ToSortedList());
            // The set having as many members as the list shows that "cats" comes out only once.
            Assert.Equal(expected.Length, dictionary.ToHashSet().Count);
        }

        [Fact]
        public async Task AffixEntryOfTheWrongTypeIsRefused()
        {
            var dictionary = new Dictionary();
            // S is declared by an SFX header but used on a PFX line, so loading throws.
            var error = await Assert.ThrowsAsync<Exception>(() =>
                dictionary.LoadAsync(Text("1\ncat/S\n"), Text("SFX S Y 1\nPFX S 0 s .\n")));
            Assert.Equal("Unexpected affix type.", error.Message);
        }

        [Fact]
        public void WeightedIndicatorsRoundTrip()
        {
            var model = new WeightedIndicators
            {
                SingleInstanceStrings = new List<string> { "_START", "hello" },
                WeightedIndications = new List<WeightedIndicator>
                {
                    new WeightedIndicator { WordIndex = 0, Weight = 0.75, Nexts = { new WeightedIndicatorNext { WordIndex = 1, Weight = 0.5 } } },
                    new WeightedIndicator { WordIndex = 1, Weight = 0.25 }
                }
            };
            var stream = new MemoryStream();
            model.Serialize(stream);
            // Rewound so Deserialize reads from the start of what was written.
            stream.Position = 0;

            var copy = WeightedIndicators.Deserialize(stream);
            Assert.Equal(model.SingleInstanceStrings, copy.SingleInstanceStrings);
            Assert.Equal(new[] { 0.75, 0.25 }, copy.WeightedIndications.Select(i => i.Weight));
            Assert.Equal(1, copy.WeightedIndications[0].Nexts.Single().WordIndex);
            Assert.Equal(0.5, copy.WeightedIndications[0].Nexts.Single().Weight);
            // An indicator saved without followers comes back with an empty Nexts list.
            Assert.Empty(copy.WeightedIndications[1].Nexts);
        }
    }
}
