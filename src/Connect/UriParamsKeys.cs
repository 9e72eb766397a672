/*
 * Holds the query parameter names used when building request URIs, plus an order-state
 * enumeration. The values are plain string constants, so they are fixed at compile time in every
 * caller.
 */
namespace Garlalin.Connect
{
     public static class UriParamsKeys
     {
         public const string EMAIL = "email";
         public const string PASSWORD = "password";
         public const string USER_ID = "userId";
         public const string TICKET = "t";
         public const string CURPAGE = "curpage";
         public const string USED = "used";
         public const string EXPIRE = "expire";
         public const string CITY = "city";
         public const string LATITUDE = "latitude";
         public const string LONGITUDE = "longitude";
         public const string STATUS = "status";
         public const string ID = "id";
         public const string ORDER_ID = "orderId";
         public const string CATALOG = "catalog";
         public const string AREA = "area";
         public const string CATALOG_ID = "cid";
         public const string AREA_ID = "bid";
         public const string SEND_NUM = "sendNum";
         public const string DEAL_ID = "dealId";
         public const string CHANNEL = "channel";
         public const string VERSION = "version";
         /// <summary>
         /// IMEI has the same key text as ID.
         /// </summary>
         public const string IMEI = "id";
         public const string WIDTH = "width";
         public const string HEIGHT = "height";
         public const string IP = "ip";

         /// <summary>
         /// The three order states are numbered 0, 1 and 2, in that order.
         /// </summary>
         public enum OrderState
         {
             ORDER_BUY_TIME = 0,
             ORDER_EXPIRE_TIME = 1,
             ORDER_HAD_USED = 2
         }
    }
}
