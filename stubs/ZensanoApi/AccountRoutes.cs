// Stand-in for the Zensano backend: sign-in and account routes (verification codes, PIN register/reset/login
// with lock-out), the resident's info and profile photo, properties, system info, lookups and push counts.
using System.Text.Json;
using System.Text.Json.Nodes;
using static ZensanoApi.Server;

namespace ZensanoApi;

public record LoginReq(string Pin, string Login);
public record PinReq(string Pin, Guid VerificationId);
public record MfaReq(string MfaCode, Guid VerificationId);
public record ResendReq(Guid VerificationId, JsonElement MessageRoute);
public record TenantIdReq(Guid TenantUserId);
public record SeenReq(string TypeIds, Guid? PropertyId);

public static class AccountRoutes
{
    public static object UserInfo(Resident r, Tenancy t) => new
    {
        r.CellPhone, r.Email, r.FirstName, r.LastName, Image = r.PhotoId?.ToString(), TenantIds = r.Tenancies.Select(x => x.TenantId).ToList(),
        TenantUserId = r.Id, r.ShowServicesDisclaimer,
        TenantLastPaymentDate = t.Ledger.Where(x => x.Payment > 0).Select(x => (DateTime?)x.Date).LastOrDefault(),
    };

    public static object PropertyDto(Property p, Tenancy t) => new
    {
        p.IsTenantAppParkingEnabled, p.IsButterflyMxEnabled, p.IsRbcEventEnabled, p.Address, p.CarouselImageRoutes, p.City, p.ContactEmail,
        p.FooterImageRoute, p.Id, p.LogotypeImageRoute, p.LogoImageRoute, p.Name, p.Phone, p.PropertyGroup, p.StateCode, p.Type, p.ZipCode,
        Units = p.Units.Where(u => t.UnitIds.Contains(u.Id)).Select(u => new { u.Name }), p.TicketAppointmentDisclaimer,
        p.IsTicketAppointmentDisclaimerEnabled, p.PropertyTaxRate, p.RentCurrentDueLabel, p.RentDisclaimer, p.RentPastDueLabel,
    };

    public static void Map(WebApplication app, Store st)
    {
        var g = app.MapGroup("mobile/tenant-app");
        int max = st.Seed.MaxInvalidPinAttempts;
        Resident Find(string id) => st.ResidentById(id) ?? throw new ApiError(404, "User not found");

        g.MapGet("account/verify-tenant-data", (string lastName, string phone) =>
        {
            var digits = Store.DigitsOnly(phone);
            var r = st.Seed.Residents.Find(x => string.Equals(x.LastName, lastName?.Trim(), StringComparison.OrdinalIgnoreCase)
                && digits.Length >= 10 && Store.DigitsOnly(x.CellPhone).EndsWith(digits[^10..])) ?? throw new ApiError(404, "User not found");
            var v = st.NewVerification(r, email: false);
            return new { Active = true, r.FirstName, r.Id, InvalidLoginCount = r.FailedAttempts, r.LastName, r.Locked, MaxInvalidLoginAttempts = max,
                PhoneNumberLastDigits = Store.Last4(r.CellPhone), PhoneVerificationId = v.Id, ObfuscatedEmail = Store.Obfuscate(r.Email) };
        });
        g.MapGet("account/phone-info-account", (string tenantUserId) => Results.Json(Store.Last4(Find(tenantUserId).CellPhone)));
        g.MapGet("account/email-info-account", (string tenantUserId) => Results.Json(Store.Obfuscate(Find(tenantUserId).Email)));

        g.MapPost("account/login", (HttpContext c, LoginReq b) =>
        {
            var r = st.ResidentById(b.Login);
            object Fail(string m) => new { Active = r != null, ConsecutiveInvalidAttemptCount = r?.FailedAttempts ?? 0, ErrorMessage = m, HasError = true,
                Locked = r?.Locked ?? false, MaxConsecutiveInvalidAttempts = max, TenantUserId = r?.Id };
            if (r == null) return Fail("User not found");
            if (r.PinHash == null) return Fail("PIN is not set");
            if (r.Locked) return Fail("User is locked");
            if (Store.Hash(r, b.Pin ?? "") != r.PinHash)
            {
                r.FailedAttempts++; r.Locked = r.FailedAttempts >= max;
                return Fail(r.Locked ? "User is locked" : "Wrong PIN");
            }
            r.FailedAttempts = 0; st.Issue(c, r);
            return new { Active = true, ConsecutiveInvalidAttemptCount = 0, HasError = false, Locked = false, MaxConsecutiveInvalidAttempts = max,
                TenantUserId = r.Id, UserName = r.Id.ToString() };
        });

        IResult SetPin(HttpContext c, PinReq b, bool reset)
        {
            var v = st.GetVerification(b.VerificationId);
            if (!v.Confirmed) throw new ApiError(400, "The verification code was not confirmed");
            if (!reset && v.R.PinHash != null) throw new ApiError(409, "The user already has a PIN; reset it instead");
            if (b.Pin == null || b.Pin.Length != 4 || !b.Pin.All(char.IsDigit)) throw new ApiError(400, "The PIN must be 4 digits");
            var r = v.R; v.Used = true; r.PinHash = Store.Hash(r, b.Pin); r.Locked = false; r.FailedAttempts = 0;
            return Results.Json(new { Token = st.Issue(c, r), UserName = r.Id.ToString() }, statusCode: 201);
        }
        g.MapPost("account/register", (HttpContext c, PinReq b) => SetPin(c, b, reset: false));
        g.MapPut("account/reset-pin", (HttpContext c, PinReq b) => SetPin(c, b, reset: true));
        g.MapPost("account/reset-pin", (TenantIdReq b) =>
        {
            var r = Find(b.TenantUserId.ToString()); var v = st.NewVerification(r, email: false);
            return new { PhoneNumberLastFourDigits = Store.Last4(r.CellPhone), ValidationResult = "Valid", VerificationId = v.Id, ObfuscatedEmail = Store.Obfuscate(r.Email) };
        });
        g.MapPost("account/mfa-code-verification", (MfaReq b) =>
        {
            var v = st.GetVerification(b.VerificationId);
            var ok = v.Attempts < 5 && v.Code == b.MfaCode?.Trim();
            if (ok) v.Confirmed = true; else v.Attempts++;
            return new { ConfirmationStatus = ok ? "Success" : "Failed", TenantFirstName = v.R.FirstName, UserExists = v.R.PinHash != null };
        });
        g.MapPost("tenant/resend-code", (ResendReq b) =>
        {
            var old = st.GetVerification(b.VerificationId);
            var email = b.MessageRoute.ValueKind == JsonValueKind.Number ? b.MessageRoute.GetInt32() == 1 : string.Equals(b.MessageRoute.ToString(), "Email", StringComparison.OrdinalIgnoreCase);
            if (email && string.IsNullOrEmpty(old.R.Email)) throw new ApiError(400, "No e-mail address on file");
            old.Used = true;
            return new { VerificationId = st.NewVerification(old.R, email).Id };
        });
        g.MapGet("tenant/info", (HttpContext c) => UserInfo(Me(c), Ten(c)));

        // Profile photo
        g.MapGet("tenantfile/profilePhotoId", (HttpContext c, Guid tenantUserId) =>
            tenantUserId == Me(c).Id ? Results.Json(Me(c).PhotoId ?? Guid.Empty) : throw new ApiError(403, "Not your profile"));
        g.MapGet("tenantfile/fileById", (Guid photoId) =>
            st.Files.TryGetValue(photoId, out var f) ? Results.File(f.Bytes, f.Type, f.Name) : Results.NotFound());
        g.MapDelete("tenantfile/deletePhotoById", (HttpContext c, Guid tenantUserId) =>
        {
            var r = Me(c); if (tenantUserId != r.Id) throw new ApiError(403, "Not your profile");
            if (r.PhotoId == null) return Results.NotFound();
            st.Files.Remove(r.PhotoId.Value); r.PhotoId = null; return Results.Ok();
        });
        g.MapPost("tenantfile/link", async (HttpContext c) =>
        {
            var r = Me(c);
            if (!c.Request.HasFormContentType) throw new ApiError(400, "multipart/form-data expected");
            var form = await c.Request.ReadFormAsync();
            var model = form["model"].ToString();
            var userId = model.TrimStart().StartsWith('{') ? JsonNode.Parse(model)?["userId"]?.ToString() : model.Trim('"', ' ');
            if (!string.IsNullOrEmpty(userId) && userId != r.Id.ToString()) throw new ApiError(403, "Not your profile");
            var file = form.Files["file"] ?? throw new ApiError(400, "The \"file\" part is missing");
            using var ms = new MemoryStream(); await file.CopyToAsync(ms);
            if (ms.Length == 0) throw new ApiError(400, "The photo is empty");
            if (r.PhotoId != null) st.Files.Remove(r.PhotoId.Value);
            r.PhotoId = st.AddFile(ms.ToArray(), file.FileName, file.ContentType ?? "image/jpeg");
            return new { image = $"{Base(c)}/mobile/tenant-app/tenantfile/fileById?photoId={r.PhotoId}", tenantId = r.Id };
        });

        g.MapGet("property", (HttpContext c) => Me(c).Tenancies.Select(t => PropertyDto(t.Property, t)));

        // System: the version header route (no body; the version headers are added to every app response) and the AppCenter secret in base62.
        g.MapGet("system/update-app-header", () => Results.Ok());
        g.MapGet("system/v1/{encoded}", (string encoded) =>
        {
            var info = Store.FromBase62(encoded);
            if (!info.StartsWith("Android|") && !info.StartsWith("iOS|")) throw new ApiError(400, "Unknown client");
            return Results.Json(Store.ToBase62(st.Seed.AppCenterSecret));
        });
        g.MapGet("lookup/{name}", (string name) => st.Seed.Lookups.TryGetValue(name, out var l) ? Results.Json(l) : Results.NotFound());

        // Push notification counts per tenancy and type.
        object Count(Tenancy t, bool seen) => st.Seed.PushTypes.ToDictionary(kv => kv.Key,
            kv => (object)new { Id = kv.Value, Value = (seen ? t.SeenCounts : t.Counts).GetValueOrDefault(kv.Key) });
        g.MapGet("push-notification/count", (HttpContext c, bool seen) => Count(Ten(c), seen));
        g.MapPut("push-notification/mark-as-seen", (HttpContext c, SeenReq b) =>
        {
            var t = Ten(c, b.PropertyId);
            foreach (var id in (b.TypeIds ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var type = st.Seed.PushTypes.FirstOrDefault(kv => Guid.TryParse(id, out var g2) && kv.Value == g2).Key ?? throw new ApiError(400, $"Unknown type id {id}");
                t.SeenCounts[type] = t.SeenCounts.GetValueOrDefault(type) + t.Counts.GetValueOrDefault(type); t.Counts[type] = 0;
            }
            return Results.Ok();
        });
        g.MapPut("push-notification/toggle-event-reminder/{on:bool}", (HttpContext c, bool on) => { Me(c).EventReminder = on; return Results.Ok(); });
        g.MapGet("push-notification/event-reminder-status", (HttpContext c) => Me(c).EventReminder);
    }
}
