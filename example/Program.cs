// The start of what runs here: no phone runs the app, so this does the phone's part for the shared
// code. It walks what the pages do, through the app's own classes, against the server at the root
// given (see run.sh, which starts the replacement server in stubs/GroupBuyServer).
// Usage: Example [root] [city search key] [email] [password]
using Garlalin;
using Garlalin.Connect;
using Garlalin.Data;
using CouponOrderByState = Garlalin.Data.FindCoupons.CouponOrderByState;

string root = args.Length > 0 ? args[0] : "http://127.0.0.1:8080/symbian/";
string searchKey = args.Length > 1 ? args[1] : "北京";
string email = args.Length > 2 ? args[2] : "zhang@example.com";
string password = args.Length > 3 ? args[3] : "123456";

HttpAPIUrls.ROOT = root;
SettingsReader settings = new SettingsReader();

// Waits for one DataDownload to complete and gives its data (null where the download failed).
object Download(Action<DataDownload> start)
{
    TaskCompletionSource<object> done = new TaskCompletionSource<object>();
    DataDownload dataDownload = new DataDownload();
    dataDownload.OnDataDownloadCompleted += (sender, e) => done.TrySetResult(e.data);
    start(dataDownload);
    if (!done.Task.Wait(TimeSpan.FromSeconds(30)) || done.Task.Result == null)
    {
        Console.WriteLine("网络错误，请稍后重试");
        Environment.Exit(1);
    }
    return done.Task.Result;
}

// CityChoosePage: the cities, filtered by the key; the first match becomes the city.
FindCitys findCitys = settings.FindCitys = (FindCitys)Download(d => d.FindCitys());
var cities = new Citys().BuildCollection(findCitys, searchKey);
settings.City = cities.Count > 0 ? cities[0] : City.DefaultCity;
City city = settings.City;
Console.WriteLine($"城市: {city.areaName} ({city.areaId}), \"{searchKey}\" 匹配 {cities.Count} 个");

// MainPage: today's deals, split by catalog.
FindDeals findDeals = (FindDeals)Download(d => d.FindDeals(city.areaId));
FindDeals.relativeErrorTimeSpan = findDeals.nowDateTime.Subtract(DateTime.Now);
Deals deals = new Deals();
deals.BuildCollection(findDeals);
Console.WriteLine($"今日团购 {deals.allDeals.Count}: 美食 {deals.meishiDeals.Count}, 娱乐 {deals.yuleDeals.Count}, 生活服务 {deals.shenghuoDeals.Count}, 网购 {deals.wanggouDeals.Count}, 其他 {deals.qitaDeals.Count}");
foreach (Deal deal in deals.allDeals)
    Console.WriteLine($"  {deal.title}  {deal.currentPriceString}  {deal.discountString}  {deal.saleCountString}");

// DealDetailPage: the first deal.
if (deals.allDeals.Count > 0)
{
    settings.DealId = deals.allDeals[0].id;
    FindDeal findDeal = (FindDeal)Download(d => d.FindDeal(settings.DealId));
    Console.WriteLine($"团购详情: {findDeal.middleTitle}");
    Console.WriteLine($"  现价 ￥{findDeal.currentPrice}  原价 ￥{findDeal.marketPrice}  节省 ￥{findDeal.marketPrice - findDeal.currentPrice}  {(findDeal.soldout ? "已售完" : "结束时间 " + findDeal.endDateTime.ToString("yyyy-MM-dd HH:mm:ss"))}");
    Console.WriteLine($"  商家: {findDeal.businessTitle}, {findDeal.businessAddress}, {findDeal.businessPhone}");
    Console.WriteLine($"  立即购买: {UrlEncode.UrlEncodeUnicode(HttpAPIUrls.GetDealBuyNowUri(findDeal.id))}");
}

// TravelDealPage.
TravelDeals travelDeals = new TravelDeals();
travelDeals.BuildCollection((FindTravelDeals)Download(d => d.FindTravelDeals(city.areaId)));
Console.WriteLine($"旅游团购 {travelDeals.travelDeals.Count}:");
foreach (Deal deal in travelDeals.travelDeals)
    Console.WriteLine($"  {deal.title}  {deal.currentPriceString}  {deal.discountString}  {deal.saleCountString}");

// LoginPage.
Login login = (Login)Download(d => d.Login(email, password));
if (login.succ != Utils.SUCCESS_CODE)
{
    Console.WriteLine($"登录失败: {login.msg}");
    return;
}
Login.loginInfo = login;
settings.UserInfo = new UserInfo { userName = email, password = password, isAutoLogin = false };
Console.WriteLine($"已登录: {login.name}, 余额 {login.balance} 元");

// OrdersPivotPage: page 0 of each tab.
Orders orders = new Orders();
string[] orderTabs = { "全部", "未付款", "已付款" };
for (int i = 0; i < FindOrders.STATUS_CODE.Length; i++)
{
    FindOrders findOrders = (FindOrders)Download(d => d.FindOrders(login.userId, login.ticket, FindOrders.STATUS_CODE[i], 0));
    var tab = i == 0 ? orders.AddAllOrdersCollection(findOrders) : i == 1 ? orders.AddNopayOrdersCollection(findOrders) : orders.AddPayedOrdersCollection(findOrders);
    Console.WriteLine($"订单 {orderTabs[i]}: 共 {findOrders.count}, 第 1 页 {tab.Count}");
    foreach (Order order in tab)
        Console.WriteLine($"  {order.title}  {order.moneyString}  {order.timeString}  {order.status}");
}

// CouponsPivotPage: page 0 of each tab.
Coupons coupons = new Coupons();
foreach (CouponOrderByState state in Enum.GetValues<CouponOrderByState>())
{
    FindCoupons findCoupons = (FindCoupons)Download(d => d.FindCoupons(login.userId, login.ticket, 0, state));
    var tab = state == CouponOrderByState.BuyTime ? coupons.AddBuyTimeCouponsCollection(findCoupons)
        : state == CouponOrderByState.ExpireTime ? coupons.AddExpireTimeCouponsCollection(findCoupons)
        : coupons.AddHadUsedCouponsCollection(findCoupons);
    Console.WriteLine($"优惠券 {state}: 共 {findCoupons.count}, 第 1 页 {tab.Count}");
    foreach (Coupon coupon in tab)
        Console.WriteLine($"  {coupon.title}  {coupon.passwordString}  购买 {coupon.buyTimeString} ({coupon.buyDaysString})  过期 {coupon.expireTimeString} ({coupon.expireDaysString})");
}

// OrderDetailPage: the first order.
if (orders.allOrders.Count > 0)
{
    settings.OrderId = orders.allOrders[0].id;
    OrderItem item = ((FindOrder)Download(d => d.FindOrder(login.userId, login.ticket, settings.OrderId))).item;
    Console.WriteLine($"订单详情: {item.title} x{item.count}  ￥{item.money}  {item.timeString}  {item.status}  {item.deliver_address}");
}

// AboutPage and the update check.
GetVersion version = (GetVersion)Download(d => d.GetVersion());
Console.WriteLine($"版本: {version.version} ({version.url})");
