using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ELTENOR.Library
{
    // Extension methods for general string handling
    public static class StringExtensions
    {
        #region Substring type extraction/removal

        /// <summary>
        /// Get the left part of this string
        /// </summary>
        /// <param name="str">String to extract left part of</param>
        /// <param name="leftChars">Number of left characters to extract</param>
        /// <returns>Leftmost (MIN) leftChars characters</returns>
        public static string Left( this string str, int leftChars)
        {
            // Counts beyond the length are clamped, so "abc".Left(5) gives "abc". A negative count
            // makes Substring throw.
            int count = Math.Min(str.Length, leftChars);
            return str.Substring(0, count);
        }

        /// <summary>
        /// Get the right part of this string
        /// </summary>
        /// <param name="str">String to extract right part of</param>
        /// <param name="rightChars">Number of right characters to extract</param>
        /// <returns>Rightmost (MIN) rightChars characters</returns>
        public static string Right(this string str, int rightChars)
        {
            // Example: "abcdef".Right(2) gives count 2 and start 4, returning "ef".
            int count = Math.Min(str.Length, rightChars);
            int start = str.Length - count;
            return str.Substring(start, count);
        }

        /// <summary>
        /// Get the substring up to a given string
        /// </summary>
        /// <param name="str">String to extract from</param>
        /// <param name="subStr">Final substring</param>
        /// <returns>Part of string from start to first occurring <paramref name="subStr"/></returns>
        public static string LeftTo(this string str, string subStr)
        {
            // IndexOf(string) is culture-sensitive. "a=b".LeftTo("=") gives "a", and a missing
            // subStr returns the whole string. An empty subStr is found at 0, giving "".
            int subStrPos = str.IndexOf(subStr);
            if (subStrPos < 0)
                return str;
            else
                return str.Substring(0, subStrPos);
        }

        /// <summary>
        /// Truncate this string value with an optional trailer that won't take the length over the maximum
        /// </summary>
        /// <param name="str">String value to truncate</param>
        /// <param name="maxLength">Maximum length to truncate to (will not exceed including trailer length)</param>
        /// <param name="trailer">Optional trailer - defaults to ellipsis "..."</param>
        /// <returns>String truncated to not exceed maxLength including length of trailer string</returns>
        public static string TrimLength(this string str, int maxLength, string trailer = "...")
        {
            // Throws ArgumentException when maxLength is shorter than the trailer, even for a null
            // string.
            return StringUtils.TrimLength(str, maxLength, trailer);
        }

        /// <summary>
        /// Trim any null characters that might be found in this string
        /// </summary>
        /// <param name="str">Original string to trim</param>
        /// <returns>Trimmed string</returns>
        public static string TrimNulls(this string str)
        {
            // Only leading and trailing null characters are removed. Embedded nulls stay.
            return str.Trim(new char[] { '\0' } );
        }
        /// <summary>
        /// Trim any null or newline characters in this string
        /// </summary>
        /// <param name="str">Original string to trim</param>
        /// <returns>Trimmed string</returns>
        public static string TrimNullsAndNewlines(this string str)
        {
            // Spaces and tabs at the ends are kept. Only null, '\n' and '\r' are trimmed.
            return str.Trim(new char[] { '\0', '\n', '\r'  });
        }

        #endregion

        #region String comparisons

        /// <summary>
        /// Test if the string (A) is the same as another string (B), if the C# CASE INSENSITIVE/CULTURE based comparison says so
        /// </summary>
        /// <param name="str">String to test</param>
        /// <param name="strB">Comparison string</param>
        /// <returns>True if str and strB are equal (Compare(A,B) == 0)</returns>
        public static bool EQNoCase(this string str, string strB)
        {
            // The comparison is case-insensitive and uses the current culture. Two nulls compare
            // equal, and null sorts before any string.
            return (string.Compare(str, strB, true) == 0);
        }

        /// <summary>
        /// Test if the string (A) is NOT the same as another string (B), if the C# CASE INSENSITIVE/CULTURE based comparison says so
        /// </summary>
        /// <param name="str">String to test</param>
        /// <param name="strB">Comparison string</param>
        /// <returns>True if str and strB are NOT equal (Compare(A,B) != 0)</returns>
        public static bool NENoCase(this string str, string strB)
        {
            return (string.Compare(str, strB, true) != 0);
        }

        /// <summary>
        /// Compare string as a "natural" comparison, i.e. numbers inside the strings are treated as numeric, not alphabetical
        /// </summary>
        /// <param name="str">This string value</param>
        /// <param name="strB">String to compare against</param>
        /// <returns>As normal comparison methods (C# String.Compare), return less than zero if this string is less then strB, 
        /// zero if the same and greater than zero if this string is greater than strB</returns>
        public static int CompareToNatural(this string str, string strB)
        {
            return StringUtils.CompareNatural(str, strB);
        }

        #endregion

        #region General string convenience extension methods

        /// <summary>
        /// Extract the first line of a given text: from the start of this text up to the first line feed - or
        /// the entire text if there is no line feed
        /// </summary>
        /// <param name="str">String (text) to extract first line of</param>
        /// <returns>Calling string up to first line feed</returns>
        /// <remarks>Trims leading space and control characters - stops at first line feed character (or entire text if no line feed char)</remarks>
        public static string FirstLine(this string str)
        {
            // Example: "\r\n  Hello\tthere\r\nWorld" gives "Hellothere". Tabs are control
            // characters, so they are dropped even inside the line. Trailing spaces are kept.
            string result = "";
            bool started = false;
            foreach (char c in str )
            {
                if (char.IsControl(c))
                {
                    if (started)
                    {
                        // Stop at the first end of line (any end of line marker)
                        if (c == '\r' || c == '\n')
                            break;
                    }
                    // Skip any lead-in control characters to start the first line
                }
                else
                {
                    // Whitespace that is not a control character is skipped only until the first
                    // visible character. After that it is copied.
                    if (started || !char.IsWhiteSpace(c))
                    {
                        result += c;
                        started = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Convert the calling string into a correct Windows valid file name - this replaces all of the bad characters
        /// returned by System.IO.Path.GetInvalidFileNameChars
        /// </summary>
        /// <param name="str">Original string to process</param>
        /// <param name="trimSpaces">True if string should be trimmed for spaces before being returned</param>
        /// <returns>String with any bad characters replaced with underscore '_' char, optionally trimmed for space chars also</returns>
        public static string AsValidFileName(this string str, bool trimSpaces = true)
        {
            // The character class is rebuilt on every call from the union of invalid file-name and
            // path characters.
            string illegalPattern = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            Regex illRegEx = new Regex(string.Format("[{0}]", Regex.Escape(illegalPattern)));
            // Each invalid character becomes one underscore. For example, "a:b?.txt" becomes
            // "a_b_.txt".
            string result = illRegEx.Replace(str, "_");
            if (!trimSpaces)
                return result;
            else
                return result.Trim();
        }

        /// <summary>
        /// Test a string file name to see if it has a certain single extension using CASE-INSENSITIVE check.
        /// </summary>
        /// <param name="str">String file name to test</param>
        /// <param name="extn">Extension to test for, with or without the leading '.' character - e.g. ".png" or "png"</param>
        /// <returns>True if calling file name has the required (case-insensitve) file end sequence for its extension</returns>
        public static bool HasFileExtension(this string str, string extn)
        {
            // Both "png" and ".png" become ".png". An empty extn matches names that have no
            // extension, because GetExtension returns "" for them.
            string dotExtn = extn.Length > 0 && !extn.StartsWith(".") ? "." + extn : extn;
            return string.Compare(Path.GetExtension(str), dotExtn, true) == 0;
        }

        /// <summary>
        /// Split this string by a sequence of characters
        /// </summary>
        /// <param name="str">String to split</param>
        /// <param name="separators">Any sequence of separator characters</param>
        /// <returns>String split by the given separators, just as <see cref="String.Split(char[])"/></returns>
        public static string[] Split( this string str, string separators)
        {
            // Each character is a separate separator. Example: "a,b;c".Split(",;") gives "a", "b"
            // and "c". The pair ",;" is not treated as a two-character sequence.
            return str.Split(separators.ToCharArray());
        }

        /// <summary>
        /// Split a string quietly, trimming any space also and removing empty elements
        /// </summary>
        /// <param name="str">String to split</param>
        /// <param name="separators">Separator characters string, e.g. ",.;" will split the string using braeaks at ',' or '.' or ';'</param>
        /// <returns>Array of chopped and trimmed strings</returns>
        public static string[] SplitClean(this string str, string separators)
        {
            // Null or empty input gives an empty array, never null.
            if (string.IsNullOrEmpty(str))
                return new string[] { };
            // Example: "a, ,b" split on "," gives ["a","b"], because the blank middle part is
            // dropped after trimming.
            string[] words = str.Split(separators.ToCharArray());
            List<string> res = new List<string>();
            foreach( string word in words )
            {
                string trimword = word.Trim();
                if (trimword.Length > 0)
                    res.Add(trimword);
            }
            if (res.Count > 0)
                return res.ToArray();
            else
                return new string[] { };
        }

        /// <summary>
        /// Tidy the space in a string by trimming and removing any excess separator charaters, like multiple tabs, space, newlines, etc
        /// </summary>
        /// <param name="str">String to tidy</param>
        /// <param name="separators">Separators to use, default is standard C# type options of space, newline, carriage return and tab</param>
        /// <returns>Tidied string</returns>
        public static string CompactSpace(this string str, string separators = " \r\n\t")
        {
            // Example: "  a \r\n\t b " becomes "a b". Blank input gives "".
            return string.Join(" ", StringExtensions.SplitClean(str, separators));
        }

        /// <summary>
        /// Indicates if this string is either empty string ("") or null [NOT indicating if this is an empty or whitespace string]
        /// </summary>
        /// <param name="str">String to test</param>
        /// <returns>"True" if the String is either null or an empty string ("")</returns>
        public static bool IsNullOrEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }

        /// <summary>
        /// Indicates if this string is an empty or whitespace (containing only space, tab, crlf, etc) string (or NULL also)
        /// </summary>
        /// <param name="str">String to test</param>
        /// <returns>"True" if the string is either null or an empty ("") or whitespace ("   \r\n .. ") string</returns>
        public static bool IsEmptyOrWhiteSpace(this string str)
        {
            return string.IsNullOrWhiteSpace(str);
        }

        /// <summary>
        /// Return the NULL string if this string value is an empty or whitespace string, else return this string, e.g. filter out empty strings to NULL
        /// </summary>
        /// <param name="str">Variable containing string value to test</param>
        /// <returns>NULL if the string is either null or an empty ("") or whitespace ("   \r\n .. ") string, else the original string value</returns>
        public static string NullIfEmptyOrWhiteSpace(this string str)
        {
            // Non-blank values are returned untrimmed.
            return IsEmptyOrWhiteSpace(str) ? null : str;
        }

        /// <summary>
        /// Extension method for a call to a string to check if any of the test strings in a range match the start of the calling string
        /// </summary>
        /// <param name="str">String to test for any of the given test strings at the front of it</param>
        /// <param name="values">A sequence of string values to test</param>
        /// <returns>True if one or more of the test strings matches the calling string from the start</returns>
        public static bool StartsWith(this string str, params string[] values)
        {
            // Each test uses culture-sensitive StartsWith. With no values it returns false, and a
            // null entry throws.
            foreach (string testStart in values )
            {
                if (str.StartsWith(testStart))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Ensure that this string has a given trailing string. Typically used to guarantee trailing backslashes in file paths.
        /// </summary>
        /// <param name="str">String to test</param>
        /// <param name="value">End string to ensure it contains (at the end)</param>
        /// <returns>Supplied string with value appended if not already present</returns>
        public static string EnsureEndsWith(this string str, string value)
        {
            // The check uses culture-sensitive EndsWith. A null str throws.
            if (!str.EndsWith(value))
                return str + value;
            return str;
        }

        /// <summary>
        /// Agnostic conversion method for character seperator independant float value conversion, useful for other cultures such as European
        /// with (for example) "," as a decimal point separator in 0,5 instead of 0.5 etc. Does not use culture info.
        /// </summary>
        /// <param name="strVal">This string which should contain a numeric representation of a float (with or without decimal point)</param>
        /// <returns>Floating point (single precision float) representataion of the (potentially localised) string</returns>
        public static float ToFloatAgnostic( this string strVal)
        {
            // Blank input gives NaN instead of throwing. Every comma becomes a point, so "0,5"
            // gives 0.5. "1.234,5" becomes "1.234.5" and throws FormatException.
            if (string.IsNullOrWhiteSpace(strVal))
                return float.NaN;
            return Convert.ToSingle(strVal.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Agnostic conversion method for character seperator independant double precision float value conversion, useful for other cultures such as European
        /// with (for example) "," as a decimal point separator in 0,5 instead of 0.5 etc. Does not use culture info.
        /// </summary>
        /// <param name="strVal">This string which should contain a numeric representation of a float (with or without decimal point)</param>
        /// <returns>Floating point (double precision float) representataion of the (potentially localised) string</returns>
        public static double ToDoubleAgnostic(this string strVal)
        {
            if (string.IsNullOrWhiteSpace(strVal))
                return double.NaN;
            // Same rules as ToFloatAgnostic, but parsed at double precision.
            return Convert.ToDouble(strVal.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Combine a collection of strings into a multi-line string in this order
        /// </summary>
        /// <param name="strings">Collection of strings</param>
        /// <returns>Combined multiline string</returns>
        public static string Multiline(this IEnumerable<string> strings)
        {
            // An empty sequence gives "".
            return string.Join(Environment.NewLine, strings);
        }

        /// <summary>
        /// Combine a collection of strings into a multi-line string with a prefix on every line
        /// </summary>
        /// <param name="strings">Collection of strings</param>
        /// <param name="prefix">String to prefix each line with</param>
        /// <returns>Combined multiline string</returns>
        public static string Multiline(this IEnumerable<string> strings, string prefix)
        {
            // Example: ["a","b"] with prefix "> " gives "> a", a newline, then "> b". The
            // separator is Environment.NewLine.
            string multiline = "";
            foreach (string str in strings)
            {
                if (multiline.Length > 0)
                    multiline +=  Environment.NewLine;
                multiline += prefix + str;
            }
            return multiline;
        }

        #endregion

        #region CapitaliseFirst implementation

        /// <summary>
        /// Normalises capitalisation of a string so the first letter is in caps and the following letters are in small caps.
        /// 
        /// Examples:
        /// "big DOG" => "Big dog"
        /// "BIGGEST dog" => "Biggest dog"
        /// "big DOG, small CAT" => "Big dog, small cat"
        /// "big DOG. small CAT" => "Big dog. Small cat"
        /// "big DOG.small CAT" => "Big dog.Small cat"
        /// "big DOG.Small CAT" => "Big dog.Small cat"
        /// </summary>
        /// <param name="value">The text string to capitalise</param>
        /// <returns>A string with correct capitalisation applied</returns>
        public static string CapitaliseFirst(this string value)
        {
            StringBuilder stringBuilder = new StringBuilder(value);
            // newWord is true until a letter appears after a sentence break. newSentence means the
            // next letter is capitalised. newAbbreviation keeps the case of an all-caps run that
            // starts a sentence.
            bool newWord = true;
            bool newSentence = true;
            bool newAbbreviation = false;

            for (int i = 0, length = stringBuilder.Length; i < length; i++)
            {
                char currChar = stringBuilder[i];

                // char.IsSeparator covers space-type characters only. Tab, CR and LF are control
                // characters and fall to the final else branch.
                if (char.IsLetter(currChar))
                {
                    if (newSentence)
                    {
                        // Capitalise
                        if (char.IsLower(currChar))
                        {
                            stringBuilder[i] = char.ToUpper(currChar);
                        }

                        // At the last character neither branch runs and newSentence stays true,
                        // which is harmless because the loop ends.
                        if (!newAbbreviation)
                        {
                            // Check for abbreviations (next letter upper case) and ignore them
                            if (i + 1 < length)
                            {
                                // Example: "USA today" stays "USA today". 'S' is upper case, so
                                // "USA" is treated as an abbreviation and its case is left alone.
                                if (char.IsUpper(stringBuilder[i + 1]))
                                {
                                    // It's an abbreviation so don't go into newSentence mode yet
                                    newAbbreviation = true;
                                }
                                else
                                {
                                    // It's a normal word (not an abbreviation) so we are already past the first letter of 
                                    // a new sentence - i.e. we don't need to bother with the subsequent letters of the word
                                    newSentence = false;
                                }
                            }
                        }
                    }
                    else if (!newAbbreviation && char.IsUpper(currChar))
                    {
                        // Convert to lower case
                        stringBuilder[i] = char.ToLower(currChar);
                    }

                    newWord = false;
                }
                else if (char.IsSeparator(currChar))
                {
                    // Spaces before any letter, such as leading spaces, keep sentence-start mode.
                    // A space after a word ends it.
                    if (!newWord)
                    {
                        // If we reach the end of a word we are not starting a new sentence - as long 
                        // as we are not in a new word
                        newSentence = false;
                    }

                    newAbbreviation = false;                    
                }
                else if (char.IsPunctuation(currChar))
                {
                    // Every punctuation mark except ',' and ')' starts a new sentence. This
                    // includes '-', ''' and ':', so the next letter is capitalised.
                    bool newSentenceCalc = currChar != ',' && currChar != ')';
                    newSentence = newSentenceCalc;
                    newWord = newSentenceCalc;
                    newAbbreviation = false;                    
                }
                else
                {
                    // This char isn't a letter, separator or punctuation and so we are not at a new word - going to ignore it
                    newWord = false;
                    newSentence = false;
                    newAbbreviation = false;
                }
            }

            return stringBuilder.ToString();
        }

        #endregion


        /// <summary>
        /// Taken from here https://stackoverflow.com/questions/5796383/insert-spaces-between-words-on-a-camel-cased-token
        /// </summary>
        /// <param name="source"></param>
        /// <param name="splitter"></param>
        /// <returns></returns>
        public static string SplitCapitals(this string source, string splitter = " ")
        {
            // Every upper-case character after the first gets the splitter. "MyFileName" becomes
            // "My File Name", and "ABC" becomes "A B C". Null returns null.
            return source == null
            ? null
            : String.Concat(source.Select((x, p) => p > 0 && Char.IsUpper(x) ? splitter + x.ToString() : x.ToString()));
        }

        /// <summary>
        /// Taken from here: https://stackoverflow.com/questions/15986203/get-first-letters-of-a-string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToTLA(this string value)
        {
            // split the string
            var sa = SplitClean(value, " \t\r\n");

            // iterate through the strings within the sa collection
            // with each iteration grab the string, remove whitespaces, take the first char, and store it in a new collection
            var fl = from t in sa
                     select t[0];

            // take the first chars in the new collection, and join them
            return string.Join("", fl);
        }

        /// <summary>
        /// Taken from here https://stackoverflow.com/questions/1879395/how-to-generate-a-stream-from-a-string
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static Stream ToStream( this string source)
        {
            // The writer is flushed but not disposed, because disposing it would close the stream.
            // The caller owns and must dispose the returned stream.
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(source);
            writer.Flush();
            // The position is rewound so a reader starts at the beginning of the text rather than
            // at the end.
            stream.Position = 0;
            return stream;
        }


    }
}
