/*
 * Holds one deal's data as settable properties and adds read-only views derived from them. The
 * introductions get HTML versions passed through Utils.ConvertExtendedASCII, and the three time
 * values get DateTime versions converted by Utils.GetDateTime.
 */
using System;
using System.Runtime.Serialization.Json;

namespace Garlalin.Data
{
    public partial class FindDeal
    {
        public string tinyImage { get; set; }
        public string tinyurl { get; set; }
        public double marketPrice { get; set; }
        public string businessPhone { get; set; }
        public double currentPrice { get; set; }
        public string middleTitle { get; set; }
        public string minTitle { get; set; }
        public string url { get; set; }
        public string discount { get; set; }
        public double id { get; set; }
        public string title { get; set; }
        public string businessTitle { get; set; }
        public string extraMapMarkers { get; set; }
        public float longitude { get; set; }
        public int saleCount { get; set; }
        public float latitude { get; set; }
        public int firCatalogId { get; set; }
        public string businessAddress { get; set; }
        public bool soldout { get; set; }
        public string introductionWap { get; set; }
        public string introduction { get; set; }
        public string introductionHtml
        {
            // Inserts a 100% width after every <img tag, so embedded images are sized to the width
            // of whatever renders this HTML.
            get { return Utils.ConvertExtendedASCII(introduction).Replace("<img", "<img width=\"100%\" "); }
        }
        public string introductionWapHtml
        {
            get { return Utils.ConvertExtendedASCII(introductionWap); }
        }
        public double payEndTime { get; set; }
        /// <summary>
        /// Unlike the other two time values, this one is typed object and is passed to
        /// Utils.GetDateTime as such.
        /// </summary>
        public object endTime { get; set; }
        public double startTime { get; set; }

        public DateTime payEndDateTime{get{return Utils.GetDateTime(payEndTime);}}
        public DateTime endDateTime { get { return Utils.GetDateTime(endTime); } }
        public DateTime startDateTime { get { return Utils.GetDateTime(startTime); } }


    }
}
