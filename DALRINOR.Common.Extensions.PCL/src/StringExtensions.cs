/*
 * Extension methods that shorten, compare, test, replace, split and clean strings. The GUID regex
 * is built once in the static constructor and reused by every IsGuid call. The chunking SplitAt
 * calls the two-part SplitAt in a loop, feeding each remainder back in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DALRINOR.Common.Extensions.PCL
{
    public static class StringExtensions
    {
        private static readonly Regex _GuidPatternRegex;
        static StringExtensions()
        {
            // Accepts only the bare 8-4-4-4-12 hex form, so braces, parentheses or surrounding
            // spaces fail the match.
            var pattern = @"^[a-fA-F0-9]{8}(-[a-fA-F0-9]{4}){3}-[a-fA-F0-9]{12}$";
            _GuidPatternRegex = new Regex(pattern);
        }

        public static string Ellipse(this string value)
        {
            return Ellipse(value, 40);
        }

        public static string Ellipse(this string value, int maxLength)
        {
            if (value.IsNullOrEmpty())
            {
                return String.Empty;
            }

            if (value.Length <= maxLength)
            {
                return value;
            }

            // Keeps a head and a tail around three dots so the result is exactly maxLength long:
            // for a 20-character value and maxLength 10, it keeps the first 5 characters, then
            // '...', then the last 2.
            var firstHalfLength = maxLength / 2;
            var firstHalf = value.Substring(0, firstHalfLength);
            firstHalf += "...";

            var secondHalfLength = maxLength - firstHalfLength - 3;
            firstHalf += value.Substring(value.Length - secondHalfLength, secondHalfLength);

            return firstHalf;
        }

        public static bool EqualsIgnoreCase(this string source, string other)
        {
            // Null and empty strings count as equal to each other.
            if (source.IsNullOrEmpty())
            {
                return other.IsNullOrEmpty();
            }
            return source.Equals(other, StringComparison.OrdinalIgnoreCase);
        }

        public static Boolean IsGuid(this String stringValue)
        {
            if (String.IsNullOrEmpty(stringValue))
                return false;
            
            return _GuidPatternRegex.IsMatch(stringValue);
        }

        public static bool IsNullOrEmpty(this string stringValue)
        {
            return String.IsNullOrEmpty(stringValue);
        }

        public static String ReplaceCaseInsensitive(this String str, String findMe, String newValue)
        {
            // findMe is escaped so it matches literally; in newValue, '$1' becomes '$$1', which
            // the outer Replace writes back as the literal text '$1'.
            return Regex.Replace(str,
                                 Regex.Escape(findMe),
                                 Regex.Replace(newValue, @"\$[0-9]+", @"$$$0"),  // Avoid '$' in newValue being interpreted as backreference ('$$' -> '$')
                                 RegexOptions.IgnoreCase);
        }

        public static void SplitAt(this string arg, int index, out string a, out string b)
        {
            if (index < 0)
            {
                throw new IndexOutOfRangeException("index must be greater than zero.");
            }

            if (arg == null)
            {
                throw new ArgumentNullException("arg", "Parameter 'arg' can not be null.");
            }

            a = string.Empty;
            b = string.Empty;

         
            // An index at or past the end puts the whole string in a and leaves b empty, so "abc"
            // split at 3 gives "abc" and "".
            if (index > arg.Length - 1)
            {
                a = arg;
                return;
            }

            a = arg.Substring(0, index);
            b = arg.Substring(index);
        }

        public static string[] SplitAt(this string arg, int everyIndex)
        {
            if (everyIndex < 0)
            {
                throw new IndexOutOfRangeException("index must be greater than zero.");
            }

            if (arg == null)
            {
                throw new ArgumentNullException("arg", "Parameter 'arg' can not be null.");
            }

            int count = arg.Length / everyIndex;
            List<string> outValues = new List<string>(count + 1);
            string a, b;

            // Each pass peels off everyIndex characters, so "abcdefg" by 3 gives "abc", "def" and
            // "g"; an empty input still yields one empty element because the loop body runs once.
            do
            {
                arg.SplitAt(everyIndex, out  a, out b);
                outValues.Add(a);
                arg = b;
            } while (!b.IsNullOrEmpty());

            return outValues.ToArray();
        }


        public static DateTime ToDateTime(this String txt)
        {
            return DateTime.Parse(txt);
        }

        public static string SplitCamelCase(this String camelCasedString)
        {
            // Breaks between a lowercase and an uppercase letter, and before the last capital of a
            // run that begins a new word: "parseHTMLString" becomes "parse HTML String".
            return String.Join(" ", Regex.Split(camelCasedString, "(?<=[a-z])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])"));
        }

        public static string ToDatabaseSafeName(this String str)
        {
            // Drops every character that is not an ASCII letter, including digits and underscores,
            // so "Order_Id 2" becomes "OrderId".
            return Regex.Replace(str, "[^a-zA-Z]+", "");
        }
    }
}
