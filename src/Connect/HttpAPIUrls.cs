/*
 * Builds request URLs for the backend API as strings. Each method joins ROOT, or WAP_ROOT for the
 * buy page, with an endpoint name and, where needed, an id path segment and a query string built
 * by MakeUriParams. ROOT is a mutable static field, so every call reads whatever value it holds at
 * that moment. Ids arrive as doubles, and the results are plain strings rather than Uri objects.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace Garlalin.Connect
{
    public static class HttpAPIUrls
    {
        public static string ROOT="http://www.groupbuy.example/symbian/";
        public const string WAP_ROOT="http://m.groupbuy.example/";
 
        public const string FINDCITYS = "findcitys";
        public const string FINDCOUPONS = "findcoupons";
        public const string FINDDEALS = "finddeals";
        public const string FINDTRAVELS = "findtravels";
        public const string FINDNEARVOUCHERS = "findnearvouchers";
        public const string FINDORDERS = "findorders";
        public const string FINDTOPVOUCHERS = "findtopvouchers";
        public const string FINDVOUCHERS = "findvouchers";
        public const string GETAREA = "getarea";
        public const string GETCATALOG = "getcatalog";
        public const string GETVERSION = "getversion";
        public const string LOGIN = "login";
        public const string SENDSMS = "sendsms";

        public const string ORDER_WAP = "order/orderconfirm";
        public const string ON_START = "onstart";

        public static string GetVersionUri()
        {
            return ROOT+GETVERSION;
        }

        public static string LoginUri(string user,string passw)
        {
            Dictionary<string, object> uriDic = new Dictionary<string, object>();
            uriDic.Add("email", user);
            uriDic.Add("password", passw);

            // Email and password go into the query string, where MakeUriParams escapes each value.
            return ROOT+LOGIN+MakeUriParams(uriDic);
        }

        public static string FindCitysUri()
        {
            return ROOT+FINDCITYS;
        }

        public static string FindDealsUri(double areaId)
        {
            Dictionary<string, object> uriDic = new Dictionary<string, object>();
            uriDic.Add("city", areaId);

            return ROOT + FINDDEALS + MakeUriParams(uriDic);
        }

        public static string FindTravelDealsUri(double areaId)
        {
            Dictionary<string, object> uriDic = new Dictionary<string, object>();
            uriDic.Add("city", areaId);

            return ROOT + FINDTRAVELS + MakeUriParams(uriDic);
        }

        public static string FindDealUri(double dealId)
        {
            // The deal id is a path segment, not a query parameter. For dealId 42 the result is
            // ROOT followed by finddeals/42, because a whole-valued double formats without
            // decimals.
            return string.Format("{0}{1}/{2}", ROOT, FINDDEALS, dealId);
        }

        public static string FindOrdersUri(double userId,string ticket,int status,int curpage)
        {
            Dictionary<string, object> uriDic = new Dictionary<string, object>();
            uriDic.Add("userId", userId);
            uriDic.Add("t", ticket);
            uriDic.Add("status", status);
            uriDic.Add("curpage", curpage);

            return ROOT + FINDORDERS + MakeUriParams(uriDic);
        }

        public static string FindOrderUri(double userId, string ticket, double id)
        {
            Dictionary<string, object> uriDic = new Dictionary<string, object>();
            uriDic.Add("userId", userId);
            uriDic.Add("t", ticket);

            // Combines both styles: the order id as a path segment, followed by the query string
            // holding userId and t.
            return string.Format("{0}{1}/{2}{3}", ROOT, FINDORDERS, id, MakeUriParams(uriDic));
        }

        public static string FindCouponsUri(double userId, string ticket, int curPage, Data.FindCoupons.CouponOrderByState state)
        {
            Dictionary<string, object> uriDic = new Dictionary<string, object>();
            uriDic.Add("userId", userId);
            uriDic.Add("t", ticket);
            uriDic.Add("curpage", curPage);
            bool used = false;
            bool expire = false;
            // Maps the sort state onto two flags. BuyTime leaves used and expire false, ExpireTime
            // sets only expire, and HadUsed sets only used. Any other value keeps both false, the
            // same as BuyTime. The flags format as True or False in the query.
            switch (state)
            {
                case Data.FindCoupons.CouponOrderByState.BuyTime:
                    used = false;
                    expire = false;
                    break;
                case Data.FindCoupons.CouponOrderByState.ExpireTime:
                    used = false;
                    expire = true;
                    break;
                case Data.FindCoupons.CouponOrderByState.HadUsed:
                    used = true;
                    expire = false;
                    break;
            }
            uriDic.Add("used", used);
            uriDic.Add("expire", expire);
            

            return ROOT + FINDCOUPONS + MakeUriParams(uriDic);
        }


        public static string GetDealBuyNowUri(double dealId)
        {
            Dictionary<string,object> dic=new Dictionary<string,object>();
            // User id and ticket are added only when a login exists, so a logged-out user gets a
            // URL that carries just dealId.
            if (Data.Login.loginInfo != null)
            {
                dic.Add("userId", Data.Login.loginInfo.userId);
                dic.Add("t", Data.Login.loginInfo.ticket);
            }
            dic.Add("dealId",dealId);

            return WAP_ROOT +ORDER_WAP + MakeUriParams(dic);
        }




        /// <summary>
        /// Turns the pairs into a query string. Values are formatted with string.Format and escaped
        /// with Uri.EscapeDataString, while keys are used as given. An ampersand follows each pair
        /// and the last one is cut off, so {city: 12} gives ?city=12. A null or empty dictionary
        /// yields an empty string, which leaves the URL without a question mark.
        /// </summary>
        static string MakeUriParams(Dictionary<string, object> uriParams)
        {
            string result = "";
            if (uriParams != null && uriParams.Count > 0)
            {
                result = "?";
                string onestr;
                foreach (string key in uriParams.Keys)
                {
                    onestr = System.Uri.EscapeDataString(string.Format("{0}", uriParams[key]));
                    result = result + key + "=" + onestr + "&";
                }
                result = result.Substring(0, result.Length - 1);
            }
            return result;
        }
    }
}
