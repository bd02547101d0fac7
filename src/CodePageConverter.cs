using System;
using System.Text;

namespace Fiskal
{
    class CodePageConverter
    {
        public static string Convert(string value, string CPFrom, string CPTo)
        {
            string hrozepFrom;
            string hrozepTo;

            if (CPFrom == "CP437")
            {
                hrozepFrom = "sSdDcCcCzZ";
            }
            else if (CPFrom == "CP437CRO")
            {
                hrozepFrom = @"{[|\~^}]`@";
            }
            else if (CPFrom == "CP852")
            {
                hrozepFrom = "ȱȰȈȉřŲĴŃŧŦ";
            }
            else
            {
                hrozepFrom = "šŠđĐčČćĆžŽ";
            }

            if (CPTo == "CP437")
            {
                hrozepTo = "sSdDcCcCzZ";
            }
            else if (CPTo == "CP437CRO")
            {
                hrozepTo = @"{[|\~^}]`@";
            }
            else if (CPTo == "CP852")
            {
                hrozepTo = "ȱȰȈȉřŲĴŃŧŦ";
            }
            else
            {
                hrozepTo = "šŠđĐčČćĆžŽ";
            }

            if (hrozepFrom == hrozepTo)
                return value;

            StringBuilder s = new StringBuilder();
            foreach (char c in value)
            {
                int i = hrozepFrom.IndexOf(c);
                if (i > -1)
                    s.Append(hrozepTo[i]);
                else
                    s.Append(c);
            }

            return s.ToString();
        }
    }
}
