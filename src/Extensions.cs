/*
 * Provides string helpers for the fixed text input format, plus a serializer for the error log.
 * Dates must have the form d.m.y h:m:s with numeric parts. Amounts are normalised to a point
 * decimal separator, and field values are trimmed, with blank values turned into null. A bad date
 * throws a FiskException with ErrorCodes.InvalidDateFormat, while a bad amount just yields null.
 */
using System;
using DALVITIX;
using Fiskal.Logs;



namespace Fiskal
{
    static class FiskStringXT
    {
        /// <summary>
        /// Null, an empty string and a string of only spaces, tabs or line breaks all count as
        /// blank.
        /// </summary>
        public static bool IsNullEmptyWhitespace(string s)
        {
            if (s != null)
                return s.Trim() == string.Empty;
            else
                return true;
        }

        /// <summary>
        /// Expects exactly one space between the date and the time, dots inside the date and colons
        /// inside the time, for example 05.03.yyyy 14:07:09. Leading zeros are optional because
        /// int.TryParse also accepts 5 or 7.
        /// </summary>
        public static DateTime ParseFiskDateTime(this string dt)
        {
            if (!String.IsNullOrEmpty(dt))
            {
                string[] dtpart = dt.Split(' ');

                if (dtpart.Length == 2 && !String.IsNullOrEmpty(dtpart[0]) && !String.IsNullOrEmpty(dtpart[1]))
                {
                    string[] dpart = dtpart[0].Split('.');
                    string[] tpart = dtpart[1].Split(':');

                    if (dpart.Length == 3 && tpart.Length == 3 &&
                        !String.IsNullOrEmpty(dpart[0]) && !String.IsNullOrEmpty(dpart[1]) && !String.IsNullOrEmpty(dpart[2]) &&
                        !String.IsNullOrEmpty(tpart[0]) && !String.IsNullOrEmpty(tpart[1]) && !String.IsNullOrEmpty(tpart[2]))
                    {
                        int d, m, y, hh, mm, ss;

                        if (int.TryParse(dpart[0], out d) &&
                            int.TryParse(dpart[1], out m) &&
                            int.TryParse(dpart[2], out y) &&
                            int.TryParse(tpart[0], out hh) &&
                            int.TryParse(tpart[1], out mm) &&
                            int.TryParse(tpart[2], out ss))
                        {
                            // The month is checked before DaysInMonth is called, so DaysInMonth
                            // only ever sees months 1 to 12. The day limit follows the given year,
                            // so day 29 of month 2 passes only in a leap year.
                            if (hh >= 0 && hh < 24 && mm >= 0 && mm < 60 && ss >= 0 && ss < 60 &&
                                m >= 1 && m <= 12 && d >= 1 && d <= DateTime.DaysInMonth(y, m))
                            {
                                return new DateTime(y, m, d, hh, mm, ss);
                            }
                        }
                    }
                }
            }

            // Every rejected shape falls through to this point, including null or empty input, a
            // missing part or a non-numeric part.
            FiskException fe = new FiskException(String.Format("Datum '{0}' nije u ispravnom formatu. Zahtjevani format je '{1}'.",
                                                            dt, InputReformatter.RequiredDateTimeFormat));
            fe.AddError(ErrorCodes.InvalidDateFormat, String.Format("Neispravan format datuma '{0}'.", dt));
            throw fe;
        }


        /// <summary>
        /// Examples: '12,5' gives '12.5', '7' gives '7.00', '-3.25' stays as it is, and '.5' gives
        /// '.5'. Digits after the separator are kept as given, not padded or rounded.
        /// </summary>
        public static string ParseFiskAmount(this string a)
        {
            if (!String.IsNullOrEmpty(a) && FiskStringXT.IsValidDecimal(a))
            {
                // u file formatu se UVIJEK koristi točka kao decimalni separator
                const string decsep = ".";

                // IsValidDecimal allows at most one separator, so the split gives one or two parts
                // and b is always set.
                string[] d = a.Split('.', ',');
                string b = null;

                // bez decimala
                if (d.Length == 1)
                {
                    b = d[0] + decsep + "00";
                }

                // s decimalama
                if (d.Length == 2)
                {
                    b = d[0] + decsep + d[1];
                }

                return b;
            }

            return null;
        }


        /// <summary>
        /// Trims the value and returns null for a string that is empty after trimming. A null
        /// string makes Trim throw NullReferenceException.
        /// </summary>
        public static string GetFiskValue(this string a)
        {
            string s = a.Trim();

            if (s.Length == 0)
                return null;
            else
                return s;
        }


        /// <summary>
        /// Accepts digits, at most one '.' or ',', and a '-' only before anything else.
        /// minusPartPresent is set after any digit or separator, so any later '-' is rejected. For
        /// example, '-1,5' passes, while '1-5', '--1' and '1.2.3' fail.
        /// </summary>
        static bool IsValidDecimal(string a)
        {
            bool decPartPresent = false;
            bool minusPartPresent = false;

            foreach (char c in a)
            {
                if (!Char.IsDigit(c))
                {
                    if (c == '-')
                    {
                        if (minusPartPresent)
                        {
                            return false;
                        }
                        else
                        {
                            minusPartPresent = true;
                            continue;
                        }
                    }

                    if (c == '.' || c == ',')
                    {
                        if (decPartPresent)
                        {
                            return false;
                        }
                        else
                        {
                            decPartPresent = true;
                            minusPartPresent = true;
                            continue;
                        }
                    }

                    return false;
                }
                else
                {
                    minusPartPresent = true;
                }
            }

            return true;
        }
    }
	
    static class ErrorLogXT
    {
        /// <summary>
        /// Writes each entry as 'code;message' on its own line. Any ';' inside a message becomes
        /// '|' so that the first ';' always separates the code. An empty log yields an empty
        /// string.
        /// </summary>
        public static string SerializeLog(this ErrorLog errLog)
        {
            string s = "";

            foreach (LogError e in errLog.Entries)
            {
                s += (s.Length > 0 ? Environment.NewLine : "") + e.ErrorCode.ToString() + ';' +
                     e.Message.Replace(';', '|');
            }

            return s;
        }
    }    
}
