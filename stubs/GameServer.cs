// Stand-in for the game's outside servers (game API "callerel", time service, notice page, asset-pack
// download host): an in-process HttpListener on 127.0.0.1 speaking what gaps/server.md lists, with its
// state in memory and its game data from GameServerData.json. Public methods below "Test hooks" let a
// test or the player prepare and inspect it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Stubs
{
    public class GameServer
    {
        class User
        {
            public string Key, Platform, DeviceName, DeviceOs;
            public DateTime Created;
            public bool Paid;
            public readonly Dictionary<string, int[]> Points = new Dictionary<string, int[]> { ["dia"] = new int[2], ["ticket"] = new int[2] };
            public readonly HashSet<string> GrantKeys = new HashSet<string>();
            public readonly HashSet<int> ReceivedGifts = new HashSet<int>();
            public readonly List<string> History = new List<string>();
            public string Code, SaveData;
            public DateTime CodeTime;
            public bool CodeUsed;
            public readonly HashSet<string> CompletedCodes = new HashSet<string>();
        }

        class Gift
        {
            public int Id;
            public string Name, End;
            public List<Dictionary<string, object>> Contents = new List<Dictionary<string, object>>();
            public HashSet<string> Users;
        }

        const int Paid = 0, Free = 1;
        static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly string[] gameTextKeys = { "terms_of_service", "privacy_policy", "payment_services_act", "act_of_specified_cm_trans" };

        readonly object gate = new object();
        readonly Dictionary<string, User> users = new Dictionary<string, User>();
        readonly List<Gift> gifts = new List<Gift>();
        readonly Dictionary<string, int> requestCounts = new Dictionary<string, int>();
        readonly List<(string path, int status, bool http)> failures = new List<(string, int, bool)>();
        readonly Dictionary<string, string> gameTexts = new Dictionary<string, string>();
        readonly List<(string datetime, string title, string text)> notices = new List<(string, string, string)>();
        readonly int gameId;
        readonly string adManages;
        HttpListener listener;

        public string Url { get; private set; }
        public string PacksDir { get; set; }
        public TimeSpan ClockOffset { get; set; }
        public DateTime Now => DateTime.Now + ClockOffset;

        public GameServer(string dataPath = null)
        {
            dataPath ??= FindDataFile() ?? throw new FileNotFoundException("GameServerData.json not found (next to the assembly or in a stubs/ folder above it)");
            dataPath = Path.GetFullPath(dataPath);
            PacksDir = Path.Combine(Path.GetDirectoryName(dataPath), "packs");
            JsonNode root = JsonNode.Parse(File.ReadAllText(dataPath));
            gameId = Int(root["game_id"]);
            foreach (string k in gameTextKeys) gameTexts[k] = Str(root["Game"]?[k]) ?? "";
            JsonNode ads = root["ad_manages"];
            adManages = ads == null ? "{}" : Str(ads) ?? ads.ToJsonString();
            foreach (JsonNode n in root["notices"]?.AsArray() ?? new JsonArray())
                notices.Add((Str(n["datetime"]) ?? "", Str(n["title"]) ?? "", Str(n["text"]) ?? ""));
            foreach (JsonNode n in root["gifts"]?.AsArray() ?? new JsonArray())
            {
                var g = new Gift { Id = Int(n["id"]), Name = Str(n["name"]) ?? "", End = Str(n["end_datetime"]) ?? "" };
                foreach (JsonNode c in n["GiftContent"]?.AsArray() ?? new JsonArray())
                    g.Contents.Add(Content(Str(c["item_name"]) ?? "", Int(c["point_id"]), Int(c["gift_item_id"]), Int(c["count"])));
                if (n["users"] is JsonArray us) g.Users = new HashSet<string>(us.Select(Str));
                gifts.Add(g);
            }
        }

        static string FindDataFile()
        {
            string f = Path.Combine(AppContext.BaseDirectory, "GameServerData.json");
            if (File.Exists(f)) return f;
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    f = Path.Combine(d.FullName, "stubs", "GameServerData.json");
                    if (File.Exists(f)) return f;
                }
            return null;
        }

        public string Start()
        {
            for (int attempt = 0; listener == null; attempt++)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                var l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try
                {
                    l.Start();
                    listener = l;
                    Url = "http://127.0.0.1:" + port;
                }
                catch (HttpListenerException) when (attempt < 10) { l.Close(); }
            }
            HttpListener mine = listener;
            Task.Run(async () =>
            {
                while (mine.IsListening)
                {
                    HttpListenerContext c;
                    try { c = await mine.GetContextAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Serve(c));
                }
            });
            return Url;
        }

        public void Stop()
        {
            if (listener == null) return;
            listener.Stop();
            listener.Close();
            listener = null;
        }

        // ---- Test hooks ----

        public int RequestCount(string path) { lock (gate) return requestCounts.TryGetValue(path, out int n) ? n : 0; }

        // The next request to path (full path or its last segment) answers HTTP status with an empty body.
        public void FailNext(string path, int status) { lock (gate) failures.Add((path, status, true)); }

        // The next request to path answers HTTP 200 with only {"status":status} (a refusal by the game server).
        public void RefuseNext(string path, int status) { lock (gate) failures.Add((path, status, false)); }

        public string[] UserKeys() { lock (gate) return users.Keys.ToArray(); }

        public void GrantPoints(string userKey, string pointKey, int paid, int free)
        {
            lock (gate)
            {
                User u = users[userKey];
                u.Points[pointKey][Paid] += paid;
                u.Points[pointKey][Free] += free;
                if (paid > 0) u.Paid = true;
                u.History.Add("test grant " + pointKey + " paid " + paid + " free " + free);
            }
        }

        public (int paid, int free) GetBalance(string userKey, string pointKey)
        {
            lock (gate) { int[] p = users[userKey].Points[pointKey]; return (p[Paid], p[Free]); }
        }

        public string[] GetHistory(string userKey) { lock (gate) return users[userKey].History.ToArray(); }

        // Adds a gift for one user (or everyone when userKey is null); returns its id.
        public int AddGift(string userKey, string name, string itemName, int pointId, int giftItemId, int count, string endDatetime = "2099-12-31 23:59:59")
        {
            lock (gate)
            {
                var g = new Gift { Id = gifts.Count == 0 ? 1 : gifts.Max(x => x.Id) + 1, Name = name, End = endDatetime };
                g.Contents.Add(Content(itemName, pointId, giftItemId, count));
                if (userKey != null) g.Users = new HashSet<string> { userKey };
                gifts.Add(g);
                return g.Id;
            }
        }

        // ---- HTTP ----

        void Serve(HttpListenerContext c)
        {
            int code = 200;
            string type = "application/json; charset=utf-8";
            byte[] body;
            try
            {
                string path = c.Request.Url.AbsolutePath;
                string form = "";
                if (c.Request.HasEntityBody)
                    using (var r = new StreamReader(c.Request.InputStream, Encoding.UTF8)) form = r.ReadToEnd();
                lock (gate)
                {
                    requestCounts[path] = RequestCount(path) + 1;
                    int f = failures.FindIndex(x => path == x.path || path.EndsWith("/" + x.path.TrimStart('/')));
                    if (f >= 0)
                    {
                        (string _, int status, bool http) = failures[f];
                        failures.RemoveAt(f);
                        if (http) { code = status; body = Array.Empty<byte>(); }
                        else body = Json(new Dictionary<string, object> { ["status"] = status });
                    }
                    else if (path == "/api/times.php" && c.Request.HttpMethod == "GET")
                        body = Json(new Dictionary<string, object> { ["datetime"] = Stamp(Now) });
                    else if (path.StartsWith("/callerel/infos/list/") && c.Request.HttpMethod == "GET")
                    {
                        type = "text/html; charset=utf-8";
                        body = NoticePage(path.Substring("/callerel/infos/list/".Length), ref code);
                    }
                    else if (path.EndsWith(".zip") && c.Request.HttpMethod == "GET")
                    {
                        type = "application/zip";
                        body = Pack(Path.GetFileNameWithoutExtension(path), ref code);
                    }
                    else if (path.StartsWith("/callerel/") && c.Request.HttpMethod == "POST")
                    {
                        Dictionary<string, object> reply = Api(path, ParseForm(form));
                        if (reply == null) code = 404;
                        body = reply == null ? Array.Empty<byte>() : Json(reply);
                    }
                    else { code = 404; body = Array.Empty<byte>(); }
                }
            }
            catch (Exception e)
            {
                code = 500;
                type = "text/plain";
                body = Encoding.UTF8.GetBytes(e.ToString());
            }
            try
            {
                c.Response.StatusCode = code;
                c.Response.ContentType = type;
                c.Response.ContentLength64 = body.Length;
                c.Response.OutputStream.Write(body, 0, body.Length);
                c.Response.Close();
            }
            catch (Exception) { c.Response.Abort(); }
        }

        static Dictionary<string, string> ParseForm(string text)
        {
            var d = new Dictionary<string, string>();
            foreach (string part in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int i = part.IndexOf('=');
                d[Decode(i < 0 ? part : part.Substring(0, i))] = i < 0 ? "" : Decode(part.Substring(i + 1));
            }
            return d;
        }

        static string Decode(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

        static byte[] Json(object o) { return JsonSerializer.SerializeToUtf8Bytes(o, jsonOptions); }

        static string Stamp(DateTime t) { return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }

        static int Int(JsonNode n)
        {
            if (n is JsonValue v)
            {
                if (v.TryGetValue(out int i)) return i;
                if (v.TryGetValue(out double d) && d == Math.Floor(d) && Math.Abs(d) < int.MaxValue) return (int)d;
                if (v.TryGetValue(out string s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
            }
            return -1;
        }

        static string Str(JsonNode n) { return n is JsonValue v && v.TryGetValue(out string s) ? s : null; }

        static Dictionary<string, object> Content(string itemName, int pointId, int giftItemId, int count)
        {
            return new Dictionary<string, object> { ["item_name"] = itemName, ["point_id"] = pointId, ["gift_item_id"] = giftItemId, ["count"] = count };
        }

        static Dictionary<string, object> Status(int status) { return new Dictionary<string, object> { ["status"] = status }; }

        // ---- Game API (/callerel/...) ----

        Dictionary<string, object> Api(string path, Dictionary<string, string> form)
        {
            form.TryGetValue("user_key", out string key);
            User u = key != null && users.TryGetValue(key, out User found) ? found : null;
            switch (path)
            {
                case "/callerel/EndPoint/addClientUser":
                {
                    u = new User { Key = Guid.NewGuid().ToString("N").Substring(0, 16), Created = Now };
                    form.TryGetValue("platform", out u.Platform);
                    form.TryGetValue("device_name", out u.DeviceName);
                    form.TryGetValue("device_os", out u.DeviceOs);
                    users[u.Key] = u;
                    Dictionary<string, object> r = Reply(203, u, true);
                    r["user_key"] = u.Key;
                    return r;
                }
                case "/callerel/Point/get_point":
                    return u == null ? Status(501) : Reply(204, u, true);
                case "/callerel/Point/add_point":
                    return u == null ? Status(501) : AddPoint(u, form);
                case "/callerel/Point/use_point":
                    return u == null ? Status(501) : UsePoint(u, form);
                case "/callerel/gift/get_gift":
                {
                    if (u == null) return Status(501);
                    List<Gift> open = OpenGifts(u);
                    Dictionary<string, object> r = Reply(open.Count > 0 ? 209 : 407, u, false);
                    r["gifts"] = open.Select(GiftObject).ToList();
                    return r;
                }
                case "/callerel/gift/receive_gift":
                    return u == null ? Status(501) : ReceiveGift(u, form);
                case "/callerel/EndPoint/inheritanceUserDataSave":
                {
                    form.TryGetValue("client_password", out string pw);
                    if (u == null || pw == null || !Regex.IsMatch(pw, "^[a-zA-Z0-9]{5,12}$") || !form.TryGetValue("savedata", out string save)) return Status(400);
                    u.Code = pw;
                    u.SaveData = save;
                    u.CodeTime = Now;
                    u.CodeUsed = false;
                    u.History.Add("transfer code issued " + Stamp(u.CodeTime));
                    return new Dictionary<string, object> { ["status"] = 200, ["client_password"] = pw };
                }
                case "/callerel/EndPoint/inheritance":
                {
                    if (u == null) return Status(501);
                    if (!CodeMatches(u, form)) return Status(401);
                    Dictionary<string, object> r = Reply(201, u, false);
                    r["user_key"] = u.Key;
                    r["jsondata"] = u.SaveData;
                    return r;
                }
                case "/callerel/EndPoint/inheritanceComplete":
                {
                    if (u == null) return Status(501);
                    if (!CodeMatches(u, form)) return Status(401);
                    u.CodeUsed = true;
                    u.CompletedCodes.Add(u.Code);
                    form.TryGetValue("device_name", out u.DeviceName);
                    form.TryGetValue("device_os", out u.DeviceOs);
                    u.History.Add("transfer completed " + Stamp(Now));
                    return Reply(202, u, false);
                }
                case "/callerel/EndPoint/inheritanceCheckComplete":
                {
                    if (u == null) return Status(501);
                    form.TryGetValue("client_password", out string pw);
                    return Status(pw != null && u.CompletedCodes.Contains(pw) ? 202 : 400);
                }
            }
            return null;
        }

        static bool CodeMatches(User u, Dictionary<string, string> form)
        {
            return u.Code != null && !u.CodeUsed && form.TryGetValue("client_password", out string pw) && pw == u.Code;
        }

        Dictionary<string, object> Reply(int status, User u, bool full)
        {
            var points = new Dictionary<string, object>();
            foreach (KeyValuePair<string, int[]> p in u.Points)
                points[p.Key] = new Dictionary<string, object> { ["compensation"] = p.Value[Paid], ["free"] = p.Value[Free] };
            var r = new Dictionary<string, object>
            {
                ["status"] = status, ["point"] = points, ["is_paid_user"] = u.Paid, ["game_id"] = gameId,
                ["Game"] = new Dictionary<string, string>(gameTexts),
            };
            if (full)
            {
                r["gifts"] = OpenGifts(u).Select(GiftObject).ToList();
                r["notice_latest_datetime"] = notices.Count == 0 ? "" : notices.Max(n => n.datetime);
                r["ad_manages"] = adManages;
            }
            return r;
        }

        static JsonObject Params(Dictionary<string, string> form)
        {
            try { return form.TryGetValue("params", out string p) ? JsonNode.Parse(p) as JsonObject : null; }
            catch (JsonException) { return null; }
        }

        // One part of add_point/use_point: its point kind and count, or null when malformed.
        static (string kind, int count, string dateKey)? Part(User u, JsonObject p, string keyName)
        {
            string kind = Str(p["point_key"]), dateKey = Str(p[keyName]);
            int count = Int(p["count"]);
            if (kind == null || !u.Points.ContainsKey(kind) || count <= 0 || string.IsNullOrEmpty(dateKey)) return null;
            return (kind, count, dateKey);
        }

        Dictionary<string, object> AddPoint(User u, Dictionary<string, string> form)
        {
            JsonObject p = Params(form);
            if (p == null) return Status(403);
            JsonObject s = p["Settlement"] as JsonObject, f = p["Free"] as JsonObject;
            var paid = s == null ? null : Part(u, s, "buy_date_key");
            var free = f == null ? null : Part(u, f, "give_date_key");
            if (s != null && paid == null) return Status(403);
            if (f != null && (free == null || Int(f["give_reason"]) < 0)) return Status(405);
            // The date key is the request id: a replay answers with the balance and adds nothing.
            if (paid is (string pk, int pc, string pd) && u.GrantKeys.Add("S:" + pd))
            {
                u.Points[pk][Paid] += pc;
                u.Paid = true;
                u.History.Add($"add paid {pk} {pc} key={pd} item={Str(s["item_id"])} price={Str(s["price"])} {Str(s["currency_unit"])} receipt={Str(s["receipt"])}");
            }
            if (free is (string fk, int fc, string fd) && u.GrantKeys.Add("F:" + fd))
            {
                u.Points[fk][Free] += fc;
                u.History.Add($"add free {fk} {fc} key={fd} reason={Int(f["give_reason"])} gift={Int(f["gift_id"])}");
            }
            return Reply(205, u, false);
        }

        Dictionary<string, object> UsePoint(User u, Dictionary<string, string> form)
        {
            JsonObject p = Params(form);
            if (p == null) return Status(404);
            JsonObject s = p["Settlement"] as JsonObject, f = p["Free"] as JsonObject;
            var paid = s == null ? null : Part(u, s, "use_date_key");
            var free = f == null ? null : Part(u, f, "use_date_key");
            if ((s == null && f == null) || (s != null && paid == null)) return Status(404);
            if (f != null && free == null) return Status(406);
            if (paid is (string pk, int pc, _) && u.Points[pk][Paid] < pc) return Status(404);
            if (free is (string fk, int fc, _) && u.Points[fk][Free] < fc) return Status(406);
            if (paid is (string pk2, int pc2, string pd2))
            {
                u.Points[pk2][Paid] -= pc2;
                u.History.Add($"use paid {pk2} {pc2} key={pd2} reason={Int(s["reason"])}");
            }
            if (free is (string fk2, int fc2, string fd2))
            {
                u.Points[fk2][Free] -= fc2;
                u.History.Add($"use free {fk2} {fc2} key={fd2} reason={Int(f["use_reason"])}");
            }
            return Reply(206, u, false);
        }

        // ---- Gifts ----

        List<Gift> OpenGifts(User u)
        {
            string now = Stamp(Now);
            return gifts.Where(g => (g.Users == null || g.Users.Contains(u.Key)) && !u.ReceivedGifts.Contains(g.Id)
                && (string.IsNullOrEmpty(g.End) || string.CompareOrdinal(g.End, now) > 0)).ToList();
        }

        static Dictionary<string, object> GiftObject(Gift g)
        {
            return new Dictionary<string, object> { ["id"] = g.Id, ["name"] = g.Name, ["end_datetime"] = g.End, ["GiftContent"] = g.Contents };
        }

        Dictionary<string, object> ReceiveGift(User u, Dictionary<string, string> form)
        {
            List<Gift> open = OpenGifts(u);
            bool all = form.TryGetValue("all_receive_gift", out string a) && a == "1";
            form.TryGetValue("gift_id", out string idText);
            List<Gift> taken = all ? open : open.Where(g => g.Id.ToString(CultureInfo.InvariantCulture) == idText).ToList();
            if (!all && taken.Count == 0) return Status(408);
            foreach (Gift g in taken)
            {
                u.ReceivedGifts.Add(g.Id);
                foreach (Dictionary<string, object> c in g.Contents)
                {
                    string kind = (int)c["point_id"] == 1 ? "dia" : (int)c["point_id"] == 2 ? "ticket" : null;
                    if (kind != null) u.Points[kind][Free] += (int)c["count"];
                }
                u.History.Add("gift received " + g.Id + " " + g.Name);
            }
            Dictionary<string, object> r = Reply(210, u, false);
            r["gifts"] = OpenGifts(u).Select(GiftObject).ToList();
            r["received_gifts"] = taken.Select(GiftObject).ToList();
            return r;
        }

        // ---- Notice page and asset packs ----

        byte[] NoticePage(string id, ref int code)
        {
            if (id != gameId.ToString(CultureInfo.InvariantCulture)) { code = 404; return Array.Empty<byte>(); }
            var html = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>Notices</title></head><body>\n<h1>Notices</h1>\n");
            foreach (var n in notices.OrderByDescending(n => n.datetime))
                html.Append("<section><h2>").Append(WebUtility.HtmlEncode(n.title)).Append("</h2><p><time>").Append(WebUtility.HtmlEncode(n.datetime))
                    .Append("</time></p><p>").Append(WebUtility.HtmlEncode(n.text)).Append("</p></section>\n");
            if (notices.Count == 0) html.Append("<p>No notices.</p>\n");
            return Encoding.UTF8.GetBytes(html.Append("</body></html>\n").ToString());
        }

        // A zip holding one top folder named like the zip, with the files of PacksDir/<name>/.
        byte[] Pack(string name, ref int code)
        {
            string dir = Path.Combine(PacksDir ?? "", name);
            if (name.Length == 0 || name.StartsWith(".") || !Directory.Exists(dir)) { code = 404; return Array.Empty<byte>(); }
            using var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                foreach (string file in Directory.GetFiles(dir).OrderBy(x => x, StringComparer.Ordinal))
                    zip.CreateEntryFromFile(file, name + "/" + Path.GetFileName(file));
            return ms.ToArray();
        }
    }
}
