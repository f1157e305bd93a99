// Stand-in for the Zensano backend (and the outside services it serves): the in-memory state, loaded from
// seed.json at start (dates in the seed are offsets from today), plus tokens, verification codes and small
// helpers (PDF and PNG files made on the fly, base62, Luhn). One Store per server; requests run one at a time.
using System.Buffers.Binary;
using System.IO.Compression;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ZensanoApi;

public class ApiError(int status, string message) : Exception(message) { public int Status = status; }

public class Lookup { public Guid? Id; public string Abrv, Name, ImageName; public int? DisplayGridPosition, SortOrder; }
public class Unit { public Guid Id; public string Name; }
public class ParkPrice { public string Name; public decimal Price; public Guid TenantInstantParkPriceTypeId; }
public class Parking { public int Spots, StartHour; public decimal PropertyTax; public List<int> UnavailableDays = new(); public Dictionary<string, ParkPrice> Prices; }
public class Guest { public Guid Id; public string FirstName, LastName, Email; public bool IsMinor, IsResident; }
public class Attendance { public Guid Resident; public bool Participating = true; public List<Guest> Guests = new(); }
public class Event
{
    public Guid Id; public string Name, EventLocation, Description; public double Days, Hours; public int StartHour, OtherAttendees;
    public int? AttendeesLimit, GuestsAllowed, MinimumAge; public bool AdultsOnly; public List<Attendance> Attendance = new();
    public DateTime Start, End, Created, Updated;
}
public class Ad { public Guid Id; public string Link, AdImageRoute; }
public class Property
{
    public Guid Id; public string Name, Address, City, StateCode, ZipCode, Type, Phone, ContactEmail, ExternalId, CommunityType;
    public string RentPaymentUsername, RentPaymentPassword, LogoImageRoute, LogotypeImageRoute, FooterImageRoute;
    public string RentCurrentDueLabel, RentPastDueLabel, RentDisclaimer, TicketAppointmentDisclaimer;
    public bool IsTenantAppParkingEnabled, IsButterflyMxEnabled, IsRbcEventEnabled, IsTicketAppointmentDisclaimerEnabled;
    public decimal PropertyTaxRate; public List<string> CarouselImageRoutes; public JsonObject PropertyGroup;
    public List<Unit> Units = new(); public Parking Parking; public List<Event> Events = new(); public List<JsonObject> Services = new(); public List<Ad> Ads = new();
}
public class Doc { public Guid Id; public string FileName, FileExtension, Text; public double DaysAgo; public DateTime Created; public bool Read; public byte[] Bytes; }
public class Extra { public int MonthsAgo, Day; public string ChargeCode, Description; public decimal Amount; }
public class RentCfg { public decimal Monthly; public int Months, UnpaidMonths; public List<Extra> Extras = new(); }
public class Txn { public DateTime Date; public string ChargeCode, Description, CheckNumber; public decimal Charge, Payment; }
public class LeaseCfg { public string LeaseID, AccountNumber; public int StartDaysAgo, TermMonths; public decimal Security; public bool RenewalAccepted; public List<Doc> Documents = new(); }
public class Log { public Guid Id; public string Key; public double DaysAgo; public double? ArgDays; public DateTime Created; public DateTime? Arg; }
public class Ticket
{
    public Guid Id, UnitId; public Guid? AppointmentId; public int Number; public string Subject, Complaint, Category, Status;
    public double DaysAgo; public double? AppointmentDays; public bool HasPermissionToEnter, Seen; public List<Log> Logs = new();
    public List<Guid> Files = new(); public DateTime Created, Updated; public DateTime? Appointment;
}
public class Note { public Guid Id; public string Subject, Message; public double DaysAgo; public DateTime Created; public List<Doc> Attachments = new(); }
public class Chat
{
    public Guid Id, PropertyId; public Guid? TicketId; public string Message, Photo, SenderDisplayName, AdditionalInformation;
    public double DaysAgo; public bool System, AskForHumanAgent, Read; public DateTime Created; public List<Guid> Photos = new();
}
public class Pass
{
    public Guid Id; public List<string> Plates = new(), Spots = new(); public double StartDays; public int Days;
    public DateTime StartDate, EndDate, Created; public decimal Base, Tax, Total; public JsonNode Invoice;
}
public class Vehicle { public Guid Id; public string LicensePlate, Description; public DateTime DateCreated, DateUpdated; }
public class Card { public string Last4, Brand, Holder; public int ExpiryMonth, ExpiryYear; }
public class Tenancy
{
    public Guid PropertyId, TenantId; public string ExternalTenantId; public List<Guid> UnitIds = new(); public RentCfg Rent; public LeaseCfg Lease;
    public List<Ticket> Tickets = new(); public List<Note> Notifications = new(); public List<Chat> Chat = new(); public List<Pass> Passes = new();
    public Dictionary<string, int> Counts = new(), SeenCounts = new(); public List<Txn> Ledger = new(); public Property Property;
}
public class Resident
{
    public Guid Id; public string FirstName, LastName, CellPhone, Email, Pin, PinHash; public bool ShowServicesDisclaimer, EventReminder, Locked;
    public int FailedAttempts; public List<Vehicle> Vehicles = new(); public List<Doc> Documents = new(); public List<Tenancy> Tenancies = new();
    public Card Card; public Guid? PhotoId; public Dictionary<Guid, DateTime> EventsSeen = new();
    public string Name => $"{FirstName} {LastName}";
}
public class Device { public string Id, Type, Name; }
public class BmxTenant { public string Id, UnitId, UnitLabel; public List<Device> Devices = new(); }
public class VKey { public int Id; public string Recipient, Pin; public DateTime SentAt; }
public class Keychain
{
    public string Id, Name, Kind, TimeFrom, TimeTo, TenantId; public double StartDays, EndDays; public DateTime StartsAt, EndsAt;
    public List<string> Weekdays = new(), Recipients = new(); public List<VKey> Keys = new();
}
public class Release { public string Id, Name, Type, DeviceId; public double HoursAgo; public DateTime Created; }
public class BmxUser { public string Id; public Guid ResidentId; public List<BmxTenant> Tenants = new(); public List<Keychain> Keychains = new(); public List<Release> DoorReleases = new(); }
public class Bmx { public string ClientId, Secret; public List<BmxUser> Users = new(); }
public class Keyword { public List<string> Words = new(); public string Page, Text; }
public class City { public string Name, Region, Country; public double Lat, Lon; public int UtcOffset; }
public class Seed
{
    public string AppCenterSecret, WeatherKey; public int MaxInvalidPinAttempts = 5; public double TokenMinutes = 30; public bool UnderMaintenance; public AppRelease App = new(); public Dictionary<string, Guid> PushTypes;
    public Dictionary<string, List<Lookup>> Lookups; public List<Property> Properties; public List<Resident> Residents; public Bmx Bmx;
    public List<string> ModerationWords; public List<Keyword> ChatKeywords; public List<City> Cities;
}
/// <summary>The app version on the stores; the backend announces it in X-Resident-App-Version* headers and the app compares it with its own.</summary>
public class AppRelease { public string Version = "1.0.0-1", Subject, Message, UpdateLink; }
public class Verification { public Guid Id; public Resident R; public string Code; public bool Confirmed, Used; public int Attempts; public DateTime Expires; }
public record FileEntry(byte[] Bytes, string Name, string Type);

public class Store
{
    public readonly SemaphoreSlim Gate = new(1, 1);
    public readonly Seed Seed;
    public bool UnderMaintenance; // while set, the app's routes answer 503
    public readonly Dictionary<string, (Resident R, DateTime Expires)> Tokens = new();
    public readonly Dictionary<Guid, Verification> Verifications = new();
    public readonly Dictionary<Guid, FileEntry> Files = new();
    public readonly List<Card> TokenizedCards = new();
    public readonly Dictionary<string, (Resident R, Tenancy T, long Cents, string ReturnUrl)> RentSessions = new();
    public readonly Dictionary<string, (BmxUser U, string Redirect, DateTime Expires)> BmxCodes = new();
    public readonly Dictionary<string, (BmxUser U, DateTime Expires)> BmxTokens = new();
    public readonly Dictionary<string, JsonArray> KeychainDetails = new();
    public readonly List<JsonNode> FreshTickets = new();
    public int NextTicket, NextBmxId = 9000;
    public static DateTime Now => DateTime.UtcNow;

    public Store(string seedPath, JsonSerializerOptions json)
    {
        Seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), json);
        UnderMaintenance = Seed.UnderMaintenance;
        var now = Now; var today = now.Date;
        foreach (var p in Seed.Properties)
        {
            foreach (var e in p.Events)
            {
                if (e.Id == Guid.Empty) e.Id = Guid.NewGuid();
                e.Start = today.AddDays(e.Days).AddHours(e.StartHour); e.End = e.Start.AddHours(e.Hours); e.Created = e.Updated = now.AddDays(-1);
                foreach (var g in e.Attendance.SelectMany(a => a.Guests)) if (g.Id == Guid.Empty) g.Id = Guid.NewGuid();
            }
            foreach (var a in p.Ads) { a.Id = Guid.NewGuid(); }
        }
        foreach (var r in Seed.Residents)
        {
            if (r.Pin != null) r.PinHash = Hash(r, r.Pin);
            foreach (var v in r.Vehicles) { v.Id = Guid.NewGuid(); v.DateCreated = v.DateUpdated = now.AddDays(-30); }
            foreach (var d in r.Documents) InitDoc(d, now);
            foreach (var t in r.Tenancies)
            {
                t.Property = Seed.Properties.First(p => p.Id == t.PropertyId);
                foreach (var d in t.Lease.Documents) InitDoc(d, now);
                foreach (var k in t.Counts.Keys.ToList()) t.SeenCounts[k] = 0;
                BuildLedger(t, today);
                foreach (var tk in t.Tickets)
                {
                    tk.Id = Guid.NewGuid(); tk.Created = tk.Updated = now.AddDays(-tk.DaysAgo); tk.UnitId = t.UnitIds[0];
                    if (tk.AppointmentDays != null) tk.Appointment = today.AddDays(tk.AppointmentDays.Value).AddHours(14);
                    foreach (var l in tk.Logs) { l.Id = Guid.NewGuid(); l.Created = now.AddDays(-l.DaysAgo); if (l.ArgDays != null) l.Arg = today.AddDays(l.ArgDays.Value).AddHours(14); tk.Updated = l.Created > tk.Updated ? l.Created : tk.Updated; }
                    NextTicket = Math.Max(NextTicket, tk.Number);
                }
                foreach (var n in t.Notifications) { n.Id = Guid.NewGuid(); n.Created = now.AddDays(-n.DaysAgo); foreach (var d in n.Attachments) InitDoc(d, now); }
                foreach (var c in t.Chat)
                {
                    c.Id = Guid.NewGuid(); c.Created = now.AddDays(-c.DaysAgo); c.PropertyId = t.PropertyId; c.Read = true;
                    c.SenderDisplayName = c.System ? $"{t.Property.Name} Office" : r.Name;
                    if (c.Photo != null) c.Photos.Add(AddFile(Png(c.Photo, 64), c.Photo + ".png", "image/png"));
                }
                foreach (var s in t.Passes)
                {
                    s.Id = Guid.NewGuid(); s.StartDate = today.AddDays(s.StartDays); s.EndDate = s.StartDate.AddDays(s.Days - 1); s.Created = s.StartDate.AddDays(-1);
                    (s.Base, s.Tax) = ParkingPrice(t.Property, s.Days); s.Total = s.Base + s.Tax;
                }
            }
        }
        foreach (var u in Seed.Bmx.Users)
        {
            foreach (var k in u.Keychains)
            {
                k.Id = (NextBmxId++).ToString(); k.TenantId = u.Tenants[0].Id; k.StartsAt = today.AddDays(k.StartDays); k.EndsAt = today.AddDays(k.EndDays);
                foreach (var rc in k.Recipients) k.Keys.Add(new VKey { Id = NextBmxId++, Recipient = rc, Pin = Digits6(), SentAt = k.StartsAt });
            }
            foreach (var d in u.DoorReleases) { d.Id = (NextBmxId++).ToString(); d.Created = now.AddHours(-d.HoursAgo); }
        }
    }

    void InitDoc(Doc d, DateTime now) { d.Id = Guid.NewGuid(); d.Created = now.AddDays(-d.DaysAgo); d.Bytes = Pdf(d.Text ?? d.FileName); }

    static void BuildLedger(Tenancy t, DateTime today)
    {
        var month = new DateTime(today.Year, today.Month, 1, 12, 0, 0, DateTimeKind.Utc);
        for (int m = t.Rent.Months - 1; m >= 0; m--)
        {
            var start = month.AddMonths(-m);
            t.Ledger.Add(new Txn { Date = start, ChargeCode = "RENT", Description = "Rent", Charge = t.Rent.Monthly });
            if (m >= t.Rent.UnpaidMonths)
            {
                var paid = start.AddDays(2); if (paid.Date > today) paid = today.AddHours(12);
                t.Ledger.Add(new Txn { Date = paid, ChargeCode = "PMT", Description = "Payment - thank you", Payment = t.Rent.Monthly, CheckNumber = $"ACH{start:yyMM}{t.ExternalTenantId}" });
            }
        }
        foreach (var x in t.Rent.Extras)
            t.Ledger.Add(new Txn { Date = month.AddMonths(-x.MonthsAgo).AddDays(x.Day - 1), ChargeCode = x.ChargeCode, Description = x.Description, Charge = x.Amount });
        t.Ledger.Sort((a, b) => a.Date.CompareTo(b.Date));
    }

    // ---- look-ups used by many routes
    public Resident ResidentById(string id) => Guid.TryParse(id, out var g) ? Seed.Residents.Find(r => r.Id == g) : null;
    public Resident ResidentByToken(string token)
    {
        if (token == null || !Tokens.TryGetValue(token, out var s)) return null;
        if (s.Expires < Now) { Tokens.Remove(token); return null; }
        return s.R;
    }
    public DateTime Slide(string token) { var s = Tokens[token]; var exp = Now.AddMinutes(Seed.TokenMinutes); Tokens[token] = (s.R, exp); return exp; }
    public string Issue(HttpContext c, Resident r)
    {
        var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).Replace('+', '-').Replace('/', '_').TrimEnd('=');
        Tokens[token] = (r, Now); SetSessionHeaders(c, token);
        return token;
    }
    public void SetSessionHeaders(HttpContext c, string token)
    {
        c.Response.Headers["X-Set-Authorization"] = token;
        c.Response.Headers["X-Token-Expires"] = Slide(token).ToString("O");
    }
    public static string Hash(Resident r, string pin) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes($"{r.Id}:{pin}")));

    /// <summary>
    /// Unlike a backend that delivers the code by SMS or e-mail, this stub only writes the code and
    /// the verification id to the console.
    /// </summary>
    public Verification NewVerification(Resident r, bool email)
    {
        var v = new Verification { Id = Guid.NewGuid(), R = r, Code = Digits6(), Expires = Now.AddMinutes(15) };
        Verifications[v.Id] = v;
        Console.WriteLine(email
            ? $"[E-MAIL to {r.Email}] Your Zensano verification code is {v.Code} (verification {v.Id})"
            : $"[SMS to {r.CellPhone}] Your Zensano verification code is {v.Code} (verification {v.Id})");
        return v;
    }
    public Verification GetVerification(Guid id) =>
        Verifications.TryGetValue(id, out var v) && v.Expires > Now && !v.Used ? v : throw new ApiError(404, "Verification not found or expired");

    public Guid AddFile(byte[] bytes, string name, string type) { var id = Guid.NewGuid(); Files[id] = new FileEntry(bytes, name, type); return id; }

    public (decimal Base, decimal Tax) ParkingPrice(Property p, int days)
    {
        var tier = days < 7 ? "DailyPerDay" : days < 14 ? "WeeklyPerDay" : "BiweeklyPerDay";
        var b = p.Parking.Prices[tier].Price * days;
        return (b, Math.Round(b * p.Parking.PropertyTax, 2, MidpointRounding.AwayFromZero));
    }
    public static (decimal Balance, decimal CurrentDue, decimal PastDue) Balances(Tenancy t)
    {
        var balance = t.Ledger.Sum(x => x.Charge - x.Payment);
        var thisMonth = t.Ledger.Where(x => x.Date.Year == Now.Year && x.Date.Month == Now.Month).Sum(x => x.Charge);
        var current = balance <= 0 ? balance : Math.Min(balance, thisMonth);
        return (balance, current, Math.Max(0, balance - Math.Max(0, current)));
    }

    // ---- small helpers
    public static string Digits6() => RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
    public static string DigitsOnly(string s) => new((s ?? "").Where(char.IsDigit).ToArray());
    public static string Last4(string phone) { var d = DigitsOnly(phone); return d.Length >= 4 ? d[^4..] : d; }
    public static string Obfuscate(string email)
    {
        if (string.IsNullOrEmpty(email) || !email.Contains('@')) return "";
        var at = email.IndexOf('@'); return email[0] + "***" + email[at..];
    }
    public static bool Luhn(string number)
    {
        var d = DigitsOnly(number); if (d.Length < 12 || d.Length > 19 || d.Length != (number ?? "").Count(ch => !char.IsWhiteSpace(ch) && ch != '-')) return false;
        int sum = 0; for (int i = 0; i < d.Length; i++) { int n = d[d.Length - 1 - i] - '0'; if (i % 2 == 1) { n *= 2; if (n > 9) n -= 9; } sum += n; }
        return sum % 10 == 0;
    }
    public static string Brand(string d) =>
        d.StartsWith('4') ? "Visa" : d.StartsWith("34") || d.StartsWith("37") ? "AmericanExpress" :
        (d.Length >= 2 && int.Parse(d[..2]) is >= 51 and <= 55) || (d.Length >= 4 && int.Parse(d[..4]) is >= 2221 and <= 2720) ? "MasterCard" :
        d.StartsWith("6011") || d.StartsWith("65") ? "Discover" : d.StartsWith("35") ? "Jcb" : d.StartsWith("36") || d.StartsWith("38") || d.StartsWith("30") ? "DinersClub" :
        d.StartsWith("62") ? "UnionPay" : d.StartsWith("50") || d.StartsWith("6") ? "Maestro" : "Visa";

    const string B62 = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
    public static string ToBase62(string s)
    {
        var n = new BigInteger(Encoding.UTF8.GetBytes(s), isUnsigned: true, isBigEndian: true); var sb = new StringBuilder();
        while (n > 0) { sb.Insert(0, B62[(int)(n % 62)]); n /= 62; }
        return sb.ToString();
    }
    public static string FromBase62(string s)
    {
        var n = BigInteger.Zero;
        foreach (var ch in s) { var i = B62.IndexOf(ch); if (i < 0) throw new ApiError(400, $"'{ch}' is not a base62 digit"); n = n * 62 + i; }
        return n.IsZero ? "" : Encoding.UTF8.GetString(n.ToByteArray(isUnsigned: true, isBigEndian: true));
    }

    public static byte[] Pdf(string text)
    {
        var t = new string(text.Where(ch => ch < 128).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        var content = $"BT /F1 14 Tf 60 740 Td ({t}) Tj ET";
        string[] objs = { "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
            $"<< /Length {content.Length} >>\nstream\n{content}\nendstream", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" };
        var sb = new StringBuilder("%PDF-1.4\n"); var offsets = new List<int>();
        for (int i = 0; i < objs.Length; i++) { offsets.Add(sb.Length); sb.Append($"{i + 1} 0 obj\n{objs[i]}\nendobj\n"); }
        var xref = sb.Length; sb.Append($"xref\n0 {objs.Length + 1}\n0000000000 65535 f \n");
        foreach (var o in offsets) sb.Append($"{o:D10} 00000 n \n");
        sb.Append($"trailer\n<< /Size {objs.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(sb.ToString());
    }

    /// <summary>A small solid-colour PNG whose colour comes from the name, so each image route looks different.</summary>
    public static byte[] Png(string name, int size = 32)
    {
        uint h = 2166136261; foreach (var b in Encoding.UTF8.GetBytes(name)) h = (h ^ b) * 16777619;
        var raw = new byte[size * (size * 3 + 1)];
        for (int y = 0; y < size; y++) for (int x = 0; x < size; x++) { int o = y * (size * 3 + 1) + 1 + x * 3; raw[o] = (byte)h; raw[o + 1] = (byte)(h >> 8); raw[o + 2] = (byte)(h >> 16); }
        var z = new MemoryStream(); using (var d = new ZLibStream(z, CompressionLevel.Optimal, true)) d.Write(raw);
        var png = new MemoryStream(); png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        void Chunk(string type, byte[] data)
        {
            var buf = new byte[4]; BinaryPrimitives.WriteInt32BigEndian(buf, data.Length); png.Write(buf);
            var td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray(); png.Write(td);
            uint c = 0xFFFFFFFF; foreach (var b in td) { c ^= b; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
            BinaryPrimitives.WriteUInt32BigEndian(buf, ~c); png.Write(buf);
        }
        var ihdr = new byte[13]; BinaryPrimitives.WriteInt32BigEndian(ihdr, size); BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), size); ihdr[8] = 8; ihdr[9] = 2;
        Chunk("IHDR", ihdr); Chunk("IDAT", z.ToArray()); Chunk("IEND", Array.Empty<byte>());
        return png.ToArray();
    }
}
