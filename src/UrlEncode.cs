/*
 * Percent-encodes a string for URLs, one character at a time. ASCII letters, digits and the eight
 * marks accepted by IsSafe pass through, a space becomes '+', other ASCII characters become %xx,
 * and any character above 0x7F becomes a %u form with four hex digits. All hex digits are
 * lowercase.
 */
using System.Text;

namespace Garlalin
{
    public class UrlEncode
    {
        public static string UrlEncodeUnicode(string s)
        {
            // A null argument throws here.
            int count = s.Length;

            StringBuilder builder = new StringBuilder(count);

            for (int i = 0; i < count; i++)
            {

                char ch = s[i];

                // The mask keeps bits 7 to 15, so the test holds only for code points 0 to 127.
                if ((ch & 0xff80) == 0)
                {

                    // 7 bit

                    if (IsSafe(ch))
                    {

                        builder.Append(ch);

                    }
                    else if (ch == ' ')
                    {

                        builder.Append('+');

                    }
                    else
                    {

                        // convert to hex

                        builder.Append('%');

                        // Example: '/' is 0x2F, which gives '%', then '2', then 'f', so "%2f".
                        builder.Append(IntToHex((ch >> 4) & 0xf));

                        builder.Append(IntToHex((ch) & 0xf));

                    }



                }
                else
                {

                    //unicode

                    builder.Append("%u");

                    // Example: 'é' is 0x00E9 and becomes "%u00e9"; a surrogate pair is written as
                    // two separate %u groups.
                    builder.Append(IntToHex((ch >> 12) & 0xf));

                    builder.Append(IntToHex((ch >> 8) & 0xf));

                    builder.Append(IntToHex((ch >> 4) & 0xf));

                    builder.Append(IntToHex((ch) & 0xf));



                }
            }

            return builder.ToString();
        }



        // helpers



        private static char IntToHex(int n)
        {

            // n is always 0 to 15 because callers mask with 0xf; 10 to 15 map to 'a' to 'f'.
            if (n <= 9)



                return (char)(n + '0');

            else

                return (char)(n - 10 + 'a');

        }



        private static bool IsSafe(char ch)
        {

            // Letters and digits are accepted outright; besides them only the eight punctuation
            // marks below pass.
            if (((ch >= 'a') && (ch <= 'z')) || ((ch >= 'A') && (ch <= 'Z')) || ((ch >= '0') && (ch <= '9')))

                return true;



            switch (ch)
            {

                case '!':

                case '\'':

                case '(':

                case ')':

                case '*':

                case '-':

                case '.':

                case '_':



                    return true;

            }



            return false;

        }
    }
}
