/*
 * Holds a deal list response with its server time. It also carries one static clock offset shared
 * by the whole application.
 */
using System;

namespace Garlalin.Data
{
    public class FindDeals
    {
        /// <summary>
        /// This static offset is added to the local time by CountDownControl, so every countdown
        /// uses the same correction.
        /// </summary>
        public static TimeSpan relativeErrorTimeSpan { get; set; }

        public double now { get; set; }
        public DateTime nowDateTime
        {
            get
            {
                return Utils.GetDateTime(now);
            }
        }
        public Deal[] array { get; set; }
    }
}
