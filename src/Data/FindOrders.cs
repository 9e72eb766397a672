/*
 * Holds an order list response and the Order items in it. Each Order carries a price string and a
 * date-only time string for display.
 */
using System;

namespace Garlalin.Data
{
    public class FindOrders
    {
        public int succ { get; set; }
        public int count { get; set; }
        public Order[] array { get; set; }

        /// <summary>
        /// Three status codes, -1, 0 and 1, in that order.
        /// </summary>
        public static readonly int[] STATUS_CODE = {-1, 0, 1};
    }

    public class Order
    {
        public double id { get; set; }
        public String title { get; set; }
        public String dealImage { get; set; }
        public String status { get; set; }
        public double money { get; set; }
        public string moneyString
        {
            get
            {
                return string.Format("￥{0}", money);
            }
        }
        public double dealId { set; get; }
        /// <summary>
        /// time is typed object and passed straight to Utils.GetDateTime, then cut to the date.
        /// </summary>
        public object time { set; get; }
        public string timeString
        {
            get
            {
                return Utils.GetDateTime(time).ToString("yyyy-MM-dd");
            }
        }
    }
}
