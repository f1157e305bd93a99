// Stand-in for the outside services the resident app talks to, served by the same server under their own
// paths: weatherapi.com (/v1/current.json), RentPayment sign-on and payment page (/rest/v1/proxysignon,
// /rentpayment/...), Freshservice (/api/v2/tickets), Banquest card tokenization (/banquest/...), ButterflyMX
// OAuth and v3 API (/bmx-account, /bmx-api) with the backend's ButterflyMX routes, and generated images.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using static ZensanoApi.Server;

namespace ZensanoApi;

/// <summary>
/// Serves imitations of several outside services under their own paths on the same server, and
/// keeps all their state in the shared Store: rent-payment sessions, Freshservice tickets,
/// tokenized cards, ButterflyMX codes, tokens, keychains and door releases. RentPayment runs as
/// sign-on, then portal page, then the pay post, each step looking up the session made by the one
/// before; a successful payment goes into the tenancy ledger and removes the session. ButterflyMX
/// runs as authorize, then token, where each code works once, then v3 calls that need the bearer
/// token issued there. Nothing leaves the server: no weather is measured, no money or card is
/// charged, no key is delivered and no door opens.
/// </summary>
public static class OutsideRoutes
{
    static string E(object s) => WebUtility.HtmlEncode(s?.ToString());
    static IResult Html(string title, string body, int status = 200) => Results.Content(
        $"<!doctype html><html><head><meta name=\"viewport\" content=\"width=device-width\"><title>{E(title)}</title></head><body style=\"font-family:sans-serif\"><h2>{E(title)}</h2>{body}</body></html>",
        "text/html", Encoding.UTF8, status);
    static IResult Xml(string xml, int status = 200) => Results.Content(xml, "application/xml", Encoding.UTF8, status);
    static string Iso(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);

    static async Task<JsonNode> ReadJson(HttpContext c)
    {
        var text = await new StreamReader(c.Request.Body).ReadToEndAsync();
        try
        {
            var n = JsonNode.Parse(text);
            return n is JsonValue v && v.TryGetValue<string>(out var inner) ? JsonNode.Parse(inner) : n; // RestSharp may send the JSON as a JSON string
        }
        catch (JsonException) { throw new ApiError(400, "The body is not valid JSON"); }
    }

    public static void Map(WebApplication app, Store st)
    {
        app.MapGet("images/{**name}", (string name) => Results.File(Store.Png(name), "image/png"));

        // ---- weatherapi.com: current weather for a city name or "lat,lon"
        app.MapGet("v1/current.json", (HttpContext c, string q, string key) =>
        {
            object Err(int code, string m) => new { error = new { code, message = m } };
            if (string.IsNullOrEmpty(key)) return Results.Json(Err(1002, "API key is invalid or not provided."), statusCode: 401);
            if (key != st.Seed.WeatherKey) return Results.Json(Err(2006, "API key provided is invalid"), statusCode: 401);
            if (string.IsNullOrWhiteSpace(q)) return Results.Json(Err(1003, "Parameter q is missing."), statusCode: 400);
            var ll = q.Split(',');
            // Coordinates pick the seeded city with the smallest squared difference in degrees,
            // and a name must match a seeded city exactly apart from case, whereas weatherapi.com
            // resolves places far beyond a fixed list.
            var city = ll.Length == 2 && double.TryParse(ll[0], CultureInfo.InvariantCulture, out var lat) && double.TryParse(ll[1], CultureInfo.InvariantCulture, out var lon)
                ? st.Seed.Cities.MinBy(x => Math.Pow(x.Lat - lat, 2) + Math.Pow(x.Lon - lon, 2))
                : st.Seed.Cities.Find(x => x.Name.Equals(q.Trim(), StringComparison.OrdinalIgnoreCase));
            if (city == null) return Results.Json(Err(1006, "No matching location found."), statusCode: 400);
            var local = Store.Now.AddHours(city.UtcOffset);
            // Readings come from a hash of the city name and its local hour, not from observation,
            // so they stay the same within an hour and can change from one hour to the next;
            // weatherapi.com reports measured weather.
            uint h = 2166136261; foreach (var ch in city.Name + local.ToString("yyyyMMddHH")) h = (h ^ ch) * 16777619;
            var tempC = Math.Round(30 - Math.Abs(city.Lat) * 0.45 + h % 100 / 10.0, 1); var feelsC = Math.Round(tempC - h / 100 % 40 / 10.0, 1);
            var (text, icon) = new[] { ("Sunny", 113), ("Partly cloudy", 116), ("Cloudy", 119), ("Patchy rain possible", 176), ("Light rain", 296) }[h / 4000 % 5];
            return Results.Json(new
            {
                location = new { name = city.Name, region = city.Region, country = city.Country, lat = city.Lat, lon = city.Lon, localtime = local.ToString("yyyy-MM-dd H:mm", CultureInfo.InvariantCulture) },
                current = new { last_updated = local.AddMinutes(-local.Minute % 15).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture), temp_c = tempC, temp_f = Math.Round(tempC * 9 / 5 + 32, 1),
                    feelslike_c = feelsC, feelslike_f = Math.Round(feelsC * 9 / 5 + 32, 1), condition = new { text, icon = $"//{c.Request.Host}/images/weather/64x64/day/{icon}.png", code = 1000 + icon } },
            });
        });

        // ---- RentPayment: proxy sign-on (Basic auth + XML entries) -> URL of a payment page that records the payment
        app.MapPost("rest/v1/proxysignon", async (HttpContext c) =>
        {
            static string ErrorXml(string m) => $"<error xmlns=\"urn:rentpayment:rest\">{WebUtility.HtmlEncode(m)}</error>";
            var auth = c.Request.Headers.Authorization.ToString();
            var cred = "";
            try { if (auth.StartsWith("Basic ")) cred = Encoding.UTF8.GetString(Convert.FromBase64String(auth[6..].Trim())); } catch (FormatException) { }
            var p = st.Seed.Properties.Find(x => $"{x.RentPaymentUsername}:{x.RentPaymentPassword}" == cred);
            if (p == null) return Xml(ErrorXml("Invalid credentials"), 401);
            Dictionary<string, string> e;
            try { e = XElement.Parse(await new StreamReader(c.Request.Body).ReadToEndAsync()).Element("entries").Elements("entry").ToDictionary(x => (string)x.Element("key"), x => (string)x.Element("value")); }
            catch (Exception ex) when (ex is System.Xml.XmlException or NullReferenceException or ArgumentException) { return Xml(ErrorXml("Malformed request"), 400); }
            if (e.GetValueOrDefault("account_id") != p.ExternalId) return Xml(ErrorXml("Unknown account"), 400);
            var (r, t) = st.Seed.Residents.SelectMany(r => r.Tenancies.Select(t => (r, t))).FirstOrDefault(x => x.t.PropertyId == p.Id && x.t.ExternalTenantId == e.GetValueOrDefault("resident_id"));
            if (t == null) return Xml(ErrorXml("Unknown resident"), 400);
            var cents = long.TryParse(e.GetValueOrDefault("payment_amount"), out var a) && a > 0 ? a : (long)(Math.Max(0, Store.Balances(t).Balance) * 100);
            var session = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16));
            st.RentSessions[session] = (r, t, cents, e.GetValueOrDefault("return_url"));
            return Xml($"<parameters><entries><entry><key>url</key><value>{WebUtility.HtmlEncode($"{Base(c)}/rentpayment/portal/{session}")}</value></entry></entries></parameters>");
        });
        app.MapGet("rentpayment/portal/{session}", (string session) =>
        {
            if (!st.RentSessions.TryGetValue(session, out var s)) return Html("RentPayment", "<p>This payment session has expired.</p>", 404);
            return Html("RentPayment", $"<p>{E(s.T.Property.Name)} - {E(s.R.Name)} (resident {E(s.T.ExternalTenantId)})</p><p>Balance: ${Store.Balances(s.T).Balance:0.00}</p>" +
                $"<form method=\"post\" action=\"/rentpayment/portal/{session}/pay\"><label>Amount $<input name=\"amount\" value=\"{s.Cents / 100m:0.00}\"></label> <button>Pay</button></form>" +
                $"<p><a href=\"{E(s.ReturnUrl)}\">Cancel</a></p>");
        });
        app.MapPost("rentpayment/portal/{session}/pay", async (HttpContext c, string session) =>
        {
            if (!st.RentSessions.TryGetValue(session, out var s)) return Html("RentPayment", "<p>This payment session has expired.</p>", 404);
            var form = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null;
            if (!decimal.TryParse(form?["amount"], NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) || amount <= 0 || amount > 100000)
                return Html("RentPayment", "<p>Please enter a valid amount.</p>", 400);
            var confirmation = $"RP{Random.Shared.Next(100000, 999999)}";
            // The payment goes straight into the tenancy ledger with a random confirmation number
            // and no money is moved, unlike the real RentPayment page.
            s.T.Ledger.Add(new Txn { Date = Store.Now, ChargeCode = "PMT", Description = "Online payment - RentPayment", Payment = amount, CheckNumber = confirmation });
            s.T.Ledger.Sort((x, y) => x.Date.CompareTo(y.Date)); st.RentSessions.Remove(session);
            Console.WriteLine($"[RentPayment] {s.R.Name} paid ${amount:0.00} to {s.T.Property.Name} (confirmation {confirmation})");
            return string.IsNullOrEmpty(s.ReturnUrl) ? Html("RentPayment", $"<p>Paid ${amount:0.00}. Confirmation {confirmation}.</p>")
                : Results.Redirect($"{s.ReturnUrl}{(s.ReturnUrl.Contains('?') ? '&' : '?')}status=success&amount={amount:0.00}&confirmation={confirmation}");
        });
        app.MapGet("rentportal.example/{**rest}", (HttpContext c) =>
            Html("Rent payment", c.Request.Query.Count > 0 ? $"<p>Payment {E(c.Request.Query["status"])}: ${E(c.Request.Query["amount"])}</p>" : "<p>Payment cancelled.</p>"));

        // ---- Freshservice: create a helpdesk ticket
        app.MapPost("api/v2/tickets", async (HttpContext c) =>
        {
            var auth = c.Request.Headers.Authorization.ToString();
            // Any non-empty Basic credential is accepted here, while Freshservice checks it as an
            // API key.
            if (!auth.StartsWith("Basic ") || auth[6..].Trim().Length == 0) return Results.Json(new { code = "access_denied", message = "You are not authorized to perform this action." }, statusCode: 401);
            JsonObject b;
            try { b = JsonNode.Parse(await new StreamReader(c.Request.Body).ReadToEndAsync()) as JsonObject; } catch (JsonException) { b = null; }
            if (b == null) return Results.Json(new { description = "Validation failed", errors = new[] { new { field = "body", message = "The request body is not valid JSON", code = "invalid_json" } } }, statusCode: 400);
            var bad = new[] { "description", "subject", "email", "priority", "status" }.Where(f => string.IsNullOrWhiteSpace(b[f]?.ToString()) || (f == "email" && !b[f].ToString().Contains('@'))).ToList();
            if (bad.Count > 0) return Results.Json(new { description = "Validation failed", errors = bad.Select(f => new { field = f, message = "It should be a valid value", code = "missing_field" }) }, statusCode: 400);
            var ticket = new JsonObject { ["id"] = st.FreshTickets.Count + 1, ["subject"] = b["subject"].ToString(), ["description"] = b["description"].ToString(), ["email"] = b["email"].ToString(),
                ["priority"] = b["priority"].DeepClone(), ["status"] = b["status"].DeepClone(), ["group_id"] = b["group_id"]?.DeepClone(), ["created_at"] = Iso(Store.Now), ["updated_at"] = Iso(Store.Now) };
            st.FreshTickets.Add(ticket);
            Console.WriteLine($"[Freshservice] ticket #{ticket["id"]}: {ticket["subject"]} ({ticket["email"]})");
            return Results.Json(new { ticket }, statusCode: 201);
        });

        // ---- Banquest card tokenization page (opened in the app's WebView) -> redirect carrying encodedCardDetails
        IResult CardForm(string propertyId, string error, int status = 200) => Html("Add a payment card",
            (error == null ? "" : $"<p style=\"color:red\">{E(error)}</p>") +
            $"<form method=\"post\" action=\"/banquest/tokenize\"><input type=\"hidden\" name=\"PropertyId\" value=\"{E(propertyId)}\">" +
            "<p><input name=\"name\" placeholder=\"Name on card\"></p><p><input name=\"number\" placeholder=\"Card number\" inputmode=\"numeric\"></p>" +
            "<p><input name=\"month\" placeholder=\"MM\" size=\"2\"> / <input name=\"year\" placeholder=\"YYYY\" size=\"4\"> <input name=\"cvv\" placeholder=\"CVV\" size=\"4\"></p><button>Save card</button></form>", status);
        app.MapGet("mobile/tenant-app/banquest/payment/card-tokenization", (HttpContext c) => CardForm(c.Request.Query["PropertyId"], null));
        app.MapPost("banquest/tokenize", async (HttpContext c) =>
        {
            var f = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null;
            string number = f?["number"], pid = f?["PropertyId"];
            int.TryParse(f?["month"], out var month); int.TryParse(f?["year"], out var year); if (year is > 0 and < 100) year += 2000;
            var error = !Store.Luhn(number) ? "The card number is not valid" : month is < 1 or > 12 || year < 2000 ? "The expiry date is not valid"
                : new DateTime(year, month, 1).AddMonths(1) <= Store.Now ? "The card has expired" : !(f?["cvv"].ToString() is { Length: 3 or 4 } cvv && cvv.All(char.IsDigit)) ? "The CVV is not valid" : null;
            if (error != null) return CardForm(pid, error, 400);
            var digits = Store.DigitsOnly(number);
            var card = new Card { Last4 = digits[^4..], Brand = Store.Brand(digits), Holder = f["name"], ExpiryMonth = month, ExpiryYear = year };
            st.TokenizedCards.Add(card);
            // The token is a fresh GUID that is not stored with the card, so unlike a Banquest
            // token it cannot be used to charge the card later.
            var json = JsonSerializer.Serialize(new { card.Last4, card.ExpiryMonth, card.ExpiryYear, CardholderName = card.Holder, CardType = card.Brand, Token = Guid.NewGuid().ToString("N") });
            return Results.Redirect($"{Base(c)}/paymentsite.example/card-saved?encodedCardDetails={Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(json)))}");
        });
        app.MapGet("paymentsite.example/{**rest}", () => Html("Card saved", "<p>Your card was saved.</p>"));

        // ---- ButterflyMX: the backend's part (mobile/tenant-app/butterflymx)
        var g = app.MapGroup("mobile/tenant-app/butterflymx");
        g.MapGet("authentication-url-parameters", (HttpContext c) => Ten(c).Property.IsButterflyMxEnabled
            ? Results.Json(new { AccountUrl = $"{Base(c)}/bmx-account", ApiUrl = $"{Base(c)}/bmx-api/", st.Seed.Bmx.ClientId, ReturnUrl = $"{Base(c)}/bmx-return/zensano.com/", st.Seed.Bmx.Secret })
            : throw new ApiError(403, "ButterflyMX is not enabled for this property"));
        g.MapGet("keychain/{keychainId}", (string keychainId) => st.KeychainDetails.TryGetValue(keychainId, out var d) ? Results.Json(d) : Results.NotFound());
        g.MapPost("keychain-details", async (HttpContext c) =>
        {
            var b = await ReadJson(c);
            var id = b?["data"]?["id"]?.ToString() ?? throw new ApiError(400, "data.id is required");
            st.KeychainDetails[id] = new JsonArray((b["included"] as JsonArray ?? new JsonArray()).Select(k => k?["attributes"]).Where(a => a != null).Select(a => (JsonNode)new JsonObject
            {
                ["Email"] = a["email"]?.ToString(), ["InstructionsUrl"] = a["instructions_url"]?.ToString(), ["Pin"] = a["pin"]?.ToString(),
                ["QrCodeImageUrl"] = a["qr_code_image_url"]?.ToString(), ["SmsNumber"] = a["sms_number"]?.ToString(),
            }).ToArray());
            return true;
        });

        // ---- ButterflyMX account: OAuth authorize (the BMX user linked to the seed stands for the one who signs in) and token
        IResult Authorize(string client_id, string redirect_uri, string response_type)
        {
            if (client_id != st.Seed.Bmx.ClientId || response_type != "code" || string.IsNullOrEmpty(redirect_uri))
                return Results.Json(new { error = "invalid_request", error_description = "Unknown client, redirect_uri or response_type" }, statusCode: 400);
            var code = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(12)).ToLowerInvariant();
            // A code is issued at once for the first seeded ButterflyMX user with no sign-in page,
            // whereas ButterflyMX makes the person sign in and approve before redirecting.
            st.BmxCodes[code] = (st.Seed.Bmx.Users[0], redirect_uri, Store.Now.AddMinutes(10));
            return Results.Redirect($"{redirect_uri}{(redirect_uri.Contains('?') ? '&' : '?')}code={code}");
        }
        app.MapGet("bmx-account/oauth/authorize", Authorize);
        app.MapGet("bmx-accountoauth/authorize", Authorize);
        app.MapPost("bmx-account/oauth/token", async (HttpContext c) =>
        {
            var f = c.Request.HasFormContentType ? (await c.Request.ReadFormAsync()).ToDictionary(x => x.Key, x => x.Value.ToString())
                : (await ReadJson(c) as JsonObject)?.ToDictionary(x => x.Key, x => x.Value?.ToString()) ?? new();
            if (f.GetValueOrDefault("grant_type") != "authorization_code") return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
            if (f.GetValueOrDefault("client_id") != st.Seed.Bmx.ClientId || f.GetValueOrDefault("client_secret") != st.Seed.Bmx.Secret)
                return Results.Json(new { error = "invalid_client" }, statusCode: 401);
            var code = f.GetValueOrDefault("code") ?? "";
            if (!st.BmxCodes.Remove(code, out var k) || k.Expires < Store.Now || (f.GetValueOrDefault("redirect_uri") is { } ru && ru != k.Redirect))
                return Results.Json(new { error = "invalid_grant", error_description = "The authorization code is invalid, expired or was issued to another redirect URI" }, statusCode: 401);
            var token = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            st.BmxTokens[token] = (k.U, Store.Now.AddHours(2));
            return Results.Json(new { access_token = token, token_type = "Bearer", expires_in = 7200, created_at = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), scope = "public" });
        });

        // ---- ButterflyMX v3 API (Authorization: Bearer <access_token>)
        BmxUser U(HttpContext c)
        {
            var h = c.Request.Headers.Authorization.ToString();
            return h.StartsWith("Bearer ") && st.BmxTokens.TryGetValue(h[7..].Trim(), out var s) && s.Expires > Store.Now ? s.U : throw new ApiError(401, "Invalid or expired access token");
        }
        Resident Owner(BmxUser u) => st.Seed.Residents.Find(r => r.Id == u.ResidentId);
        object KeychainData(Keychain k) => new
        {
            id = k.Id, type = "keychains",
            attributes = new { name = k.Name, kind = k.Kind, starts_at = Iso(k.StartsAt), ends_at = Iso(k.EndsAt), start_date = k.StartsAt.ToString("yyyy-MM-dd"), end_date = k.EndsAt.ToString("yyyy-MM-dd"),
                time_from = k.TimeFrom, time_to = k.TimeTo, weekdays = k.Weekdays, allow_unit_access = "false" },
            relationships = new { virtual_keys = new { data = k.Keys.Select(v => new { id = v.Id, type = "virtual_keys" }) } },
        };
        object KeyIncluded(HttpContext c, Keychain k, VKey v) => new
        {
            id = v.Id.ToString(), type = "virtual_keys",
            attributes = new { name = k.Name, email = v.Recipient.Contains('@') ? v.Recipient : null, sms_number = v.Recipient.Contains('@') ? null : v.Recipient, pin = v.Pin,
                qr_code_image_url = $"{Base(c)}/images/bmx-qr-{v.Id}.png", instructions_url = $"{Base(c)}/bmx-api/keys/{v.Id}/instructions", sent_at = Iso(v.SentAt),
                one_time_key_used = "false", synced_with_remote_lock = "false", weekdays = k.Weekdays },
        };
        var api = app.MapGroup("bmx-api/v3");
        api.MapGet("me", (HttpContext c) =>
        {
            var u = U(c); var r = Owner(u);
            var data = new { id = u.Id, type = "users", attributes = new { contact_preference = "app", email = r.Email, first_name = r.FirstName, last_name = r.LastName, name = r.Name,
                phone_number = r.CellPhone, sms_phone_number = r.CellPhone, sip_username = $"sip_{u.Id}", medium_url = $"{Base(c)}/images/bmx-user-{u.Id}.png", thumb_url = $"{Base(c)}/images/bmx-user-{u.Id}-thumb.png" },
                relationships = new { tenants = new { data = u.Tenants.Select(t => new { id = t.Id, type = "tenants" }) } } };
            if (!c.Request.Query.ContainsKey("include")) return Results.Json(new { data });
            var included = u.Tenants.SelectMany(t => new object[] { new { id = t.Id, type = "tenants", attributes = new { unit_id = t.UnitId },
                    relationships = new { unit = new { data = new { id = t.UnitId, type = "units" } }, devices = new { data = t.Devices.Select(d => new { id = d.Id, type = d.Type }) } } },
                new { id = t.UnitId, type = "units", attributes = new { label = t.UnitLabel } } }
                .Concat(t.Devices.Select(d => (object)new { id = d.Id, type = d.Type, attributes = new { name = d.Name } })));
            return Results.Json(new { data, included });
        });
        api.MapGet("devices", (HttpContext c) => new { data = U(c).Tenants.SelectMany(t => t.Devices.Select(d => new { id = d.Id, type = d.Type, unit_id = t.UnitId, attributes = new { name = d.Name } })) });
        api.MapGet("keychains", (HttpContext c) => new { data = U(c).Keychains.Select(KeychainData) });
        async Task<IResult> Create(HttpContext c, string kind)
        {
            var u = U(c); var d = (await ReadJson(c))?["data"]; var a = d?["attributes"];
            IResult Bad(string m) => Results.Json(new { errors = new[] { new { detail = m } } }, statusCode: 422);
            var tenant = u.Tenants.Find(t => t.Id == d?["relationships"]?["tenant"]?["data"]?["id"]?.ToString());
            if (tenant == null || a == null) return Bad("tenant must exist");
            var recipients = (a["recipients"] as JsonArray)?.Select(x => x?.ToString()?.Trim()).Where(x => !string.IsNullOrEmpty(x)).ToList() ?? new();
            if (recipients.Count == 0) return Bad("recipients can't be blank");
            var k = new Keychain { Id = (st.NextBmxId++).ToString(), Kind = kind, TenantId = tenant.Id, Name = a["name"]?.ToString() ?? (kind == "one_time" ? "One-Time Key" : "Recurring Key"), Recipients = recipients };
            const DateTimeStyles utc = DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal;
            if (kind == "one_time")
            {
                if (!DateTime.TryParse(a["starts_at"]?.ToString(), CultureInfo.InvariantCulture, utc, out k.StartsAt) || !DateTime.TryParse(a["ends_at"]?.ToString(), CultureInfo.InvariantCulture, utc, out k.EndsAt))
                    return Bad("starts_at and ends_at must be dates");
                if (k.EndsAt <= k.StartsAt || k.EndsAt <= Store.Now) return Bad("ends_at must be after starts_at and in the future");
            }
            else
            {
                k.Weekdays = (a["weekdays"] as JsonArray)?.Select(x => x?.ToString()).ToList() ?? new();
                if (!DateTime.TryParse(a["start_date"]?.ToString(), CultureInfo.InvariantCulture, utc, out k.StartsAt) || !DateTime.TryParse(a["end_date"]?.ToString(), CultureInfo.InvariantCulture, utc, out k.EndsAt) || k.EndsAt < k.StartsAt)
                    return Bad("start_date and end_date must be dates, end_date not before start_date");
                k.TimeFrom = a["time_from"]?.ToString(); k.TimeTo = a["time_to"]?.ToString();
                if (!TimeSpan.TryParse(k.TimeFrom, out var tf) || !TimeSpan.TryParse(k.TimeTo, out var tt) || tt <= tf) return Bad("time_from and time_to must be HH:mm, time_to after time_from");
                if (k.Weekdays.Count == 0 || k.Weekdays.Except(new[] { "mon", "tue", "wed", "thu", "fri", "sat", "sun" }).Any()) return Bad("weekdays must be some of mon..sun");
            }
            foreach (var rc in recipients)
            {
                // Keys are only written to the console, while ButterflyMX delivers them to the
                // recipients by email or SMS.
                var v = new VKey { Id = st.NextBmxId++, Recipient = rc, Pin = Store.Digits6(), SentAt = Store.Now }; k.Keys.Add(v);
                Console.WriteLine($"[ButterflyMX] virtual key \"{k.Name}\" sent to {rc}: PIN {v.Pin}");
            }
            u.Keychains.Add(k);
            return Results.Json(new { data = KeychainData(k), included = k.Keys.Select(v => KeyIncluded(c, k, v)) }, statusCode: 201);
        }
        api.MapPost("keychains/one_time", (Delegate)((HttpContext c) => Create(c, "one_time")));
        api.MapPost("keychains/recurring", (Delegate)((HttpContext c) => Create(c, "recurring")));
        api.MapDelete("keychains/{id}", (HttpContext c, string id) => U(c).Keychains.RemoveAll(k => k.Id == id) > 0 ? Results.NoContent() : Results.NotFound());
        api.MapPost("me/open_door", async (HttpContext c) =>
        {
            var u = U(c); var rel = (await ReadJson(c))?["data"]?["relationships"];
            string panel = rel?["panel"]?["data"]?["id"]?.ToString(), unit = rel?["unit"]?["data"]?["id"]?.ToString();
            var t = u.Tenants.Find(t => t.Devices.Any(d => d.Id == panel) && (unit == null || t.UnitId == unit));
            if (t == null) return Results.Json(new { errors = new[] { new { detail = "The device is not one of this tenant's devices" } } }, statusCode: 422);
            // Opening a door only records a release for the door_releases list; no panel is
            // signalled.
            var release = new Release { Id = (st.NextBmxId++).ToString(), Name = Owner(u).Name, Type = "app", DeviceId = panel, Created = Store.Now };
            u.DoorReleases.Add(release);
            Console.WriteLine($"[ButterflyMX] {release.Name} opened \"{t.Devices.Find(d => d.Id == panel).Name}\"");
            return Results.Json(new { data = new { id = release.Id, type = "door_releases", attributes = new { CreatedAt = release.Created, Guid = Guid.NewGuid().ToString() } } });
        });
        api.MapGet("me/door_releases", (HttpContext c) =>
        {
            var u = U(c);
            return new { data = u.DoorReleases.OrderByDescending(x => x.Created).Select(x => new { id = x.Id, type = "door_releases",
                attributes = new { name = x.Name, door_release_type = x.Type, created_at = x.Created, thumbnail_url = $"{Base(c)}/images/bmx-release-{x.Id}-thumb.png", medium_url = $"{Base(c)}/images/bmx-release-{x.Id}.png" },
                relationships = new { device = new { data = new { type = u.Tenants.SelectMany(t => t.Devices).FirstOrDefault(d => d.Id == x.DeviceId)?.Type, id = x.DeviceId } } } }) };
        });
        app.MapGet("bmx-api/keys/{id:int}/instructions", (int id) =>
            st.Seed.Bmx.Users.SelectMany(u => u.Keychains).SelectMany(k => k.Keys.Select(v => (k, v))).FirstOrDefault(x => x.v.Id == id) is var (k, v) && v != null
                ? Html(k.Name, $"<p>Enter PIN <b>{E(v.Pin)}</b> on the building keypad, valid {Iso(k.StartsAt)} to {Iso(k.EndsAt)}.</p>") : Html("Virtual key", "<p>Unknown key.</p>", 404));
        app.MapGet("bmx-return/{**rest}", (HttpContext c) => Html("ButterflyMX", $"<p>Signed in to ButterflyMX{(c.Request.Query.ContainsKey("code") ? "" : " failed")}.</p>"));
    }
}
