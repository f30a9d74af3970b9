using System;
using System.Collections.Generic;

namespace SELREFEN.Win7.Services.Video
{
    /// <summary>
    /// Compares a keyword with a word of the search key: equal when the keyword contains the word,
    /// ignoring case.
    /// </summary>
    public class StringContains : IEqualityComparer<string>
    {
        public bool Equals(string keyword, string word)
        {
            return keyword != null && word != null && keyword.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        // A constant hash makes every comparison go through Equals.
        public int GetHashCode(string obj)
        {
            return 0;
        }
    }
}
