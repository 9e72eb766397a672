/*
 * Each test starts one page's download through the shared Download helper. It feeds the result to
 * the same collection builders that the pages use, then checks the outcome against the rows that
 * the replacement server builds from its data file. Tests that need a user log in first and pass
 * the userId and ticket on, and the server checks both. Two tests change static state,
 * FindDeals.relativeErrorTimeSpan and HttpAPIUrls.ROOT, and set it back so that later tests see
 * the defaults.
 */
using Garlalin.Connect;
using Garlalin.Data;
using Xunit;
using static Garlalin.Tests.Server;
using CouponOrderByState = Garlalin.Data.FindCoupons.CouponOrderByState;

namespace Garlalin.Tests
{
    /// <summary>One test a job, through the app's own classes against the replacement server.</summary>
    public class JobTests
    {
        [Fact]
        public void CityList_IsDownloadedAndFilteredByTheSearchKey()
        {
            FindCitys findCitys = (FindCitys)Download(d => d.FindCitys());
            // The server fills size with the count of the same array it sends, so the two must
            // agree.
            Assert.Equal(findCitys.array.Length, findCitys.size);

            var shown = new Citys().BuildCollection(findCitys, "上海");

            // Assert.Single fails when the key matches no city or more than one.
            Assert.Equal(100020000, Assert.Single(shown).areaId);
        }

        [Fact]
        public void TodaysDeals_OfTheCity_AreSplitByCatalog_AndGiveTheServerClock()
        {
            // The server keeps a deal only when its city field, as text, equals the city query
            // value.
            FindDeals findDeals = (FindDeals)Download(d => d.FindDeals(City.DefaultCity.areaId));
            // This sets the same static offset that MainPage sets; it is reset to zero at the end
            // so that day counts in other tests follow the local clock.
            FindDeals.relativeErrorTimeSpan = findDeals.nowDateTime.Subtract(DateTime.Now);
            Deals deals = new Deals();
            deals.BuildCollection(findDeals);

            // The server does not sort deals, so allDeals keeps the order of the data file.
            Assert.Equal(new double[] { 1001, 1002, 1003, 1004, 1005, 1006, 1007 }, deals.allDeals.Select(d => d.id));
            Assert.Equal(new double[] { 1001, 1006 }, deals.meishiDeals.Select(d => d.id));
            Assert.Single(deals.qitaDeals);
            // The app reads server times as Beijing time (UTC+8).
            DateTime serverNow = DateTime.Now.Add(FindDeals.relativeErrorTimeSpan);
            // The server sends its UTC clock as milliseconds since 1970, and the app reads it as
            // local time in UTC+8. The sixty-second window absorbs the time taken by the download
            // and by this check.
            Assert.InRange((serverNow - DateTime.UtcNow.AddHours(8)).TotalSeconds, -60, 60);
            FindDeals.relativeErrorTimeSpan = TimeSpan.Zero;
        }

        [Fact]
        public void TravelDeals_OfTheCity_FillTravelDeals()
        {
            // The server answers here only with deals of this city whose travelTo field is set.
            FindTravelDeals findTravelDeals = (FindTravelDeals)Download(d => d.FindTravelDeals(100010000));
            TravelDeals travelDeals = new TravelDeals();
            travelDeals.BuildCollection(findTravelDeals);

            Assert.Equal(new[] { "三亚5日游", "承德避暑山庄2日游" }, travelDeals.travelDeals.Select(d => d.title));
            Assert.Equal(2, findTravelDeals.count);
            // travelTo is each distinct destination of the listed deals, joined by spaces.
            Assert.Contains("三亚", findTravelDeals.travelTo);
        }

        [Fact]
        public void OneDeal_CarriesPricesTimesBusinessAndTheBuyNowLink()
        {
            FindDeal findDeal = (FindDeal)Download(d => d.FindDeal(1001));

            Assert.Equal(168, findDeal.currentPrice);
            Assert.Equal(298, findDeal.marketPrice);
            Assert.Equal("海底捞(建国路店)", findDeal.businessTitle);
            Assert.False(findDeal.soldout);
            // Start and end are both offsets from the same server start time, so their difference
            // is exactly the five days in the data; it is compared to three decimal places.
            Assert.Equal(5, (findDeal.endDateTime - findDeal.startDateTime).TotalDays, 3);
            Assert.Contains("<img width=\"100%\" ", findDeal.introductionHtml);
            // The expected link has no userId or ticket, so it holds only while Login.loginInfo is
            // null.
            Assert.Equal("http%3a%2f%2fm.groupbuy.example%2forder%2forderconfirm%3fdealId%3d1001",
                UrlEncode.UrlEncodeUnicode(HttpAPIUrls.GetDealBuyNowUri(findDeal.id)));
        }

        [Fact]
        public void LogIn_GivesATicket_AndAWrongPasswordGivesTheServersMessage()
        {
            Login login = LogIn();
            Assert.Equal(1, login.userId);
            Assert.Equal("张三", login.name);
            Assert.False(string.IsNullOrEmpty(login.ticket));

            Login wrong = (Login)Download(d => d.Login("zhang@example.com", "654321"));
            Assert.Equal(0, wrong.succ);
            Assert.Equal("用户名或密码错误", wrong.msg);

            // A password with + and & is accepted only if the app escapes it in the query;
            // otherwise the server would read + as a space or cut the value at &.
            Login reserved = (Login)Download(d => d.Login("li@example.com", "abc+def&1"));
            Assert.Equal(1, reserved.succ);
        }

        [Fact]
        public void Orders_OfATab_AreLoadedPageByPage()
        {
            Login login = LogIn();
            Orders orders = new Orders();
            // With PageSize 5, page 0 holds five orders and page 1 holds the remaining two of the
            // seven.
            for (int page = 0; page < 2; page++)
            {
                FindOrders findOrders = (FindOrders)Download(d => d.FindOrders(login.userId, login.ticket, FindOrders.STATUS_CODE[0], page));
                Assert.Equal(1, findOrders.succ);
                // count is the total number of rows before paging, so it is the same on every
                // page.
                Assert.Equal(7, findOrders.count);
                orders.AddAllOrdersCollection(findOrders);
            }

            // Seven distinct ids show that the two pages do not overlap and that the second add
            // appended rather than replaced.
            Assert.Equal(7, orders.allOrders.Select(o => o.id).Distinct().Count());
        }

        [Fact]
        public void OneOrder_IsFound()
        {
            Login login = LogIn();
            // The server finds the order only among this user's orders; money is the count times
            // the deal's current price, rounded to two places.
            FindOrder findOrder = (FindOrder)Download(d => d.FindOrder(login.userId, login.ticket, 5004));

            Assert.Equal(1, findOrder.succ);
            Assert.Equal("蓝牙耳机", findOrder.item.title);
            Assert.Equal(99, findOrder.item.money);
            Assert.Equal("北京市海淀区学院路10号", findOrder.item.deliver_address);
        }

        [Fact]
        public void Coupons_OfATab_AreLoaded()
        {
            Login login = LogIn();
            FindCoupons findCoupons = (FindCoupons)Download(d => d.FindCoupons(login.userId, login.ticket, 0, CouponOrderByState.BuyTime));
            Coupons coupons = new Coupons();
            coupons.AddBuyTimeCouponsCollection(findCoupons);

            Assert.Equal(1, findCoupons.succ);
            // count is all six coupons of the tab, but page 0 carries only PageSize of them.
            Assert.Equal(6, findCoupons.count);
            Assert.Equal(5, coupons.buyTimeCoupons.Count);
            Assert.Equal("5590 1283 47", coupons.buyTimeCoupons[0].passwordString);
        }

        [Fact]
        public void Version_IsRead()
        {
            GetVersion version = (GetVersion)Download(d => d.GetVersion());

            Assert.Equal("1.2", version.version);
        }

        [Fact]
        public void Settings_AreKeptBetweenPages()
        {
            FindCitys findCitys = (FindCitys)Download(d => d.FindCitys());
            // Every new SettingsReader is expected to read the same stored values, so a value set
            // through one reader is seen by the next.
            new SettingsReader().FindCitys = findCitys;
            new SettingsReader().City = findCitys.array[1];
            new SettingsReader().LastLogin = new Login { userId = 2, ticket = "t" };

            SettingsReader settings = new SettingsReader();
            // Assert.Same requires that, within one run, the reader gives back the very object
            // that was stored.
            Assert.Same(findCitys, settings.FindCitys);
            Assert.Equal("上海", settings.City.shortName);
            Assert.Equal("t", settings.LastLogin.ticket);
        }

        [Fact]
        public void EveryDownload_CompletesWithNull_WhenTheServerCannotBeReached()
        {
            Assert.NotNull(Server.Root); // starts the server first, so that it does not reset ROOT below
            // Nothing listens on a free port, so every request fails to connect.
            HttpAPIUrls.ROOT = "http://127.0.0.1:" + FreePort() + "/symbian/";
            try
            {
                Action<DataDownload>[] calls =
                {
                    d => d.GetVersion(), d => d.Login("a", "b"), d => d.FindCitys(), d => d.FindDeals(1),
                    d => d.FindTravelDeals(1), d => d.FindDeal(1), d => d.FindOrders(1, "t", -1, 0),
                    d => d.FindOrder(1, "t", 1), d => d.FindCoupons(1, "t", 0, CouponOrderByState.HadUsed)
                };
                foreach (Action<DataDownload> call in calls)
                    Assert.Null(Download(call));
            }
            finally
            {
                // The root is restored in finally so that later tests reach the server even when
                // an assertion above fails.
                HttpAPIUrls.ROOT = Server.Root;
            }
        }
    }
}
