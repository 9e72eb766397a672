/*
 * Describes one order item with quantity and delivery address. Its time is a plain double.
 */
using System;

namespace Garlalin.Data
{
    public class OrderItem
    {
        public double id { get; set; }
        public String title { get; set; }
        public int count { get; set; }
        public String dealImage { get; set; }
        public String status { get; set; }
        public String deliver_address { get; set; }
        public double money { get; set; }
        public double dealId { get; set; }
        public double time { get; set; }
        public string timeString
        {
            get
            {
                // Unlike Order.timeString, this keeps the time of day, e.g. "2020-01-31 14:05:09"
                // with a 24-hour clock.
                return Utils.GetDateTime(time).ToString("yyyy-MM-dd HH:mm:ss");
            }
        }
    }
}
