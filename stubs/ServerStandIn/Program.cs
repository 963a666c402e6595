// Stand-in for the remote server (device API, auth API, chat socket and cloud-log sink) on this machine.
// It keeps in memory what it is sent; GET /_received gives it back as JSON [{method, path, query, body}].
//
//   mono ServerStandIn.exe <port> <api-key> [<api-key>...] [--chat-port <port>]
//
// HTTP on http://127.0.0.1:<port>/ (double slashes in a path count as one, a trailing slash is ignored):
//   GET  /device_api/auth?api_key=&installer_version=    -> {"language","branding_color"}; unknown key: 400
//   GET  /api/brinefen_device/installers/policy_id.json?customer_id=&folder_id= -> {"policy_id"}
//   POST /device_api/device      {customer_name, shop_api_key, device:{...}} -> {"uuid","computer_uuid"}; unknown key: 400
//   PUT  /device_api/device/addon {device_uuid, monitoring:{monitoring,pm}, managed_av:{enabled,license}} -> {}
//   GET  /device_api/sync_device?device_uuid=            -> {"shop":{...},"device":{...}}
//   PUT  /device_api/device      Windows Update status {uuid, windows_update, wu_schedule, ...} -> {}
//   GET  /device_api/languages?shop_api_key=             -> {"languages":["en"]}; unknown key: 400
//   GET  /device_api/customers_for_creation?shop_api_key=&offset= -> {"customers":[],"finished":true}; unknown key: 400
//   GET  /branding/icon.ico, /branding/logo.png          -> blank 1x1 images (the shop's branding_icon, branding_logo)
//   POST /device_api/device/uninstall {device_uuid}      -> {}  (the uninstaller tells the server)
//   The service passes the tray's requests on with these (chosen here; no server call in the code names them):
//   POST /device_api/message  {device_uuid, text, trigger_id}                       -> {"request_id"}   (SendMessage)
//   POST /device_api/screenshot {device_uuid, request_id, screenshot (base64 PNG)}  -> {}               (SendScreenshot)
//   PUT  /device_api/device/contact {device_uuid, name, email, phone}              -> {}               (UpdateCustomerContacts)
//   POST /device_api/ticket   {device_uuid, subject, description, issue_type, ticket_assignee_id, ticket_type_id,
//                              contact_info, screenshot (base64 PNG or null), custom_fields} -> {"ticket_id"} (SendBrinefenRequestService)
//   A device_uuid the server did not create gets 404 on the device calls.
//   POST /api/brinefen_device/cc_jwt {"Uuid"}             -> {"Token","account_id","asset_id"}
//   POST /logs                                             -> {} (cloud-log batches of the Serilog HTTP sink)
//   GET  /_received                                        -> what it was sent (chat frames too, as method "WS")
// Chat (Phoenix channels) on ws://127.0.0.1:<chat-port>/socket/websocket?token=<Token>: see ChatSocket.cs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp.Server;

namespace ServerStandIn
{
    public static class Program
    {
        public const int BrandingColor = 4;
        public static readonly object Sync = new object();
        public static readonly JArray Received = new JArray();
        public static readonly Dictionary<string, JObject> Devices = new Dictionary<string, JObject>();
        public static readonly Dictionary<string, JObject> Tokens = new Dictionary<string, JObject>();
        private static readonly HashSet<string> ApiKeys = new HashSet<string>();
        private static int _port, _nextId;
        private static byte[] _png, _ico;

        public static int NextId() => Interlocked.Increment(ref _nextId);

        public static void Keep(string method, string path, string query, string body)
        {
            lock (Sync)
            {
                Received.Add(new JObject { ["method"] = method, ["path"] = path, ["query"] = query, ["body"] = body });
            }
        }

        public static int Main(string[] args)
        {
            var rest = args.ToList();
            var chatAt = rest.IndexOf("--chat-port");
            int chatPort = 0;
            if (chatAt >= 0 && chatAt + 1 < rest.Count && int.TryParse(rest[chatAt + 1], out chatPort))
            {
                rest.RemoveRange(chatAt, 2);
            }

            if (rest.Count < 2 || !int.TryParse(rest[0], out _port))
            {
                Console.Error.WriteLine("usage: ServerStandIn.exe <port> <api-key> [<api-key>...] [--chat-port <port>]");
                return 2;
            }

            ApiKeys.UnionWith(rest.Skip(1));
            MakeImages();

            if (chatPort > 0)
            {
                var chat = new WebSocketServer(IPAddress.Loopback, chatPort);
                chat.AddWebSocketService<ChatSocket>("/socket/websocket");
                chat.AddWebSocketService<ChatSocket>("/socket");
                chat.Start();
                Console.WriteLine("ServerStandIn chat on ws://127.0.0.1:{0}/socket", chatPort);
            }

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{_port}/");
            listener.Start();
            Console.WriteLine("ServerStandIn listening on http://127.0.0.1:{0}/", _port);
            while (true)
            {
                var context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private static void MakeImages()
        {
            using (var bitmap = new Bitmap(1, 1))
            using (var png = new MemoryStream())
            using (var ico = new MemoryStream())
            {
                bitmap.SetPixel(0, 0, Color.Transparent);
                bitmap.Save(png, ImageFormat.Png);
                Icon.FromHandle(bitmap.GetHicon()).Save(ico);
                _png = png.ToArray();
                _ico = ico.ToArray();
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var raw = request.RawUrl ?? "/";
            var q = raw.IndexOf('?');
            var path = Regex.Replace(q < 0 ? raw : raw.Substring(0, q), "/{2,}", "/").TrimEnd('/');
            var query = q < 0 ? "" : raw.Substring(q + 1);
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            int status;
            object answer;
            byte[] bytes;
            try
            {
                if (!path.StartsWith("/_"))
                {
                    Keep(request.HttpMethod, path, query, body);
                }

                lock (Sync)
                {
                    (status, answer) = Route(request.HttpMethod + " " + path, Parse(query), body);
                    bytes = answer as byte[] ?? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                }
            }
            catch (Exception e)
            {
                (status, answer) = (500, Error(e.Message));
                bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            }

            Console.WriteLine("{0} {1} -> {2}", request.HttpMethod, path, status);
            var response = context.Response;
            response.StatusCode = status;
            response.ContentType = !(answer is byte[]) ? "application/json" : path.EndsWith(".ico") ? "image/x-icon" : "image/png";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private static (int, object) Route(string call, Dictionary<string, string> query, string body)
        {
            var json = body.TrimStart().StartsWith("{") ? JObject.Parse(body) : new JObject();
            string Arg(string name) => query.TryGetValue(name, out var value) ? value : null;
            JObject device = null;
            var deviceUuid = (string)json["device_uuid"] ?? (string)json["uuid"] ?? Arg("device_uuid");
            var knownDevice = deviceUuid != null && Devices.TryGetValue(deviceUuid, out device);

            switch (call)
            {
                case "GET /device_api/auth":
                    return KnownKey(Arg("api_key")) ? (200, new { language = "en", branding_color = BrandingColor }) : Refused();
                case "GET /api/brinefen_device/installers/policy_id.json":
                    return (200, new { policy_id = 1 });
                case "POST /device_api/device":
                    if (!KnownKey((string)json["shop_api_key"]))
                    {
                        return Refused();
                    }
                    var posted = json["device"] as JObject ?? new JObject();
                    posted["uuid"] = Guid.NewGuid().ToString();
                    posted["computer_uuid"] = (string)posted["computer_uuid"] ?? Guid.NewGuid().ToString();
                    posted["customer_name"] = posted["customer_name"] ?? json["customer_name"];
                    posted["install_date"] = DateTime.Now.ToString("MM/dd/yyyy");
                    posted["active"] = true;
                    posted["asset_id"] = NextId();
                    Devices[(string)posted["uuid"]] = posted;
                    return (200, new { uuid = posted["uuid"], computer_uuid = posted["computer_uuid"] });
                case "GET /device_api/languages":
                    return KnownKey(Arg("shop_api_key")) ? (200, new { languages = new[] { "en" } }) : Refused();
                case "GET /device_api/customers_for_creation":
                    return KnownKey(Arg("shop_api_key")) ? (200, new { customers = new object[0], finished = true }) : Refused();
                case "GET /branding/icon.ico":
                    return (200, _ico);
                case "GET /branding/logo.png":
                    return (200, _png);
                case "POST /api/brinefen_device/cc_jwt":
                    var uuid = (string)json["Uuid"];
                    if (string.IsNullOrEmpty(uuid))
                    {
                        return (400, Error("Uuid is missing"));
                    }
                    var assetId = Devices.TryGetValue(uuid, out var chatDevice) ? (int)chatDevice["asset_id"] : NextId();
                    var claims = new JObject { ["account_id"] = 1, ["asset_id"] = assetId, ["uuid"] = uuid };
                    var token = Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Base64Url(claims.ToString(Formatting.None)) + ".";
                    Tokens[token] = claims;
                    return (200, new { Token = token, account_id = 1, asset_id = assetId });
                case "POST /logs":
                    return (200, new { });
                case "GET /_received":
                    return (200, Received);
            }

            if (!call.Contains(" /device_api/"))
            {
                return (404, Error("no such route"));
            }

            if (!knownDevice)
            {
                return (404, Error("unknown device"));
            }

            switch (call)
            {
                case "PUT /device_api/device/addon":
                    device["addon"] = json;
                    return (200, new { });
                case "GET /device_api/sync_device":
                    return (200, new { shop = Shop(), device });
                case "PUT /device_api/device":
                    device["wpm_status"] = json;
                    return (200, new { });
                case "POST /device_api/device/uninstall":
                    device["active"] = false;
                    return (200, new { });
                case "POST /device_api/message":
                    return (200, new { request_id = NextId() });
                case "POST /device_api/screenshot":
                    return (200, new { });
                case "PUT /device_api/device/contact":
                    device["contact"] = new JObject { ["name"] = json["name"], ["email"] = json["email"], ["phone"] = json["phone"] };
                    return (200, new { });
                case "POST /device_api/ticket":
                    return (200, new { ticket_id = NextId() });
            }

            return (404, Error("no such route"));
        }

        private static JObject Shop() => new JObject
        {
            ["active"] = "true",
            ["sub_domain"] = "standin",
            ["addons_suspended"] = false,
            ["branding_color"] = BrandingColor,
            ["branding_icon"] = $"http://127.0.0.1:{_port}/branding/icon.ico",
            ["branding_logo"] = $"http://127.0.0.1:{_port}/branding/logo.png",
            ["city_address"] = "Town",
            ["contact_email"] = "shop@example.com",
            ["name"] = "Stand-in Shop",
            ["operating_hours"] = "9-17",
            ["phone_number"] = "555-0100",
            ["state_address"] = "State",
            ["street_address"] = "1 Street",
            ["uninstall_code"] = "",
            ["zip_address"] = "00000",
            ["kabut_live_enabled"] = false,
        };

        private static bool KnownKey(string key) => key != null && ApiKeys.Contains(key);

        private static (int, object) Refused() => (400, Error("unknown api key"));

        private static object Error(string message) => new { error = message };

        private static string Base64Url(string text) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        private static Dictionary<string, string> Parse(string query) =>
            query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .GroupBy(pair => Uri.UnescapeDataString(pair[0]))
                .ToDictionary(g => g.Key, g => Uri.UnescapeDataString((g.First().Length > 1 ? g.First()[1] : "").Replace('+', ' ')));
    }
}
