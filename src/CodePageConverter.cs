/*
 * Rewrites the Croatian letters in a string from one code page's ten-character letter table to
 * another's and leaves every other character unchanged. Each code page name selects a table of the
 * same length and order. Any name other than CP437, CP437CRO or CP852, including an empty one,
 * selects the table of Unicode Croatian letters.
 */
using System;
using System.Text;

namespace Fiskal
{
    class CodePageConverter
    {
        public static string Convert(string value, string CPFrom, string CPTo)
        {
            string croatianLettersFrom;
            string croatianLettersTo;

            if (CPFrom == "CP437")
            {
                croatianLettersFrom = "sSdDcCcCzZ";
            }
            else if (CPFrom == "CP437CRO")
            {
                croatianLettersFrom = @"{[|\~^}]`@";
            }
            else if (CPFrom == "CP852")
            {
                croatianLettersFrom = "ȱȰȈȉřŲĴŃŧŦ";
            }
            else
            {
                croatianLettersFrom = "šŠđĐčČćĆžŽ";
            }

            if (CPTo == "CP437")
            {
                croatianLettersTo = "sSdDcCcCzZ";
            }
            else if (CPTo == "CP437CRO")
            {
                croatianLettersTo = @"{[|\~^}]`@";
            }
            else if (CPTo == "CP852")
            {
                croatianLettersTo = "ȱȰȈȉřŲĴŃŧŦ";
            }
            else
            {
                croatianLettersTo = "šŠđĐčČćĆžŽ";
            }

            // When both names select the same table, for example two unrecognised names, the
            // translation would change nothing, so the input object is returned as it is.
            if (croatianLettersFrom == croatianLettersTo)
                return value;

            StringBuilder s = new StringBuilder();
            foreach (char c in value)
            {
                // IndexOf returns the first match. In the CP437 table, c and C each appear twice
                // (positions 4 and 6, and 5 and 7). So converting from CP437 turns 'c' into
                // position 4, the letter č, and never into ć. Converting into CP437 merges č and ć
                // into c.
                int i = croatianLettersFrom.IndexOf(c);
                if (i > -1)
                    s.Append(croatianLettersTo[i]);
                else
                    s.Append(c);
            }

            return s.ToString();
        }
    }
}
