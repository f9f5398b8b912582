namespace QuaneniaSoftware.Internal
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a filter over a set of words.
    /// </summary>
    internal class WordFilter
    {

        private HashSet<String> wordList;
        private FilterMode mode;

        /// <summary>
        /// Specifies how words are filtered.
        /// </summary>
        internal enum FilterMode
        {
            /// <summary>
            /// All words are allowed.
            /// </summary>
            DefaultAll,

            /// <summary>
            /// All words except the specified ones are allowed.
            /// </summary>
            AllExceptSpecified,

            /// <summary>
            /// Only the specified words are allowed.
            /// </summary>
            OnlySpecified
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WordFilter"/> class.
        /// </summary>
        /// <param name="modeDescription">The description of the selection mode.</param>
        /// <param name="wordText">The text containing the words.</param>
        public WordFilter(String modeDescription, String wordText)
        {
            // The set starts empty and stays empty in DefaultAll mode, so IsAllowed never consults
            // it there.
            this.wordList = new HashSet<String>();

            // Normalize parameters
            modeDescription = (modeDescription ?? String.Empty).Trim();
            wordText = (wordText ?? String.Empty).Trim();

            // Determine selection mode
            if ((modeDescription.Length == 0) || (modeDescription == "##any"))
            {
                this.Mode = FilterMode.DefaultAll;
            }
            else if (modeDescription == "##other")
            {
                this.Mode = FilterMode.AllExceptSpecified;
                // In this mode the whole trimmed word text is a single entry, not split into
                // words, so only an exact match of the full text is rejected.
                this.wordList.Add(wordText);
            }
            else
            {
                // Parse the words
                this.Mode = FilterMode.OnlySpecified;
                // The words are split out of the mode description, not out of wordText; wordText
                // only enters through the ##targetNamespace keyword.
                var words = ParseWordText(modeDescription);
                if (words != null)
                {
                    foreach (var word in words)
                    {
                        if (word == "##local")
                        {
                            // ##local adds the empty string, so an empty word is allowed; with
                            // no other words, nothing else passes.
                            this.wordList.Add(String.Empty);
                        }
                        else if (word == "##targetNamespace")
                        {
                            // ##targetNamespace is replaced by the whole trimmed word text; duplicates
                            // collapse in the set.
                            this.wordList.Add(wordText);
                        }
                        else
                        {
                            this.wordList.Add(word);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the word text.
        /// </summary>
        /// <param name="wordText">The text containing the words.</param>
        /// <returns>The words in the text.</returns>
        private static String[] ParseWordText(String wordText)
        {
            // RemoveEmptyEntries drops runs of whitespace, so "a  b" yields two words, never an
            // empty one.
            return wordText.Split(new char[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Gets or sets the selection mode.
        /// </summary>
        private FilterMode Mode
        {
            get => this.mode;
            set => this.mode = value;
        }

        /// <summary>
        /// Gets whether the specified word is allowed by this filter.
        /// </summary>
        /// <param name="wordText">The text of the word to check.</param>
        /// <returns><c>True</c> if the word is allowed; otherwise, <c>false</c>.</returns>
        public Boolean IsAllowed(String wordText)
        {
            switch (this.Mode)
            {
                case FilterMode.DefaultAll:
                    return true;
                case FilterMode.AllExceptSpecified:
                    return !this.wordList.Contains(wordText);
                case FilterMode.OnlySpecified:
                    return this.wordList.Contains(wordText);
            }
            // Reached only for a mode value outside the enum, which denies every word.
            return false;
        }

    }
}
