/*
 * Describes a coupon-list response: a success code, a count and an array of Coupon records, each
 * holding raw numeric timestamps alongside business and deal details. Get-only string properties
 * on Coupon turn those timestamps into display text by converting them with Utils.GetDateTime,
 * either as yyyy-MM-dd dates or as whole-day counts followed by the 天 suffix. The day counts are
 * measured against the local clock shifted by FindDeals.relativeErrorTimeSpan, so they depend on
 * that shared offset.
 */
using System;

namespace Garlalin.Data
{
    public partial class FindCoupons
    {
        public enum CouponOrderByState
        {
            BuyTime,
            ExpireTime,
            HadUsed
        };

        public int succ {get; set;}
        public int count { get; set; }
        public Coupon[] array { get; set; }
    }
    public partial class Coupon
    {
        public string businessName { get; set; }
        public bool hideSms { get; set; }
        public string busInfo { get; set; }
        public double dealId { get; set; }
        public string password { get; set; }
        public double id { get; set; }
        public string title { get; set; }
        public string dealImage { get; set; }
        public float longitude { get; set; }
        public float latitude { get; set; }
        public string mobile { get; set; }
        public double expireTime { get; set; }
        public double dealStartTime { get; set; }
        public double buyTime { get; set; }
        public double useTime { get; set; }


        public string passwordString
        {
            get
            {
                // Assumes password is not null; trimming keeps surrounding whitespace out of the
                // displayed code.
                return password.Trim();
            }
        }
        public string buyDaysString
        {
            get
            {
                DateTime now = DateTime.Now.Add(FindDeals.relativeErrorTimeSpan);
                DateTime bt = Utils.GetDateTime(buyTime);
                TimeSpan ddt = now.Subtract(bt);
                // Days truncates toward zero, so a purchase made 2 days 23 hours ago gives 2.
                int dt = ddt.Days;
                return string.Format("{0}天", dt);
            }
        }
        public string buyTimeString
        {
            get
            {
                return Utils.GetDateTime(buyTime).ToString("yyyy-MM-dd");
            }
        }
        public string expireDaysString
        {
            get
            {
                DateTime now = DateTime.Now.Add(FindDeals.relativeErrorTimeSpan);
                DateTime et = Utils.GetDateTime(expireTime);
                TimeSpan ddt = et.Subtract(now);
                // Counts down to expiry and goes negative after it; a coupon that expired 1.5 days
                // ago gives -1 because Days truncates toward zero.
                int dt = ddt.Days;
                return string.Format("{0}天", dt);
            }
        }
        public string expireTimeString
        {
            get
            {
                return Utils.GetDateTime(expireTime).ToString("yyyy-MM-dd");
            }
        }
        public string useTimeString
        {
            get
            {
                return Utils.GetDateTime(useTime).ToString("yyyy-MM-dd");
            }
        }
    }
}
