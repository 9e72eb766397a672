/*
 * Adds a date-only display form of the coupon's numeric send time.
 */
namespace Garlalin.Data
{
    public partial class Coupon
    {
        public string status { get; set; }
        public string card { get; set; }
        public double sendTime { get; set; }
        public string pwd { get; set; }
        public string sendTimeString
        {
            get
            {
                // Converts through Utils.GetDateTime, then keeps only the year, month and day,
                // e.g. "2020-01-31".
                return Utils.GetDateTime(sendTime).ToString("yyyy-MM-dd");
            }
        }
    }
}
