/*
 * Word prediction. The prediction file holds one entry a line: "word count" for a word and how often
 * it was used, or "previous word count" for how often word followed previous. Suggestions holds five
 * words, "" where there are fewer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Prediction
{
    public class Predict
    {
        public string[] Suggestions = { "", "", "", "", "" };

        private readonly Dictionary<string, int> words = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Dictionary<string, int>> followers = new Dictionary<string, Dictionary<string, int>>(StringComparer.OrdinalIgnoreCase);
        private string fileName = "";
        private string finishPrefix;
        private int finishOffset;

        public void LoadPredictionFile(string name)
        {
            words.Clear();
            followers.Clear();
            // Clearing the completion state here stops a FinishWord call after a reload from
            // paging on from an old offset.
            ResetFinish();
            fileName = name;
            foreach (string line in File.ReadAllLines(name))
            {
                // A line with two fields is a word count and one with three is a pair count. Other
                // lines are skipped, and a later line for the same key overwrites an earlier one.
                // int.Parse throws on a count that is not a number, which ends the load with the
                // dictionaries partly filled.
                string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2)
                {
                    words[parts[0]] = int.Parse(parts[1]);
                }
                else if (parts.Length == 3)
                {
                    Follower(parts[0])[parts[1]] = int.Parse(parts[2]);
                }
            }
        }

        public void SavePredictionFile()
        {
            var text = new StringBuilder();
            // Words come first, then pairs, each ending in '\n', in the same field order that
            // LoadPredictionFile reads back.
            foreach (KeyValuePair<string, int> word in words)
                text.Append(word.Key).Append(' ').Append(word.Value).Append('\n');
            foreach (KeyValuePair<string, Dictionary<string, int>> previous in followers)
                foreach (KeyValuePair<string, int> next in previous.Value)
                    text.Append(previous.Key).Append(' ').Append(next.Key).Append(' ').Append(next.Value).Append('\n');
            File.WriteAllText(fileName, text.ToString());
        }

        /// <summary>Completions of prefix, most frequent first; the same prefix again gives the next five.</summary>
        public void FinishWord(string prefix)
        {
            // The prefix comparison ignores case. With 12 matches, repeated calls start at 0, 5
            // and 10, and the fourth call wraps from 15 back to 0.
            if (string.Equals(prefix, finishPrefix, StringComparison.OrdinalIgnoreCase))
                finishOffset += Suggestions.Length;
            else
                finishOffset = 0;
            finishPrefix = prefix;
            // Only words longer than the prefix count, so a word the user has typed in full is not
            // offered again.
            List<string> found = Ranked(words.Where(w => w.Key.Length > prefix.Length && w.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)));
            if (finishOffset >= found.Count)
                finishOffset = 0;
            Fill(found.Skip(finishOffset));
        }

        public void ResetFinish()
        {
            finishPrefix = null;
            finishOffset = 0;
        }

        /// <summary>The words that have followed previous, most often first.</summary>
        public void NextWord(string previous)
        {
            Dictionary<string, int> next;
            // A null previous word is looked up as "". A word with no followers clears all five
            // slots.
            Fill(followers.TryGetValue(previous ?? "", out next) ? Ranked(next) : new List<string>());
        }

        public void AddWord(string word)
        {
            // An existing count is left alone, so adding a word that is already known does not
            // reset its frequency.
            if (!string.IsNullOrEmpty(word) && !words.ContainsKey(word))
                words[word] = 1;
        }

        public void IncreaseWordFrequency(string word)
        {
            if (!string.IsNullOrEmpty(word))
                words[word] = (words.ContainsKey(word) ? words[word] : 0) + 1;
        }

        public void LearnWordOrder(string previous, string word)
        {
            if (string.IsNullOrEmpty(previous) || string.IsNullOrEmpty(word))
                return;
            Dictionary<string, int> next = Follower(previous);
            next[word] = (next.ContainsKey(word) ? next[word] : 0) + 1;
        }

        /// <summary>
        /// Creates the inner dictionary on first use, with the same case-insensitive comparer as
        /// the outer one, so "The" and "the" share their followers.
        /// </summary>
        private Dictionary<string, int> Follower(string previous)
        {
            Dictionary<string, int> next;
            if (!followers.TryGetValue(previous, out next))
                followers[previous] = next = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            return next;
        }

        private static List<string> Ranked(IEnumerable<KeyValuePair<string, int>> entries)
        {
            // Ties on count are broken by ordinal key order. For example, with the=4, then=4 and
            // they=2 the result is the, then, they.
            return entries.OrderByDescending(e => e.Value).ThenBy(e => e.Key, StringComparer.Ordinal).Select(e => e.Key).ToList();
        }

        private void Fill(IEnumerable<string> found)
        {
            // Every slot is rewritten, and missing ones become "", so no earlier suggestion
            // survives a shorter result. The same array instance is reused, not replaced.
            string[] first = found.Take(Suggestions.Length).ToArray();
            for (int i = 0; i < Suggestions.Length; i++)
                Suggestions[i] = i < first.Length ? first[i] : "";
        }
    }
}
