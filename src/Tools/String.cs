using System;
using System.Collections.Generic;
using System.Text;

namespace BelsaRel.Tools
{
    /// <summary>
    /// Provides support for processing text
    /// </summary>
    public static class String
    {
        /// <summary>
        /// Split text into tokens at white space; a token in double quotes may hold white space and loses its quotes
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static List<string> Tokenize(string text)
        {
            // A quote inside a token doesn't split it, so a"b c"d gives the one token "ab cd".
            List<string> tokens = new List<string>();
            StringBuilder token = new StringBuilder();
            bool inQuotes = false;
            bool hasToken = false;      // Also true for an empty quoted token

            // A null text throws NullReferenceException here, as foreach reads it.
            foreach (char character in text)
            {
                if (character == '"')
                {
                    inQuotes = !inQuotes;
                    // Set even when the quotes hold nothing, so "" still yields an empty string.
                    hasToken = true;
                }
                else if (char.IsWhiteSpace(character) && !inQuotes)
                {
                    if (hasToken)
                        tokens.Add(token.ToString());
                    token.Clear();
                    hasToken = false;
                }
                else
                {
                    token.Append(character);
                    hasToken = true;
                }
            }

            // Adds the last token; an unclosed quote keeps the rest of the text, white space
            // included, in it.
            if (hasToken)
                tokens.Add(token.ToString());

            return tokens;
        }

        /// <summary>
        /// Run the action on every item; throw once afterwards if any failed, naming each failure
        /// </summary>
        /// <param name="items"></param>
        /// <param name="action"></param>
        public static void ProcessMultiple(IEnumerable<string> items, Action<string> action)
        {
            bool successful = true;
            string errorMessage = "";

            // A failing item doesn't stop the loop: every item is tried. With no items nothing is
            // run or thrown.
            foreach (string item in items)
            {
                try
                {
                    action(item);
                }
                catch (Exception ex)
                {
                    // The caught exceptions are not kept: only their messages reach the one thrown
                    // afterwards.
                    successful = false;
                    // Messages are joined in item order, e.g. "x" and "y" give "x; y".
                    errorMessage += (errorMessage == "" ? "" : "; ") + ex.Message;
                }
            }

            // Throw an exception if there was a problem
            if (!successful)
                throw new Exception("One or more items failed to be processed: " + errorMessage);
        }
    }
}
