// Stand-in for the app's REST backend: an HTTP server on 127.0.0.1 answering every endpoint the core calls from a seed file and from what it has been sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MivoVik.Backend
{
    /// <summary>
    /// Routes by path and by the query values mod and op, whatever the host name and API key.
    /// Everything it knows and keeps is in State; with a state file it is saved after each change.
    /// </summary>
    public class BackendServer : IDisposable
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly string[] SerialFields = { "serial", "status", "make", "model", "askMakeAndModel", "requiresCompressorNameplatePicture",
            "requiresMainMotorNameplatePicture", "requiresFanMotorNameplatePicture", "requiresControlSolenoidNameplatePicture" };
        static readonly string[] MilestoneFields = { "service_type", "max_hours", "service_year", "service_month", "serviceRequiredBy" };
        readonly object gate = new object();
        readonly string statePath;
        WebApplication app;
        bool changed;

        /// <param name="seedPath">The seed; by default the one copied to Backend/seed.json beside the assembly.</param>
        /// <param name="statePath">Where the state is kept between runs; it is read instead of the seed once it exists.</param>
        public BackendServer(string seedPath = null, string statePath = null)
        {
            this.statePath = statePath;
            if (statePath != null) Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(statePath)));
            seedPath ??= Path.Combine(Path.GetDirectoryName(typeof(BackendServer).Assembly.Location), "Backend", "seed.json");
            State = JObject.Parse(File.ReadAllText(statePath != null && File.Exists(statePath) ? statePath : seedPath));
        }

        public JObject State { get; }

        public string BaseUrl { get; private set; }

        /// <summary>Listens on 127.0.0.1; port 0 takes a free one.</summary>
        public void Start(int port = 0)
        {
            var builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
            builder.WebHost.UseKestrelCore().ConfigureKestrel(o =>
            {
                o.Listen(IPAddress.Loopback, port);
                o.Limits.MaxRequestBodySize = null;
            });
            app = builder.Build();
            app.Run(Handle);
            app.StartAsync().GetAwaiter().GetResult();
            BaseUrl = app.Urls.First().TrimEnd('/');
        }

        public void Dispose()
        {
            app?.StopAsync().GetAwaiter().GetResult();
            (app as IDisposable)?.Dispose();
            app = null;
        }

        record Reply(int Status, string Type, byte[] Data);

        record Req(string[] Path, IQueryCollection Query, string Body, IFormCollection Form, byte[] File)
        {
            public string Q(string key) => Query[key].ToString();
            public string F(string key) => Form?[key].ToString();
            public JToken Json => JToken.Parse(Body);
        }

        async Task Handle(HttpContext c)
        {
            // Numbers in replies and pages are written the same way whatever this machine's culture.
            CultureInfo.CurrentCulture = Inv;
            var rq = c.Request;
            string body = null;
            IFormCollection form = null;
            byte[] file = null;
            if (rq.HasFormContentType)
            {
                c.Features.Set<IFormFeature>(new FormFeature(rq, new FormOptions { MultipartBodyLengthLimit = long.MaxValue }));
                form = await rq.ReadFormAsync();
                if (form.Files.Count > 0)
                {
                    using var ms = new MemoryStream();
                    await form.Files[0].CopyToAsync(ms);
                    file = ms.ToArray();
                }
            }
            else
            {
                body = await new StreamReader(rq.Body).ReadToEndAsync();
            }

            Reply reply;
            try
            {
                lock (gate)
                {
                    reply = Route(new Req((rq.Path.Value ?? "").Trim('/').Split('/'), rq.Query, body, form, file));
                    if (changed && statePath != null) File.WriteAllText(statePath, State.ToString());
                    changed = false;
                }
            }
            catch (Exception e)
            {
                reply = new Reply(400, "text/plain", Encoding.UTF8.GetBytes("Bad request: " + e.Message));
            }
            c.Response.StatusCode = reply.Status;
            c.Response.ContentType = reply.Type;
            c.Response.ContentLength = reply.Data.Length;
            await c.Response.Body.WriteAsync(reply.Data);
        }

        Reply Route(Req r)
        {
            var last = r.Path[^1];
            if (last == "RestController.php") return Rest(r);
            if (last == "_accessToken.php") return Text(VoiceToken());
            if (last == "_hook_incoming_pushy.php") return Json(Pushy(r));
            var id = r.Path.Length > 1 ? r.Path[1] : null;
            switch (r.Path[0])
            {
                case "files":
                    var f = List("files").FirstOrDefault(x => (string)x["id"] == id);
                    if (f == null || r.Path.Length != 3) return NotFound;
                    var bytes = Encoding.UTF8.GetBytes((string)f["body"]);
                    if (r.Path[2] == "content")
                        return Json(new JObject { ["filename"] = f["fileName"], ["url"] = FileUrl(f), ["md5"] = Md5(bytes) });
                    return r.Path[2] == (string)f["fileName"] ? new Reply(200, ContentType(r.Path[2]), bytes) : NotFound;
                case "app":
                    var v = List("appVersions").FirstOrDefault(x => (string)x["platform"] == id && (string)x["file"] == r.Path[^1]);
                    return v == null ? NotFound : new Reply(200, ContentType(r.Path[^1]), Encoding.UTF8.GetBytes((string)v["package"]));
                case "pay": return PaymentPage(id, r.Path.Length > 2 && r.Path[2] == "status");
                case "ticket": return TicketPage(id);
                case "track": return TrackingPage(id);
                case "io": return OrderPage(r.Q("route"), r.Q("action"), r.Q("params"));
                case "":
                case "status":
                    return Json(new JObject
                    {
                        ["status"] = "ok", ["time"] = Now(), ["serials"] = List("serials").Count(),
                        ["queuedCommands"] = List("commands").Count(), ["feedback"] = List("feedback").Count()
                    });
            }
            return NotFound;
        }

        Reply Rest(Req r)
        {
            var op = r.Q("op");
            if ((r.Q("mod") == "customdata") != (op == "getTransByCompressor")) return NotFound;
            switch (op)
            {
                case "getDefaultValues": return Json(FactoryDefaults(r.Q("it"), r.Q("vol"), r.Q("sz")));
                case "getHoursAllowed": return Json(HoursAllowed(r));
                case "getCompressorWithNoErrorDataBySerial":
                    return Json(new JArray(List("commands").Where(x => (string)x["Compressor_Serial"] == r.Q("id").Trim())));
                case "setCompressorCommandStatusMulti": return Json(new JArray(r.Json.Children<JObject>().Select(RecordResult)));
                case "setCompressorCommandStatusWithModbus": return Json(RecordResult(JObject.Parse(r.Q("data"))));
                case "getServiceParts": return Json(ServiceParts(Serial(r.Q("serialnum")), r.Q("maxhours")));
                case "getSalesTax": return Text(SalesTax(r.Q("id"), bool.TryParse(r.Q("customer"), out var cu) && cu).ToString(Inv));
                case "addQuote": return Json(AddQuote(r));
                case "getDirectory": return Json(new JArray(List("files").Select(FileEntry)));
                case "sendFeedback": return Json(Feedback(r));
                case "getServiceTicket": return Json(Ticket((JObject)r.Json));
                case "scVersionChecker": return Json(VersionCheck((JObject)r.Json));
                case "setCompresorValuesForRoboserveMonitoring": return Json(RuntimeData((JArray)r.Json));
                case "setInverterLocation": return Json(InverterLocation(r.Q("serial_num"), r.Q("lat"), r.Q("long")));
                case "getTransByCompressor": return Json(Shipments(Serial(r.Q("serial"))));
                case "getOrAssignSerial": return Json(GetOrAssignSerial(r.Q("serialnum"), r.Q("invoice")));
                case "inverterized": return Json(Inverterized((JObject)r.Json));
            }
            return NotFound;
        }

        // ---- state helpers

        IEnumerable<JObject> List(string name) => ListArray(name).Children<JObject>();

        JArray ListArray(string name) => (JArray)(State[name] ??= new JArray());

        void Keep(string name, JObject item)
        {
            item["received"] = Now();
            ListArray(name).Add(item);
            changed = true;
        }

        JObject Serial(string serial) =>
            string.IsNullOrWhiteSpace(serial) ? null : List("serials").FirstOrDefault(s => (string)s["serial"] == serial.Trim());

        JObject Customer(JToken owner) =>
            owner == null ? null : List("customers").FirstOrDefault(c => (string)c["id"] == (string)owner["customer"]);

        static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", Inv);

        static string Md5(byte[] data) => Convert.ToHexString(MD5.HashData(data));

        static string B64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        static string ContentType(string name) => Path.GetExtension(name) switch
        {
            ".pdf" => "application/pdf",
            ".mp4" => "video/mp4",
            ".apk" => "application/vnd.android.package-archive",
            _ => "application/octet-stream"
        };

        static Reply Json(JToken t) => new Reply(200, "application/json", Encoding.UTF8.GetBytes(t.ToString(Formatting.None)));

        static Reply Text(string s) => new Reply(200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(s));

        static readonly Reply NotFound = new Reply(404, "text/plain", Encoding.UTF8.GetBytes("Not found"));

        static Reply Html(string title, IEnumerable<string> lines) => new Reply(200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(
            $"<!DOCTYPE html><html><head><title>{WebUtility.HtmlEncode(title)}</title></head><body><h1>{WebUtility.HtmlEncode(title)}</h1>"
            + string.Concat(lines.Select(l => "<p>" + WebUtility.HtmlEncode(l) + "</p>")) + "</body></html>"));

        // ---- serials, milestones, commands

        JObject GetOrAssignSerial(string serial, string invoice)
        {
            var serials = new List<JObject>();
            JObject owner = null;
            int error = 0;
            if (!string.IsNullOrWhiteSpace(serial))
            {
                owner = Serial(serial);
                if (owner == null) error = 1; else serials.Add(owner);
            }
            else if (!string.IsNullOrWhiteSpace(invoice))
            {
                // An invoice gets serials assigned from the free range until it has one per unit.
                owner = List("invoices").FirstOrDefault(i => (string)i["invoice"] == invoice.Trim());
                if (owner == null) error = 2;
                else
                {
                    serials.AddRange(List("serials").Where(s => (string)s["invoice"] == (string)owner["invoice"]));
                    while (serials.Count < (int)owner["units"]) serials.Add(Assign(owner));
                }
            }
            else error = 3;

            var answer = new JObject
            {
                ["error_code"] = error,
                ["model"] = owner?["type"],
                ["contacts"] = Customer(owner)?["contacts"] ?? new JArray(),
                ["serials"] = new JArray(serials.Select(s => new JObject(SerialFields.Select((f, i) =>
                    new JProperty(f, i < 4 ? s[f] : (bool?)s[f] ?? false)))))
            };
            answer.Merge(State["catalog"]);
            return answer;
        }

        JObject Assign(JObject invoice)
        {
            var number = (int)State["nextSerial"];
            State["nextSerial"] = number + 1;
            var due = DateTime.Today.AddMonths((int)State["serviceInterval"]["months"]);
            var s = new JObject
            {
                ["serial"] = number.ToString(Inv), ["serial_id"] = B64Url(RandomNumberGenerator.GetBytes(6)), ["type"] = invoice["type"],
                ["invoice"] = invoice["invoice"], ["customer"] = invoice["customer"], ["status"] = "Assigned", ["askMakeAndModel"] = true,
                ["service_type"] = "A", ["max_hours"] = State["serviceInterval"]["hours"], ["service_year"] = due.Year,
                ["service_month"] = due.Month.ToString(Inv), ["serviceRequiredBy"] = null, ["logRequested"] = false
            };
            foreach (var f in SerialFields.Skip(5)) s[f] = true;
            ListArray("serials").Add(s);
            changed = true;
            return s;
        }

        JObject HoursAllowed(Req r)
        {
            var s = Serial(r.Q("serialnum"));
            if (s == null) return new JObject { ["error_code"] = 1 };
            s["lastReport"] = new JObject
            {
                ["hour"] = r.Q("hour"), ["inverterId"] = r.Q("inverterId"), ["maxHr"] = r.Q("maxHr"), ["blt"] = r.Q("blt"),
                ["lat"] = r.Q("lat"), ["long"] = r.Q("long"), ["received"] = Now()
            };
            if (int.TryParse(r.Q("inverterId"), out var inverterId) && inverterId != 0) s["inverterId"] = inverterId;
            var answer = new JObject
            {
                ["error_code"] = 0, ["owner"] = Customer(s)?["owner"], ["serial_id"] = s["serial_id"],
                ["logRequested"] = (bool?)s["logRequested"] ?? false
            };
            foreach (var f in MilestoneFields) answer[f] = s[f];
            // A log request is handed out once.
            s["logRequested"] = false;
            changed = true;
            return answer;
        }

        JObject RecordResult(JObject posted)
        {
            var id = (string)posted["id"];
            var queued = List("commands").FirstOrDefault(c => (string)c["id"] == id);
            var known = queued != null || List("commandResults").Any(c => (string)c["id"] == id);
            if (queued != null)
            {
                queued.Remove();
                Keep("commandResults", posted);
            }
            return new JObject { ["id"] = id, ["success"] = known };
        }

        JObject FactoryDefaults(string inverter, string voltage, string size)
        {
            float.TryParse(size.Replace(',', '.'), NumberStyles.Float, Inv, out var sz);
            var entry = List("factoryDefaults").FirstOrDefault(f =>
                (string)f["it"] == inverter && (string)f["vol"] == voltage && Math.Abs((float)f["sz"] - sz) < 0.01);
            return new JObject { ["error_code"] = entry == null ? 1 : 0, ["vals"] = entry?["vals"] ?? new JArray() };
        }

        // ---- parts, tax, quotes, shipments

        JArray ServiceParts(JObject serial, string maxHours)
        {
            // The parts due at a milestone are those whose interval divides its hours.
            if (serial == null || !int.TryParse(maxHours, out var max) || max <= 0) return new JArray();
            var date = $"{serial["service_year"]}-{(int)serial["service_month"]:00}";
            return new JArray(List("serviceParts").Where(p => max % (int)p["hours"] == 0).Select(p =>
            {
                var part = (JObject)p.DeepClone();
                part["date"] = date;
                return part;
            }));
        }

        decimal SalesTax(string id, bool isCustomer) =>
            (decimal?)State["salesTax"][isCustomer ? "customers" : "regions"][id.Trim()] ?? (decimal)State["salesTax"]["default"];

        JObject AddQuote(Req r)
        {
            var s = Serial(r.Q("serialnum"));
            if (s == null) return new JObject { ["result"] = "error", ["msg"] = "Unknown serial number" };
            var items = new JArray();
            decimal itemTotal = 0;
            foreach (var p in JObject.Parse(r.Q("servicepart")).Properties())
            {
                var part = List("serviceParts").FirstOrDefault(x => (string)x["stsnid"] == p.Name);
                if (part == null) return new JObject { ["result"] = "error", ["msg"] = "Unknown part " + p.Name };
                var qty = (decimal)p.Value;
                if (qty <= 0) continue;
                itemTotal += qty * (decimal)part["price"];
                items.Add(new JObject { ["stsnid"] = p.Name, ["productname"] = part["productname"], ["qty"] = qty, ["price"] = part["price"] });
            }
            if (items.Count == 0) return new JObject { ["result"] = "error", ["msg"] = "No parts ordered" };

            var shipping = Math.Round(itemTotal * (decimal)State["shippingRate"], 2);
            var tax = SalesTax((string)s["customer"], true);
            var id = "Q" + (List("quotes").Count() + 1001);
            var page = BaseUrl + "/pay/" + id;
            var quote = new JObject
            {
                ["result"] = "success", ["msg"] = "Quote created", ["itemtotal"] = itemTotal, ["shipping"] = shipping, ["tax_percentage"] = tax,
                ["subtotal"] = itemTotal + shipping, ["total"] = Math.Round((itemTotal + shipping) * (1 + tax / 100), 2), ["ponum"] = r.Q("ponum"),
                ["PaymentPage"] = page, ["PaymentCheck"] = page + "/status", ["GetPaymentPage"] = page, ["headingid"] = id,
                ["customerid"] = s["customer"], ["Company_Name"] = Customer(s)?["company"]
            };
            Keep("quotes", new JObject(quote)
            {
                ["serial"] = s["serial"], ["email"] = r.Q("email"), ["shipto"] = r.Q("shipto"), ["billto"] = r.Q("billto"), ["items"] = items, ["paid"] = false
            });
            return quote;
        }

        JObject Shipments(JObject serial)
        {
            var mine = List("shipments").Where(x => serial != null && (string)x["customer"] == (string)serial["customer"]);
            return new JObject
            {
                ["TransportationDatas"] = new JArray(mine.GroupBy(x => (int)x["RecordType"]).OrderBy(g => g.Key).Select(g => new JObject
                {
                    ["RecordType"] = g.Key,
                    ["TransportationDetails"] = new JArray(g.Select(x => new JObject
                    {
                        ["SerialID"] = Serial((string)x["Serial"])?["serial_id"], ["Serial"] = x["Serial"], ["ProductName"] = x["ProductName"],
                        ["SnID"] = x["SnID"], ["ItemSent"] = x["ItemSent"], ["Url"] = BaseUrl + "/track/" + x["SnID"]
                    }))
                }))
            };
        }

        // ---- files, feedback, tickets, updates, runtime data, location, push, voice

        string FileUrl(JToken f) => $"{BaseUrl}/files/{f["id"]}/{Uri.EscapeDataString((string)f["fileName"])}";

        JObject FileEntry(JObject f)
        {
            var entry = new JObject(f) { ["url"] = FileUrl(f), ["contentUrl"] = $"{BaseUrl}/files/{f["id"]}/content" };
            entry.Remove("body");
            return entry;
        }

        JObject Feedback(Req r)
        {
            if (r.Form == null) throw new FormatException("feedback is sent as multipart/form-data");
            Keep("feedback", new JObject
            {
                ["emails"] = r.F("emails"), ["subject"] = r.F("subject"), ["content"] = r.F("content"), ["source"] = r.F("source"),
                ["fileName"] = r.Form.Files.FirstOrDefault()?.FileName, ["file"] = r.File == null ? null : Convert.ToBase64String(r.File)
            });
            return new JObject { ["success"] = true, ["id"] = List("feedback").Count() };
        }

        JObject Ticket(JObject readings)
        {
            var s = Serial((string)readings["serial"]);
            if (s == null) return new JObject { ["ticket_url"] = null, ["date_created"] = null };
            var id = "T" + (List("tickets").Count() + 5001);
            Keep("tickets", new JObject { ["id"] = id, ["serial"] = s["serial"], ["readings"] = readings });
            return new JObject { ["ticket_url"] = BaseUrl + "/ticket/" + id, ["date_created"] = Now() };
        }

        JObject VersionCheck(JObject installed)
        {
            Keep("versionChecks", installed);
            var v = List("appVersions").FirstOrDefault(x =>
                string.Equals((string)x["platform"], (string)installed["platform"], StringComparison.OrdinalIgnoreCase));
            // A platform with no entry is told its own version, so no update is offered.
            if (v == null) return new JObject { ["platform"] = installed["platform"], ["version"] = installed["installed_version"], ["mandatory"] = false };
            return new JObject
            {
                ["platform"] = v["platform"], ["version"] = v["version"], ["mandatory"] = v["mandatory"],
                ["download_url"] = $"{BaseUrl}/app/{v["platform"]}/{v["file"]}", ["extra_parameters"] = v["extra_parameters"],
                ["md5"] = Md5(Encoding.UTF8.GetBytes((string)v["package"]))
            };
        }

        JValue RuntimeData(JArray rows)
        {
            // A row sent again (same serialID and recTime) replaces the one kept.
            foreach (var row in rows.Children<JObject>().ToList())
            {
                List("runtimeData").FirstOrDefault(k => (string)k["serialID"] == (string)row["serialID"] && (string)k["recTime"] == (string)row["recTime"])?.Remove();
                Keep("runtimeData", row);
            }
            return new JValue(rows.Count);
        }

        JObject InverterLocation(string serial, string latitude, string longitude)
        {
            var s = Serial(serial);
            if (s == null) return new JObject { ["success"] = false, ["error_code"] = "1" };
            s["location"] = new JObject { ["lat"] = latitude, ["long"] = longitude, ["received"] = Now() };
            changed = true;
            return new JObject { ["success"] = true, ["error_code"] = "0" };
        }

        JObject Inverterized(JObject data)
        {
            var s = Serial((string)data["serial"]);
            if (s == null) return new JObject { ["success"] = false, ["error_code"] = 1 };
            s["make"] = data["make"];
            s["model"] = data["model"];
            s["status"] = "Inverterized";
            s["askMakeAndModel"] = false;
            Keep("inverterized", data);
            return new JObject { ["success"] = true, ["error_code"] = 0 };
        }

        JObject Pushy(Req r)
        {
            List("pushy").FirstOrDefault(p => (string)p["deviceToken"] == r.Q("deviceToken"))?.Remove();
            Keep("pushy", new JObject
            {
                ["deviceToken"] = r.Q("deviceToken"), ["platform"] = r.Q("platform"), ["serialIDs"] = new JArray(r.Q("serialID").Split(','))
            });
            return new JObject { ["success"] = true };
        }

        /// <summary>A signed JWT (HS256) with the voice grant of the seed's identity; each one issued is kept.</summary>
        string VoiceToken()
        {
            var v = State["voice"];
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var jti = $"{v["apiKey"]}-{now}-{List("voiceTokens").Count() + 1}";
            var payload = new JObject
            {
                ["jti"] = jti, ["iss"] = v["apiKey"], ["sub"] = v["accountSid"], ["iat"] = now, ["exp"] = now + (long)v["ttl"],
                ["grants"] = new JObject
                {
                    ["identity"] = v["identity"],
                    ["voice"] = new JObject { ["outgoing"] = new JObject { ["application_sid"] = v["appSid"] } }
                }
            };
            var signed = B64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "."
                + B64Url(Encoding.UTF8.GetBytes(payload.ToString(Formatting.None)));
            var signature = HMACSHA256.HashData(Encoding.UTF8.GetBytes((string)v["secret"]), Encoding.UTF8.GetBytes(signed));
            Keep("voiceTokens", new JObject { ["jti"] = jti, ["identity"] = v["identity"], ["exp"] = payload["exp"] });
            return signed + "." + B64Url(signature);
        }

        // ---- pages the server hands out

        Reply PaymentPage(string id, bool status)
        {
            var q = List("quotes").FirstOrDefault(x => (string)x["headingid"] == id);
            if (q == null) return NotFound;
            if (status) return Json(new JObject { ["headingid"] = id, ["paid"] = q["paid"], ["total"] = q["total"] });
            return Html($"Quote {id} for {q["Company_Name"]}", q["items"].Select(i => $"{i["qty"]} x {i["productname"]} ({i["stsnid"]}) at {i["price"]}")
                .Concat(new[] { $"Items {q["itemtotal"]}, shipping {q["shipping"]}, tax {q["tax_percentage"]} %, total {q["total"]}", $"PO {q["ponum"]}",
                    (bool)q["paid"] ? "Paid" : "Payment pending" }));
        }

        Reply TicketPage(string id)
        {
            var t = List("tickets").FirstOrDefault(x => (string)x["id"] == id);
            if (t == null) return NotFound;
            return Html($"Service ticket {id} for compressor {t["serial"]}",
                new[] { "Opened " + t["received"] }.Concat(((JObject)t["readings"]).Properties().Select(p => $"{p.Name}: {p.Value}")));
        }

        Reply TrackingPage(string snid)
        {
            var x = List("shipments").FirstOrDefault(s => (string)s["SnID"] == snid);
            if (x == null) return NotFound;
            return Html($"Shipment {snid}", new[] { $"{x["ProductName"]}" + (x["Serial"]?.Type == JTokenType.String ? $" for compressor {x["Serial"]}" : ""),
                $"Sent {x["ItemSent"]} by {x["carrier"]}, tracking number {x["tracking"]}" });
        }

        Reply OrderPage(string route, string action, string parameters)
        {
            if (route != "product" || action != "service-parts") return NotFound;
            var id = (string)JObject.Parse(parameters)["id"];
            var s = List("serials").FirstOrDefault(x => (string)x["serial_id"] == id);
            if (s == null) return NotFound;
            return Html($"Service parts for compressor {s["serial"]}", ServiceParts(s, (string)s["max_hours"])
                .Select(p => $"{p["qty"]} x {p["productname"]} ({p["stsnid"]}, {p["spec1"]}) at {p["price"]}, due {p["date"]}"));
        }
    }
}
