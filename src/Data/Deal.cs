/*
 * Describes one deal as read from JSON and adds ready-to-bind display strings for prices,
 * discount, sales count, business details and start/end times. The display properties are computed
 * on every read from the raw fields, so they never go stale.
 */
using Garlalin;
namespace Garlalin.Data
{
    public class Deal
    {
        public string tinyImage { get; set; }
        public float? marketPrice { get; set; }
        public string marketPriceString
        {
            get
            {
                // A null marketPrice formats as empty text, leaving just the label and currency
                // sign.
                return string.Format("原价:￥{0}", marketPrice);
            }
        }
        public float currentPrice { get; set; }
        public string currentPriceString
        {
            get
            {
                return string.Format("￥{0}", currentPrice);
            }
        }
        public string middleTitle { get; set; }
        public string discount
        {
            get;
            set;
        }
        public string discountString
        {
            get             
            {
                // discount is inserted as-is between the label and the unit character.
                return string.Format("折扣:{0}折", discount);
            }
        }

        /// <summary>
        /// The catalog ids are fixed numbers 178–182, and firCatalogId is read into this enum.
        /// </summary>
        public enum DealCatalog
        {
            Meishi = 178,//美食
            Yule = 179,//娱乐
            Shenghuo = 180,//生活服务
            Wanggou = 181,//网购
            Qita = 182,//其他
        }

        public int saleCount
        {
            get;
            set;
        }
        public string saleCountString 
        {
            get
            {
                 return string.Format("{0}人已购买", saleCount);
            }
        }
        public string savedPriceString
        {
            get
            {
                // Nullable arithmetic: with marketPrice null the result is null and the amount is
                // blank. For example, 100 and 80 give "节省:￥20".
                return string.Format("节省:￥{0}", marketPrice - currentPrice);
            }
        }
        public string businessTitle { get; set; }
        public string businessAddress { get; set; }
        public string businessAddressString
        {
            get
            {
                // "<br/>" is replaced first, so its "<br" prefix is not caught by the second call.
                // For example, "A<br/>B<br>C" becomes "A BC". A null address throws.
                return businessAddress.Replace("<br/>", " ").Replace("<br>", "");
            }
        }
        public string businessPhone { get; set; }
        public string businessPhoneString
        {
            get
            {
                return businessPhone.Replace("<br/>", " ").Replace("<br>", "");
            }
        }
        public string minTitle { get; set; }
        public string url { get; set; }
        public double id { get; set; }
        public string title { get; set; }
        public float longitude
        {
            get;
            set;
        }
        public float latitude
        {
            get;
            set;
        }
        public DealCatalog  firCatalogId { get; set; }

        /// <summary>
        /// endTime is typed object while startTime is a double, but both are converted through
        /// Utils.GetDateTime.
        /// </summary>
        public object endTime { get; set; }
        public double startTime { set; get; }
        public System.DateTime endDateTime
        {
            get
            {
                return Utils.GetDateTime(endTime);
            }
        }

        public System.DateTime startDateTime
        {
            get
            {
                return Utils.GetDateTime(startTime);
            }
        }
    }
}
