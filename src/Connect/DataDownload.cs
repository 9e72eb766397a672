/*
 * Wraps one HTTP GET against the service API and turns the JSON reply into a typed data object.
 * Each public request method records the request kind in type, builds its address through
 * HttpAPIUrls and calls Start, which raises the started event and begins an asynchronous WebClient
 * download. When the download finishes, the handler raises the cancelled event or, if anyone
 * listens for completion, parses the body with the JsonParser method that matches type and passes
 * the result in DataDownloadEventArgs, with null data on a network error. Because type is read
 * only when the reply arrives, an instance carries one request at a time.
 */
using System;
using System.Collections.Generic;
using System.Net;

using Garlalin.Data;
using Garlalin.Json;


namespace Garlalin.Connect
{
    /// <summary>
    /// Callers in the shown code create a new instance per request and subscribe before calling a
    /// request method, because Start raises the started event synchronously.
    /// </summary>
    public class DataDownload
    {

        /// <summary>
        /// Raised synchronously inside Start, before the download begins.
        /// </summary>
        public delegate void DataDownloadStarted(object sender);

        /// <summary>
        /// Raised once for each download that is not cancelled; e.data holds the parsed object or
        /// null.
        /// </summary>
        public delegate void DataDownloadCompleted(object sender, DataDownloadEventArgs e);

        public delegate void DataDownloadCancelled(object sender);


        /// <summary>
        /// Chooses the parser in the completion handler; every request method sets it just before
        /// calling Start.
        /// </summary>
        public DataType type { get; private set; }

        /// <summary>
        /// One member for each public request method; the completion switch has a case for every
        /// member.
        /// </summary>
        public enum DataType
        {
            Login,
            GetVersion,
            FindCitys,
            FindDeals,
            FindTravelDeals,
            FindDeal,
            FindOrders,
            FindOrder,
            FindCoupons
        }

        /// <summary>
        /// Backing field for the started event; the accessors below update it with a
        /// compare-and-swap loop instead of a lock.
        /// </summary>
        private DataDownloadStarted myOnDataDownloadStartedEvent;

        public event DataDownloadStarted OnDataDownloadStarted
        {
            add
            {
                // Reads the current list, builds the combined delegate and stores it only if the
                // field still holds the list that was read; if another thread changed it in
                // between, CompareExchange returns a different value and the loop retries with the
                // newer list.
                DataDownloadStarted oldHandle, curHandle;
                do
                {
                    oldHandle = this.myOnDataDownloadStartedEvent;
                    DataDownloadStarted newHandle =
                        (DataDownloadStarted)Delegate.Combine(oldHandle, value);
                    curHandle = System.Threading.Interlocked.
                        CompareExchange<DataDownloadStarted>(
                        ref this.myOnDataDownloadStartedEvent, newHandle, oldHandle);
                }
                while (curHandle != oldHandle);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove; removing a handler that is not
                // subscribed leaves the list unchanged.
                DataDownloadStarted oldHandle, curHandle;
                do
                {
                    oldHandle = this.myOnDataDownloadStartedEvent;
                    DataDownloadStarted newHandle =
                        (DataDownloadStarted)Delegate.Remove(oldHandle, value);
                    curHandle = System.Threading.Interlocked.
                        CompareExchange<DataDownloadStarted>(
                        ref this.myOnDataDownloadStartedEvent, newHandle, oldHandle);
                }
                while (curHandle != oldHandle);
            }
        }

        /// <summary>
        /// Backing field for the completion event, updated by the same compare-and-swap accessors.
        /// </summary>
        private DataDownloadCompleted myOnDataDownloadCompletedEvent;

        public event DataDownloadCompleted OnDataDownloadCompleted
        {
            add
            {
                DataDownloadCompleted oldHandle, curHandle;
                do
                {
                    oldHandle = this.myOnDataDownloadCompletedEvent;
                    DataDownloadCompleted newHandle =
                        (DataDownloadCompleted)Delegate.Combine(oldHandle, value);
                    curHandle = System.Threading.Interlocked.
                        CompareExchange<DataDownloadCompleted>(
                        ref this.myOnDataDownloadCompletedEvent, newHandle, oldHandle);
                }
                while (curHandle != oldHandle);
            }
            remove
            {
                DataDownloadCompleted oldHandle, curHandle;
                do
                {
                    oldHandle = this.myOnDataDownloadCompletedEvent;
                    DataDownloadCompleted newHandle =
                        (DataDownloadCompleted)Delegate.Remove(oldHandle, value);
                    curHandle = System.Threading.Interlocked.
                        CompareExchange<DataDownloadCompleted>(
                        ref this.myOnDataDownloadCompletedEvent, newHandle, oldHandle);
                }
                while (curHandle != oldHandle);
            }
        }

        /// <summary>
        /// Backing field for the cancelled event, updated the same way.
        /// </summary>
        private DataDownloadCancelled myOnDataDownloadCancelledEvent;

        public event DataDownloadCancelled OnDataDownloadCancelled
        {
            add
            {
                DataDownloadCancelled oldHandle, curHandle;
                do
                {
                    oldHandle = this.myOnDataDownloadCancelledEvent;
                    DataDownloadCancelled newHandle =
                        (DataDownloadCancelled)Delegate.Combine(oldHandle, value);
                    curHandle = System.Threading.Interlocked.
                        CompareExchange<DataDownloadCancelled>(
                        ref this.myOnDataDownloadCancelledEvent, newHandle, oldHandle);
                }
                while (curHandle != oldHandle);
            }
            remove
            {
                DataDownloadCancelled oldHandle, curHandle;
                do
                {
                    oldHandle = this.myOnDataDownloadCancelledEvent;
                    DataDownloadCancelled newHandle =
                        (DataDownloadCancelled)Delegate.Remove(oldHandle, value);
                    curHandle = System.Threading.Interlocked.
                        CompareExchange<DataDownloadCancelled>(
                        ref this.myOnDataDownloadCancelledEvent, newHandle, oldHandle);
                }
                while (curHandle != oldHandle);
            }
        }


        public void GetVersion()
        {
            type = DataType.GetVersion;
            Start(HttpAPIUrls.GetVersionUri());
        }

        /// <summary>
        /// The user name and password are passed to HttpAPIUrls.LoginUri, which builds them into
        /// the request address.
        /// </summary>
        public void Login(string user, string passw)
        {
            type = DataType.Login;
            Start(HttpAPIUrls.LoginUri(user, passw));
        }

        public void FindCitys()
        {
            type = DataType.FindCitys;
            Start(HttpAPIUrls.FindCitysUri());
        }

        public void FindDeals(double areaId)
        {
            type = DataType.FindDeals;
            Start(HttpAPIUrls.FindDealsUri(areaId));
        }

        public void FindTravelDeals(double areaId)
        {
            type = DataType.FindTravelDeals;
            Start(HttpAPIUrls.FindTravelDealsUri(areaId));
        }

        public void FindDeal(double dealId)
        {
            type = DataType.FindDeal;
            Start(HttpAPIUrls.FindDealUri(dealId));
        }

        public void FindOrders(double userId, string ticket, int status, int curpage)
        {
            type = DataType.FindOrders;
            Start(HttpAPIUrls.FindOrdersUri(userId, ticket, status, curpage));
        }

        public void FindOrder(double userId, string ticket, double id)
        {
            type = DataType.FindOrder;
            Start(HttpAPIUrls.FindOrderUri(userId, ticket, id));
        }

        public void FindCoupons(double userId, string ticket, int curPage, FindCoupons.CouponOrderByState state)
        {
            type = DataType.FindCoupons;
            Start(HttpAPIUrls.FindCouponsUri(userId, ticket, curPage,state));
        }



        private void Start(string uriString)
        {
            // Throws before any event fires, so a null address never raises the started event.
            if (uriString == null)
            {
                throw new ArgumentNullException();
            }
            // Started listeners run before the request is sent, so a busy indicator can appear
            // first.
            if (myOnDataDownloadStartedEvent != null)
            {
                myOnDataDownloadStartedEvent(this);
            }
            // A fresh WebClient per call; its completion handler is attached before the download
            // starts, so the result cannot arrive unobserved.
            WebClient wc = new WebClient();
            wc.DownloadStringCompleted += new DownloadStringCompletedEventHandler(myWebClient_DownloadStringCompleted);
            wc.DownloadStringAsync(new Uri(uriString));
        }

        private void myWebClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // A cancelled download raises only the cancelled event; the completion event does not
            // fire.
            if (e.Cancelled)
            {
                if (this.myOnDataDownloadCancelledEvent != null)
                {
                    myOnDataDownloadCancelledEvent(this);
                }
            }
            else
            {
                // With no completion listener the body is never parsed.
                if (myOnDataDownloadCompletedEvent != null)
                {
                    // Reading e.Result after an error would throw, so on an error listeners get
                    // null data instead.
                    if (e.Error == null)
                    {
                        // The parser follows the type set by the last request method called on
                        // this instance.
                        switch (type)
                        {
                            case DataType.Login:
                                // 调用结束事件
                                myOnDataDownloadCompletedEvent(this, new DataDownloadEventArgs(JsonParser.Login(e.Result)));
                                break;
                            case DataType.GetVersion:
                                // 调用结束事件
                                myOnDataDownloadCompletedEvent(this, new DataDownloadEventArgs(JsonParser.GetVersion(e.Result)));
                                break;
                            case DataType.FindCitys:
                                // 调用结束事件
                                myOnDataDownloadCompletedEvent(this, new DataDownloadEventArgs(JsonParser.FindCitys(e.Result)));
                                break;
                            case DataType.FindDeals:
                                // 调用结束事件
                                myOnDataDownloadCompletedEvent(this, new DataDownloadEventArgs(JsonParser.FindDeals(e.Result)));
                                break;
                            case DataType.FindTravelDeals:
                                // 调用结束事件
                                myOnDataDownloadCompletedEvent(this, new DataDownloadEventArgs(JsonParser.FindTravelDeals(e.Result)));
                                break;
                            case DataType.FindDeal:
                                // 调用结束事件
                                myOnDataDownloadCompletedEvent(this, new DataDownloadEventArgs(JsonParser.FindDeal(e.Result)));
                                break;
                            case DataType.FindOrders:
                                // 调用结束事件
                                myOnDataDownloadCompletedEvent(this, new DataDownloadEventArgs(JsonParser.FindOrders(e.Result)));
                                break;
                            case DataType.FindOrder:
                                // 调用结束事件
                                myOnDataDownloadCompletedEvent(this, new DataDownloadEventArgs(JsonParser.FindOrder(e.Result)));
                                break;
                            case DataType.FindCoupons:
                                // 调用结束事件
                                myOnDataDownloadCompletedEvent(this, new DataDownloadEventArgs(JsonParser.FindCoupons(e.Result)));
                                break;
                            default:
                                // Reached only if type holds a value outside the listed members;
                                // listeners then get null data.
                                myOnDataDownloadCompletedEvent(this, new DataDownloadEventArgs(null));
                                break;
                        }
                    }
                    else
                    {
                        // 调用结束事件
                        myOnDataDownloadCompletedEvent(this, new DataDownloadEventArgs(null));
                    }
                }
            }
        }
    }
}
