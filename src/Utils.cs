/*
 * Static helpers shared by the pages: a success code for service replies, parsing of service
 * timestamps into DateTime, extraction of a phone number from free text, numeric-entity encoding
 * of non-ASCII text, and a breadth-first search of the visual tree for the first element of a
 * given type. None of them keeps state.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Garlalin
{
    public class Utils
    {

        /// <summary>
        /// Value of succ that marks a successful reply; LoginPage compares Login.succ with it.
        /// </summary>
        public const int SUCCESS_CODE = 1;


          
        public const double LISTBOX_V_OFFSET_MISTAKE = 0.1;

        public static DateTime GetDateTime(object time)
        {
            try
            {
                // The value is read as milliseconds: times 10000 gives ticks of 100 ns, so 1000
                // becomes one second after the fixed start below.
                TimeSpan ts = new TimeSpan(Convert.ToInt64(time) * 10000);
                // Results are measured from this fixed start, including its 8-hour part; an input
                // of 0 returns exactly this value.
                DateTime dtStart = new DateTime(1970, 1, 1, 8, 0, 0);
                return dtStart.Add(ts);
            }
            catch
            {
                // Reached when the value cannot be read as a number; the text is then tried as
                // "yyyyMMdd HHmmss" and read by fixed positions.
                string str = time.ToString();
                if (Regex.IsMatch(str, @"\d{8} \d{6}"))
                {
                    return new DateTime(Convert.ToInt32(str.Substring(0, 4)), Convert.ToInt32(str.Substring(4, 2)), Convert.ToInt32(str.Substring(6, 2)),
                        Convert.ToInt32(str.Substring(9, 2)), Convert.ToInt32(str.Substring(11, 2)), Convert.ToInt32(str.Substring(13, 2)));
                }
                // Any other text yields the current time rather than an error.
                return DateTime.Now;
            }
        }


        /// <summary>
        /// Collects digits from the first digit onward, skipping any non-digits between them, and
        /// stops at the first non-digit once 8 digits are collected (10 when they start with 400 or
        /// 800); returns the original text from the first digit to that point, separators included.
        /// </summary>
        public static string ParserPhoneNumber(string str)
        {
            if (str == null)
            {
                return null;
            }
            int startPos = 0;
            int endPos = 0;
            string number = "";
            bool isBegan=false;
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] >= '0' && str[i] <= '9')
                {
                    if (!isBegan)
                    {
                        startPos = i;
                    }
                    isBegan = true;
                    number += str[i];
                    endPos = i + 1;
                }
                else
                {
                  if (isBegan)
                  {
                     
                         // Example: for "tel 1234-5678 now", at '-' only 4 digits are collected,
                         // so the scan goes on; at the space after '8' there are 8, so endPos
                         // stops there and the result is "1234-5678".
                         if (number.StartsWith("400") || number.StartsWith("800"))
                          {
                             if (number.Length >= 10)
                             {
                                 endPos = i;
                                 break;
                             }
                         }
                         else if(number.Length >= 8)
                         {
                             endPos = i;
                             break;
                         }
                     
                  }
                    
                }
            }
            // Fewer than 7 digits in total means no number; if the text ends without a stop,
            // endPos stays just after the last digit.
            if (number.Length < 7)
            {
                return null;
            }
            return str.Substring(startPos, endPos-startPos);
        }
        /// <summary>
        /// Replaces each character above 127 with a decimal numeric reference, so 'é' (233) becomes
        /// "&amp;#233;"; ASCII characters are copied unchanged.
        /// </summary>
        public static string ConvertExtendedASCII(string HTML)
        {
            string retVal = "";
            char[] s = HTML.ToCharArray();
            foreach (char c in s)
            {
                if (Convert.ToInt32(c) > 127)
                    retVal += "&#" + Convert.ToInt32(c) + ";";
                else
                    retVal += c;
            }
            return retVal;
        }

        /// <summary>
        /// Breadth-first: each level is searched before deeper ones, children are visited from last
        /// to first, and the first match is returned; the root itself is never tested, and null
        /// means no descendant matched.
        /// </summary>
        public static T FindChildOfType<T>(DependencyObject root) where T : class
        {
            Queue<DependencyObject> queue = new Queue<DependencyObject>();
            queue.Enqueue(root);


            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                for (int i = VisualTreeHelper.GetChildrenCount(current) - 1; 0 <= i; i--)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    var typedChild = child as T;
                    if (typedChild != null)
                    {
                        return typedChild;
                    }
                    queue.Enqueue(child);
                }
            }
            return null;
        }
    }
}
