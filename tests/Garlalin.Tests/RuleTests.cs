/*
 * The first group of tests works on hand-built objects and plain values: date and phone parsing,
 * catalog and city filtering, appending to tabs, settings, day counts and link encoding. The
 * second group sends a real request for each order or coupon tab and checks how the server
 * filters, sorts and pages the rows, and how it rejects a ticket that belongs to no one or to
 * another user. Tests that set a static value (the clock offset, the login) reset it in finally.
 */
using Garlalin.Connect;
using Garlalin.Data;
using Garlalin.Json;
using Xunit;
using static Garlalin.Tests.Server;
using CouponOrderByState = Garlalin.Data.FindCoupons.CouponOrderByState;

namespace Garlalin.Tests
{
    /// <summary>The rules the jobs rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// The app reads milliseconds since 1970 as local time in UTC+8, so 0 ms reads back as
        /// 08:00 on 1970-01-01.
        /// </summary>
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 8, 0, 0);

        /// <summary>
        /// This is the reverse of Utils.GetDateTime for numbers: 1970-01-01 08:00:01 gives 1000.
        /// </summary>
        private static double Millis(DateTime time)
        {
            return (time - Epoch).TotalMilliseconds;
        }

        [Fact]
        public void JsonParser_FindDeals_ReadsCatalogs_AndEndTimesAsMillisecondsOrText()
        {
            // now is 86400000 ms, one day, which reads as 1970-01-02 08:00. The first endTime,
            // 3600000 ms, is one hour and reads as 09:00. The second endTime is text in the form
            // yyyyMMdd HHmmss.
            FindDeals findDeals = JsonParser.FindDeals(
                "{\"now\":86400000,\"array\":[{\"id\":1,\"firCatalogId\":179,\"endTime\":3600000}," +
                "{\"id\":2,\"firCatalogId\":190,\"endTime\":\"20240102 030405\"}]}");

            Assert.Equal(new DateTime(1970, 1, 2, 8, 0, 0), findDeals.nowDateTime);
            Assert.Equal(Deal.DealCatalog.Yule, findDeals.array[0].firCatalogId);
            Assert.Equal(new DateTime(1970, 1, 1, 9, 0, 0), findDeals.array[0].endDateTime);
            // 190 names no catalog, but the cast keeps the number as it is.
            Assert.Equal(190, (int)findDeals.array[1].firCatalogId);
            Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), findDeals.array[1].endDateTime);
        }

        [Fact]
        public void Deals_BuildCollection_SplitsCatalogs_KeepsUnknownOnlyInAll_AndReplaces()
        {
            Deals deals = new Deals();
            // Catalogs 178 to 182 each go to one tab, in the order of the asserts below, while 190
            // appears only in allDeals.
            deals.BuildCollection(new FindDeals { array = new[] { 178, 179, 180, 181, 182, 190 }.Select(c => new Deal { id = c, firCatalogId = (Deal.DealCatalog)c }).ToArray() });

            Assert.Equal(6, deals.allDeals.Count);
            Assert.Equal(178, Assert.Single(deals.meishiDeals).id);
            Assert.Equal(179, Assert.Single(deals.yuleDeals).id);
            Assert.Equal(180, Assert.Single(deals.shenghuoDeals).id);
            Assert.Equal(181, Assert.Single(deals.wanggouDeals).id);
            Assert.Equal(182, Assert.Single(deals.qitaDeals).id);

            // A second BuildCollection replaces every list instead of adding to it, so the earlier
            // deals are gone.
            deals.BuildCollection(new FindDeals { array = new[] { new Deal { id = 9, firCatalogId = Deal.DealCatalog.Yule } } });
            Assert.Equal(9, Assert.Single(deals.allDeals).id);
            Assert.Equal(9, Assert.Single(deals.yuleDeals).id);
            Assert.Empty(deals.meishiDeals);
        }

        [Fact]
        public void Citys_BuildCollection_FindsTheKeyInAnyName_EmptyKeepsAll_NullGivesNone()
        {
            FindCitys findCitys = new FindCitys
            {
                array = new[]
                {
                    new City { areaId = 1, areaName = "北京市", cityUrl = "beijing", shortName = "京" },
                    new City { areaId = 2, areaName = "上海市", cityUrl = "shanghai", shortName = "沪" },
                }
            };
            Citys citys = new Citys();

            // The key is matched against areaName, cityUrl and shortName, as these three asserts
            // show.
            Assert.Equal(1, Assert.Single(citys.BuildCollection(findCitys, "北京")).areaId);
            Assert.Equal(2, Assert.Single(citys.BuildCollection(findCitys, "shang")).areaId);
            Assert.Equal(2, Assert.Single(citys.BuildCollection(findCitys, "沪")).areaId);
            // An empty key keeps every city, because every name contains the empty string.
            Assert.Equal(2, citys.BuildCollection(findCitys, "").Count);
            // A null FindCitys gives an empty list rather than an exception.
            Assert.Empty(citys.BuildCollection(null, "北京"));
        }

        [Fact]
        public void OrderTabs_SendTheirStatus_AndGetTheMatchingRows()
        {
            Login login = LogIn();
            // No status is checked for the all tab. The server sends rows whose paid flag equals
            // status == 1 when status is 0 or more, and every row when status is negative.
            string[] expected = { null, "未付款", "已付款" };
            int[] counts = { 7, 3, 4 };
            for (int tab = 0; tab < 3; tab++)
            {
                FindOrders findOrders = (FindOrders)Download(d => d.FindOrders(login.userId, login.ticket, FindOrders.STATUS_CODE[tab], 0));
                Assert.Equal(counts[tab], findOrders.count);
                // A page holds at most PageSize rows: the all tab has 7 rows and returns
                // Math.Min(7, 5) = 5.
                Assert.Equal(Math.Min(counts[tab], 5), findOrders.array.Length);
                if (expected[tab] != null)
                    Assert.All(findOrders.array, o => Assert.Equal(expected[tab], o.status));
            }
        }

        [Fact]
        public void CouponTabs_SendTheirFlags_AndGetTheMatchingRowsInOrder()
        {
            Login login = LogIn();
            FindCoupons Tab(CouponOrderByState state, int page) =>
                (FindCoupons)Download(d => d.FindCoupons(login.userId, login.ticket, page, state));

            Coupon[] byBuy = Tab(CouponOrderByState.BuyTime, 0).array;
            // The buy-time tab lists unused coupons newest first; the server sends useTime 0 for a
            // coupon that has none.
            Assert.Equal(byBuy.OrderByDescending(c => c.buyTime).Select(c => c.id), byBuy.Select(c => c.id));
            Assert.All(byBuy, c => Assert.Equal(0, c.useTime));

            FindCoupons byExpire = Tab(CouponOrderByState.ExpireTime, 0);
            Assert.Equal(byExpire.array.OrderBy(c => c.expireTime).Select(c => c.id), byExpire.array.Select(c => c.id));
            FindCoupons secondPage = Tab(CouponOrderByState.ExpireTime, 1);
            // The server sorts every matching row before Skip and Take, so page 1 holds the rest,
            // as long as no more than five remain.
            Assert.Equal(byExpire.count - byExpire.array.Length, secondPage.array.Length);
            // Because sorting comes before paging, the order carries on across the page boundary.
            Assert.True(secondPage.array[0].expireTime >= byExpire.array.Last().expireTime);

            FindCoupons used = Tab(CouponOrderByState.HadUsed, 0);
            Assert.Equal(3, used.count);
            Assert.All(used.array, c => Assert.True(c.useTime > 0));
        }

        [Fact]
        public void AStaleTicket_GivesSuccZero_ForOrdersOrderAndCoupons()
        {
            Login login = LogIn();
            // Appending a character gives a ticket the server never issued.
            string stale = login.ticket + "0";

            Assert.Equal(0, ((FindOrders)Download(d => d.FindOrders(login.userId, stale, -1, 0))).succ);
            // A real ticket sent with another user's id is rejected, because TicketUser compares
            // the asked id with the ticket's owner.
            Assert.Equal(0, ((FindOrders)Download(d => d.FindOrders(2, login.ticket, -1, 0))).succ);
            Assert.Equal(0, ((FindOrder)Download(d => d.FindOrder(login.userId, stale, 5001))).succ);
            Assert.Equal(0, ((FindCoupons)Download(d => d.FindCoupons(login.userId, stale, 0, CouponOrderByState.BuyTime))).succ);
        }

        [Fact]
        public void OrdersAndCoupons_AddAppends_AndClearEmpties()
        {
            FindOrders findOrders = new FindOrders { array = new[] { new Order { id = 1 }, new Order { id = 2 } } };
            Orders orders = new Orders();
            // Add appends even rows already present: two adds of two orders give four.
            orders.AddNopayOrdersCollection(findOrders);
            orders.AddNopayOrdersCollection(findOrders);
            Assert.Equal(4, orders.nopayOrders.Count);
            // Adding to one tab leaves the other tabs empty.
            Assert.Empty(orders.payedOrders);
            orders.ClearNopayOrders();
            Assert.Empty(orders.nopayOrders);

            FindCoupons findCoupons = new FindCoupons { array = new[] { new Coupon { id = 1 } } };
            Coupons coupons = new Coupons();
            coupons.AddHadUsedCouponsCollection(findCoupons);
            coupons.AddHadUsedCouponsCollection(findCoupons);
            Assert.Equal(2, coupons.hadUsedCoupons.Count);
            Assert.Empty(coupons.expireTimeCoupons);
            coupons.ClearHadUsedCoupons();
            Assert.Empty(coupons.hadUsedCoupons);
        }

        [Fact]
        public void SettingsReader_GivesDefaults_StoresNull_AndReadsBackInANewReader()
        {
            Assert.Equal(-1, new SettingsReader().DealId);

            // Each new reader reads the stored value back, not a copy held by an earlier reader.
            new SettingsReader().DealId = 1003;
            new SettingsReader().UserInfo = new UserInfo { userName = "zhang@example.com", isAutoLogin = true };
            Assert.Equal(1003, new SettingsReader().DealId);
            Assert.True(new SettingsReader().UserInfo.isAutoLogin);

            // Storing null reads back as null, not as the default.
            new SettingsReader().UserInfo = null;
            Assert.Null(new SettingsReader().UserInfo);
        }

        [Fact]
        public void Utils_GetDateTime_ReadsMillisecondsOrText_ElseGivesNow()
        {
            // 1000 ms after the epoch, read in UTC+8, is 08:00:01.
            Assert.Equal(new DateTime(1970, 1, 1, 8, 0, 1), Utils.GetDateTime(1000.0));
            Assert.Equal(new DateTime(2012, 3, 4, 5, 6, 7), Utils.GetDateTime("20120304 050607"));
            // Text that is neither a number nor in the yyyyMMdd HHmmss form gives the current
            // time.
            Assert.InRange((Utils.GetDateTime("soon") - DateTime.Now).TotalSeconds, -5, 5);
        }

        [Fact]
        public void Utils_ParserPhoneNumber_Takes400And800NumbersOfTenDigits_OthersOfEight()
        {
            Assert.Equal("8001234 5678", Utils.ParserPhoneNumber("8001234 5678"));
            // The number is cut at a markup break, and surrounding words are dropped as in the
            // next cases.
            Assert.Equal("400-800-1234", Utils.ParserPhoneNumber("400-800-1234<br/>010-65001234"));
            Assert.Equal("6512345 678", Utils.ParserPhoneNumber("6512345 678 9"));
            Assert.Equal("010-65001234", Utils.ParserPhoneNumber("电话：010-65001234，周一至周五"));
            Assert.Equal("6512345", Utils.ParserPhoneNumber("6512345 转总台"));
            // Text with no number of accepted length gives null, as does null input.
            Assert.Null(Utils.ParserPhoneNumber("分机 12345"));
            Assert.Null(Utils.ParserPhoneNumber(null));
        }

        [Fact]
        public void FindDeal_IntroductionHtml_EscapesNonAsciiAndWidensImages()
        {
            FindDeal findDeal = new FindDeal { introduction = "<p>套餐</p><img src=\"a.jpg\"/>" };

            // Each non-ASCII character becomes a decimal character reference, and width="100%" is
            // put in front of the img tag's attributes, which leaves two spaces.
            Assert.Equal("<p>&#22871;&#39184;</p><img width=\"100%\"  src=\"a.jpg\"/>", findDeal.introductionHtml);
        }

        [Fact]
        public void Coupon_DayCounts_FollowTheServerClock_AndTruncate()
        {
            // With the offset set to one day, server time is local time plus one day, which is why
            // serverNow is built the same way below.
            FindDeals.relativeErrorTimeSpan = TimeSpan.FromDays(1);
            try
            {
                DateTime serverNow = DateTime.Now.AddDays(1);
                Coupon coupon = new Coupon
                {
                    buyTime = Millis(serverNow.AddDays(-2).AddHours(-23)),
                    expireTime = Millis(serverNow.AddHours(20)),
                };
                // The buy time is 2 days 23 hours back, which truncates to 2 days; the expire time
                // is 20 hours ahead, which truncates to 0.
                Assert.Equal("2天", coupon.buyDaysString);
                Assert.Equal("0天", coupon.expireDaysString);

                coupon.expireTime = Millis(serverNow.AddDays(-1.5));
                // 1.5 days in the past truncates toward zero, giving -1.
                Assert.Equal("-1天", coupon.expireDaysString);
            }
            finally
            {
                FindDeals.relativeErrorTimeSpan = TimeSpan.Zero;
            }
        }

        [Fact]
        public void BuyNowLink_CarriesTheLoginWhenThereIsOne_AndIsEncoded()
        {
            // With no login the link carries only dealId.
            Assert.Equal("http://m.groupbuy.example/order/orderconfirm?dealId=5", HttpAPIUrls.GetDealBuyNowUri(5));

            Login.loginInfo = new Login { userId = 3, ticket = "abc" };
            try
            {
                // Once there is a login, userId and t are placed before dealId.
                Assert.Equal("http://m.groupbuy.example/order/orderconfirm?userId=3&t=abc&dealId=5", HttpAPIUrls.GetDealBuyNowUri(5));
            }
            finally
            {
                Login.loginInfo = null;
            }
            // Spaces become +, / becomes %2f, non-ASCII characters become %u followed by four
            // lowercase hex digits, and -_. stay as they are.
            Assert.Equal("a+b%2f%u4e2d-_.", UrlEncode.UrlEncodeUnicode("a b/中-_."));
        }
    }
}
