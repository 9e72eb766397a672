// Replacement of the group-buying web server that the app talks to (src/Connect/HttpAPIUrls.cs),
// so the app's shared code can run and be tested on this machine. It serves the same requests over
// HTTP on 127.0.0.1, computing each reply from data.json beside it and from the request. Times in
// data.json are offsets in milliseconds from the server's start; replies carry milliseconds since
// 1970-01-01, as Utils.GetDateTime reads them.
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GroupBuyServer
{
    /// <summary>
    /// Start opens the listener and runs Serve on a pool thread, and Serve takes one request at a
    /// time, building each reply in Answer while it holds the tickets lock. A null reply, or a
    /// FormatException or ArgumentNullException from reading a query value, goes out as 404 with
    /// the body {}. Every row sent is a DeepClone, so the parsed data is not changed by a reply.
    /// Tickets made by Login are kept only in memory for the life of the process, and lists are cut
    /// into pages of PageSize rows by the curpage query value.
    /// </summary>
    public sealed class GroupBuyServer
    {
        public const int PageSize = 5;

        private static readonly JsonSerializerOptions JsonOptions =
            new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly HttpListener listener = new HttpListener();
        private readonly JsonObject data;
        private readonly long startTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        private readonly Dictionary<string, long> tickets = new Dictionary<string, long>();

        public GroupBuyServer(int port)
        {
            data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/symbian/");
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            new GroupBuyServer(port).Start();
            Console.WriteLine($"GroupBuyServer: listening on http://127.0.0.1:{port}/symbian/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(Serve);
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                JsonNode reply;
                try
                {
                    lock (tickets) reply = Answer(context.Request);
                }
                catch (Exception e) when (e is FormatException || e is ArgumentNullException)
                {
                    reply = null;
                }
                byte[] body = Encoding.UTF8.GetBytes(reply == null ? "{}" : reply.ToJsonString(JsonOptions));
                context.Response.StatusCode = reply == null ? 404 : 200;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        /// <summary>The reply to one request, or null where nothing is found (404).</summary>
        private JsonNode Answer(HttpListenerRequest request)
        {
            string[] path = request.Url.AbsolutePath.Substring("/symbian/".Length).Split('/');
            var query = request.QueryString;
            switch (path[0])
            {
                case "getversion":
                    return data["version"].DeepClone();
                case "login":
                    return Login(query["email"], query["password"]);
                case "findcitys":
                    JsonArray cities = Rows("cities").OrderBy(c => (int)c["order"]).Select(c => c.DeepClone()).ToJsonArray();
                    return new JsonObject { ["size"] = cities.Count, ["array"] = cities };
                case "finddeals" when path.Length > 1:
                    JsonObject deal = Find("deals", long.Parse(path[1]));
                    return deal == null ? null : DealJson(deal);
                case "finddeals":
                    return new JsonObject { ["now"] = Now(), ["array"] = CityDeals(query["city"], false).Select(DealJson).ToJsonArray() };
                case "findtravels":
                    List<JsonObject> travels = CityDeals(query["city"], true).ToList();
                    return new JsonObject
                    {
                        ["count"] = travels.Count,
                        ["travelTo"] = string.Join(" ", travels.Select(d => (string)d["travelTo"]).Distinct()),
                        ["now"] = Now(),
                        ["array"] = travels.Select(DealJson).ToJsonArray()
                    };
                case "findorders":
                    return FindOrders(query, path.Length > 1 ? long.Parse(path[1]) : (long?)null);
                case "findcoupons":
                    return FindCoupons(query);
                default:
                    return null;
            }
        }

        private JsonNode Login(string email, string password)
        {
            JsonObject user = Rows("users").FirstOrDefault(u => (string)u["email"] == email);
            if (user == null || (string)user["password"] != password)
                return new JsonObject { ["succ"] = 0, ["msg"] = "用户名或密码错误" };
            string ticket = Guid.NewGuid().ToString("N");
            long userId = (long)user["userId"];
            tickets[ticket] = userId;
            return new JsonObject
            {
                ["succ"] = 1, ["ticket"] = ticket, ["userId"] = userId, ["id"] = userId.ToString(),
                ["username"] = email, ["name"] = user["name"].DeepClone(), ["balance"] = user["balance"].DeepClone(),
                ["moneySave"] = user["moneySave"].DeepClone(), ["mobile"] = user["mobile"].DeepClone(),
                ["active"] = user["active"].DeepClone()
            };
        }

        private JsonNode FindOrders(System.Collections.Specialized.NameValueCollection query, long? id)
        {
            long? userId = TicketUser(query);
            if (userId == null)
                return new JsonObject { ["succ"] = 0 };
            var orders = Rows("orders").Where(o => (long)o["userId"] == userId);
            if (id != null)
            {
                JsonObject order = orders.FirstOrDefault(o => (long)o["id"] == id);
                return order == null ? null : new JsonObject { ["succ"] = 1, ["item"] = OrderJson(order, true) };
            }
            int status = int.Parse(query["status"]);
            if (status >= 0)
                orders = orders.Where(o => (bool)o["paid"] == (status == 1));
            return Page(orders.OrderByDescending(o => (long)o["time"]).Select(o => OrderJson(o, false)), query);
        }

        private JsonNode FindCoupons(System.Collections.Specialized.NameValueCollection query)
        {
            long? userId = TicketUser(query);
            if (userId == null)
                return new JsonObject { ["succ"] = 0 };
            bool used = bool.Parse(query["used"]);
            bool expire = bool.Parse(query["expire"]);
            var coupons = Rows("coupons").Where(c => (long)c["userId"] == userId && (c["useTime"] != null) == used);
            if (used)
                coupons = coupons.OrderByDescending(c => (long)c["useTime"]);
            else if (expire)
                coupons = coupons.OrderBy(c => (long)c["expireTime"]);
            else
                coupons = coupons.OrderByDescending(c => (long)c["buyTime"]);
            return Page(coupons.Select(CouponJson), query);
        }

        /// <summary>The user whose ticket the request carries, or null for an unknown ticket or another user.</summary>
        private long? TicketUser(System.Collections.Specialized.NameValueCollection query)
        {
            long userId;
            if (query["t"] == null || !tickets.TryGetValue(query["t"], out userId) || !long.TryParse(query["userId"], out long asked) || asked != userId)
                return null;
            return userId;
        }

        private static JsonObject Page(IEnumerable<JsonObject> rows, System.Collections.Specialized.NameValueCollection query)
        {
            List<JsonObject> all = rows.ToList();
            int curpage = int.Parse(query["curpage"]);
            return new JsonObject { ["succ"] = 1, ["count"] = all.Count, ["array"] = all.Skip(curpage * PageSize).Take(PageSize).ToJsonArray() };
        }

        private IEnumerable<JsonObject> CityDeals(string city, bool travel)
        {
            return Rows("deals").Where(d => d["city"].ToString() == city && (d["travelTo"] != null) == travel);
        }

        /// <summary>A deal as the app reads it: its fields with the offsets turned into times.</summary>
        private JsonObject DealJson(JsonObject deal)
        {
            JsonObject json = new JsonObject();
            foreach (var field in deal)
            {
                if (field.Key != "city" && field.Key != "start" && field.Key != "end" && field.Key != "payEnd")
                    json[field.Key] = field.Value.DeepClone();
            }
            json["startTime"] = Time(deal["start"]);
            json["endTime"] = Time(deal["end"]);
            json["payEndTime"] = Time(deal["payEnd"]);
            return json;
        }

        private JsonObject OrderJson(JsonObject order, bool item)
        {
            JsonObject deal = Find("deals", (long)order["dealId"]);
            JsonObject json = new JsonObject
            {
                ["id"] = order["id"].DeepClone(), ["dealId"] = order["dealId"].DeepClone(), ["title"] = deal["title"].DeepClone(),
                ["dealImage"] = deal["tinyImage"].DeepClone(), ["status"] = (bool)order["paid"] ? "已付款" : "未付款",
                ["money"] = Math.Round((int)order["count"] * (double)deal["currentPrice"], 2), ["time"] = Time(order["time"])
            };
            if (item)
            {
                json["count"] = order["count"].DeepClone();
                json["deliver_address"] = order["deliver_address"].DeepClone();
            }
            return json;
        }

        private JsonObject CouponJson(JsonObject coupon)
        {
            JsonObject deal = Find("deals", (long)coupon["dealId"]);
            return new JsonObject
            {
                ["id"] = coupon["id"].DeepClone(), ["dealId"] = coupon["dealId"].DeepClone(), ["password"] = coupon["password"].DeepClone(),
                ["title"] = deal["title"].DeepClone(), ["dealImage"] = deal["tinyImage"].DeepClone(),
                ["businessName"] = deal["businessTitle"].DeepClone(), ["busInfo"] = deal["businessAddress"].DeepClone(),
                ["mobile"] = deal["businessPhone"].DeepClone(), ["longitude"] = deal["longitude"].DeepClone(),
                ["latitude"] = deal["latitude"].DeepClone(), ["dealStartTime"] = Time(deal["start"]),
                ["buyTime"] = Time(coupon["buyTime"]), ["expireTime"] = Time(coupon["expireTime"]),
                ["useTime"] = coupon["useTime"] == null ? 0 : Time(coupon["useTime"])
            };
        }

        private IEnumerable<JsonObject> Rows(string table)
        {
            return data[table].AsArray().Select(r => r.AsObject());
        }

        private JsonObject Find(string table, long id)
        {
            return Rows(table).FirstOrDefault(r => (long)r["id"] == id);
        }

        private long Time(JsonNode offset)
        {
            return startTime + (long)offset;
        }

        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }

    internal static class JsonArrayExtensions
    {
        public static JsonArray ToJsonArray(this IEnumerable<JsonNode> nodes)
        {
            return new JsonArray(nodes.ToArray());
        }
    }
}
