namespace Garlalin.Data
{
    public class Coupon
    {
        public double id { get; set; }
        public string status { get; set; }
        public string card { get; set; }
        /// <summary>
        /// Raw numbers turned into dates by Utils.GetDateTime.
        /// </summary>
        public double expireTime { get; set; }
        public double sendTime { get; set; }
        public string pwd { get; set; }
        public string expireTimeString
        {
            get
            {
                // Date only, no time of day.
                return Utils.GetDateTime(expireTime).ToString("yyyy-MM-dd");
            }
        }
        public string sendTimeString
        {
            get
            {
                return Utils.GetDateTime(sendTime).ToString("yyyy-MM-dd");
            }
        }
    }
}
