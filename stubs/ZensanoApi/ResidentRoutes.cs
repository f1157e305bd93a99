// Stand-in for the Zensano backend: the resident's own data - maintenance tickets (multipart create, logs,
// seen marks), lease and documents, notifications, events with attendance, rent ledger and balances,
// store & services with ads, and the Banquest card on file.
using System.Globalization;
using System.Text.Json;
using Microsoft.AspNetCore.SignalR;
using static ZensanoApi.Server;

namespace ZensanoApi;

public record TicketReq(string Subject, string Complaint, string CategoryName, bool HasPermissionToEnter, Guid? UnitId, Guid? TenantAppPreferredAppointmentId, Guid? TenantAppTicketCategoryId);
public record EventReq(Guid Id, bool IsParticipating, List<Guest> EventGuests);
public record AdsReq(List<Guid> PropertyIds, bool IsTenantApp);
public record CardReq(string CardholderName, string Number, string ExpirationMonth, string ExpirationYear, string CVV, int ExpiryMonth, int ExpiryYear, string Last4);

public static class ResidentRoutes
{
    static string Slug(string s) => new(s.ToLowerInvariant().Select(ch => char.IsLetterOrDigit(ch) ? ch : '-').ToArray());

    /// <summary>Stores a notification for the resident and pushes it to the resident's hub connections.</summary>
    public static void Notify(IHubContext<ChatHub> hub, Resident r, Tenancy t, string subject, string message)
    {
        var n = new Note { Id = Guid.NewGuid(), Subject = subject, Message = message, Created = Store.Now };
        t.Notifications.Add(n); t.Counts["TenantNotificationCount"] = t.Counts.GetValueOrDefault("TenantNotificationCount") + 1;
        _ = hub.Clients.Group(r.Id.ToString()).SendAsync("OnNewNotification", new { Attachments = new object[0], DateCreated = n.Created, n.Id, n.Message, PropertyId = t.PropertyId, n.Subject, TenantId = r.Id });
    }

    public static void Map(WebApplication app, Store st)
    {
        var hub = app.Services.GetRequiredService<IHubContext<ChatHub>>();
        var lookups = st.Seed.Lookups;
        Guid StatusId(string abrv) => lookups["maintenance-ticket-status"].First(s => s.Abrv == abrv).Id.Value;
        string UnitName(Tenancy t, Guid id) => t.Property.Units.Find(u => u.Id == id)?.Name;
        (Ticket, Tenancy) FindTicket(Resident r, Guid id) => r.Tenancies.SelectMany(t => t.Tickets.Select(k => (k, t))).FirstOrDefault(x => x.k.Id == id) is var f && f.k != null ? f : throw new ApiError(404, "Ticket not found");
        object Short(Ticket k, Tenancy t) => new { AppointmentDate = k.Appointment, AppointmentIsSet = k.Appointment != null && k.Status == "Open", k.Complaint, DateCreated = k.Created,
            DateUpdated = k.Updated, k.Id, StatusId = StatusId(k.Status), k.Subject, TicketNumber = k.Number, UnitName = UnitName(t, k.UnitId) };
        object Full(Ticket k, Tenancy t) => new { CategoryAbrv = k.Category, CategoryName = lookups["maintenance-category"].Find(x => x.Abrv == k.Category)?.Name, k.Complaint,
            DateCreated = k.Created, DateUpdated = k.Updated, k.Id, IsSuccess = true, StatusId = StatusId(k.Status), k.Subject, TicketFileEntryIds = k.Files, TicketNumber = k.Number, UnitName = UnitName(t, k.UnitId) };

        var g = app.MapGroup("mobile/tenant-app");
        g.MapGet("ticket/preferred-appointments", () => lookups["preferred-appointments"]);
        g.MapGet("ticket/unit", (HttpContext c) => { var t = Ten(c); return t.UnitIds.Select(id => new { Id = id, Abrv = UnitName(t, id), Name = UnitName(t, id) }); });
        g.MapGet("ticket", (HttpContext c, bool? open) =>
        {
            var t = Ten(c);
            var list = t.Tickets.Where(k => open == null || (k.Status == "Open") == open).OrderByDescending(k => k.Created).Take(Int(c, "PageSize", 15)).ToList();
            return new { Item = list.Select(k => Short(k, t)), Page = 1, RecordsPerPage = list.Count, TotalRecords = t.Tickets.Count };
        });
        g.MapGet("ticket/{id:guid}", (HttpContext c, Guid id) => { var (k, t) = FindTicket(Me(c), id); return Full(k, t); });
        g.MapGet("ticket/log/{id:guid}", (HttpContext c, Guid id) =>
        {
            var (k, _) = FindTicket(Me(c), id);
            double.TryParse(c.Request.Headers["X-Client-Offset"], CultureInfo.InvariantCulture, out var offset);
            return k.Logs.OrderBy(l => l.Created).Select(l => new { DateCreated = l.Created, DateUpdated = l.Created, l.Id, Messages = new[] { new { l.Key,
                Arguments = l.Arg == null ? null : new[] { l.Arg.Value.AddMinutes(offset).ToString("MM/dd/yyyy h:mm tt", CultureInfo.InvariantCulture) } } } });
        });
        g.MapPut("ticket/seen/{id:guid}", (HttpContext c, Guid id) => { FindTicket(Me(c), id).Item1.Seen = true; return Results.Ok(); });
        g.MapPost("ticket", async (HttpContext c) =>
        {
            var r = Me(c); var t = Ten(c);
            if (!c.Request.HasFormContentType) throw new ApiError(400, "multipart/form-data expected");
            var form = await c.Request.ReadFormAsync();
            var m = JsonSerializer.Deserialize<TicketReq>(form["model"].ToString() is { Length: > 0 } s ? s : throw new ApiError(400, "The \"model\" part is missing"), Opts);
            var category = lookups["maintenance-category"].Find(x => x.Id == m.TenantAppTicketCategoryId);
            var error = string.IsNullOrWhiteSpace(m.Subject) ? "The subject is required"
                : m.Subject.Trim().Length > 50 ? "The subject is longer than 50 characters"
                : category == null ? "Unknown maintenance category"
                : m.UnitId != null && !t.UnitIds.Contains(m.UnitId.Value) ? "Unknown unit"
                : m.TenantAppPreferredAppointmentId != null && !lookups["preferred-appointments"].Any(a => a.Id == m.TenantAppPreferredAppointmentId) ? "Unknown preferred appointment"
                : t.Tickets.Count(k => k.Created > Store.Now.AddHours(-2)) >= 3 ? "You can submit only 3 maintenance requests within 2 hours" : null;
            // The app reads the outcome from the body (TicketDto.IsSuccess/Error), so refusals are 200 too.
            if (error != null) return Results.Json(new { IsSuccess = false, Error = error });
            var k = new Ticket { Id = Guid.NewGuid(), Number = ++st.NextTicket, Subject = m.Subject.Trim(), Complaint = m.Complaint?.Trim(), Category = category.Abrv, Status = "Open",
                UnitId = m.UnitId ?? t.UnitIds[0], AppointmentId = m.TenantAppPreferredAppointmentId, HasPermissionToEnter = m.HasPermissionToEnter, Created = Store.Now, Updated = Store.Now };
            foreach (var f in form.Files.GetFiles("file"))
            {
                using var ms = new MemoryStream(); await f.CopyToAsync(ms);
                k.Files.Add(st.AddFile(ms.ToArray(), f.FileName, f.ContentType));
            }
            k.Logs.Add(new Log { Id = Guid.NewGuid(), Key = "AwaitingNextStep", Created = Store.Now });
            t.Tickets.Add(k);
            Notify(hub, r, t, $"Maintenance request #{k.Number} received", $"We received your request \"{k.Subject}\" and will get back to you soon.");
            return Results.Json(Full(k, t));
        });

        // Documents (mobile/tenant-app/document) and lease (tenant/mobile/lease)
        Doc FindDoc(IEnumerable<Doc> docs, Guid id) => docs.FirstOrDefault(d => d.Id == id) ?? throw new ApiError(404, "Document not found");
        g.MapGet("document", (HttpContext c) => Page(Me(c).Documents, d => d.Created, c, d => new { DateCreated = d.Created, DateUpdated = d.Created, d.FileExtension, d.FileName, d.Id,
            MediaVaultEntryId = d.Id, NumberOfPages = 1, TenantDocumentType = 0 }));
        g.MapGet("document/stream/{id:guid}", (HttpContext c, Guid id) => Results.File(FindDoc(Me(c).Documents, id).Bytes, "application/pdf"));

        var lg = app.MapGroup("tenant/mobile/lease");
        IEnumerable<Doc> LeaseDocs(Resident r) => r.Tenancies.SelectMany(t => t.Lease.Documents);
        object Lease(Resident r, Tenancy t)
        {
            var start = Store.Now.Date.AddDays(-t.Lease.StartDaysAgo);
            return new { t.Lease.AccountNumber, EndDate = start.AddMonths(t.Lease.TermMonths).AddDays(-1).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), t.Lease.LeaseID,
                LeaseTerm = $"{t.Lease.TermMonths} months", OccupyDate = start.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), PropertyName = t.Property.Name, t.Lease.Security,
                StartDate = start.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), TenantName = r.Name, t.Lease.RenewalAccepted };
        }
        Tenancy ByLease(Resident r, string leaseId) => r.Tenancies.Find(t => t.Lease.LeaseID == leaseId) ?? throw new ApiError(404, "Lease not found");
        // The resident's active leases, at every property (details and documents are found by lease id across them too).
        lg.MapGet("active-leases", (HttpContext c) => new { Item = Me(c).Tenancies.Select(t => Lease(Me(c), t)), Page = 1, RecordsPerPage = Me(c).Tenancies.Count, TotalRecords = Me(c).Tenancies.Count });
        lg.MapGet("active-lease/details/{userId:guid}/{leaseId}", (HttpContext c, Guid userId, string leaseId) =>
            userId == Me(c).Id ? Lease(Me(c), ByLease(Me(c), leaseId)) : throw new ApiError(403, "Not your lease"));
        lg.MapGet("lease-document", (HttpContext c, Guid id) => Results.File(FindDoc(LeaseDocs(Me(c)), id).Bytes, "application/pdf"));
        lg.MapGet("active-documents", (HttpContext c, string externalLeaseId) =>
        {
            var docs = ByLease(Me(c), externalLeaseId).Lease.Documents;
            return new { Item = docs.OrderByDescending(d => d.Created).Select(d => new { DateCreated = d.Created, d.FileExtension, d.FileName, d.Id, IsReadByUser = d.Read }),
                Page = 1, RecordsPerPage = docs.Count, TotalRecords = docs.Count };
        });
        lg.MapPut("mark-as-read/{id:guid}", (HttpContext c, Guid id) => { FindDoc(LeaseDocs(Me(c)), id).Read = true; return Results.Ok(); });

        // Notifications (tenant/mobile/notification)
        var ng = app.MapGroup("tenant/mobile/notification");
        ng.MapGet("", (HttpContext c) => Page(Ten(c).Notifications, n => n.Created, c, n => new { Attachments = n.Attachments.Select(a => new { a.FileExtension, a.FileName, a.Id }),
            DateCreated = n.Created, DateUpdated = n.Created, n.Id, n.Message, n.Subject }));
        ng.MapGet("attachment/{id:guid}", (HttpContext c, Guid id) =>
            Results.File(FindDoc(Me(c).Tenancies.SelectMany(t => t.Notifications).SelectMany(n => n.Attachments), id).Bytes, "application/pdf"));

        // Events
        Attendance Mine(Event e, Resident r) => e.Attendance.Find(a => a.Resident == r.Id);
        int Registered(Event e) => e.OtherAttendees + e.Attendance.Sum(a => (a.Participating ? 1 : 0) + a.Guests.Count);
        object EventDto(Event e, Property p, Resident r) => new { e.Id, e.Name, StartDate = e.Start, EndDate = e.End, DateUpdated = e.Updated, PropertyName = p.Name, e.EventLocation,
            e.GuestsAllowed, AttendeesRegistered = Registered(e), e.AttendeesLimit, e.AdultsOnly, e.MinimumAge, EventImage = $"images/event-{Slug(e.Name)}.png",
            Thumbnail = $"images/event-{Slug(e.Name)}-thumb.png", e.Description, IsParticipating = Mine(e, r)?.Participating == true,
            EventGuests = Mine(e, r)?.Guests ?? new List<Guest>(), ContainsChanges = false };
        (Event, Property) FindEvent(Resident r, Guid id) => r.Tenancies.SelectMany(t => t.Property.Events.Select(e => (e, t.Property))).FirstOrDefault(x => x.e.Id == id) is var f && f.e != null
            ? f : throw new ApiError(404, "Event not found");
        g.MapGet("event/details/{id:guid}", (HttpContext c, Guid id) => { var (e, p) = FindEvent(Me(c), id); return EventDto(e, p, Me(c)); });
        g.MapGet("event/new-event-exists", (HttpContext c) =>
        {
            var t = Ten(c); var seen = Me(c).EventsSeen.GetValueOrDefault(t.PropertyId);
            return t.Property.Events.Any(e => e.End >= Store.Now && e.Updated > seen);
        });
        g.MapGet("event/{propertyId:guid}/{type}", (HttpContext c, Guid propertyId, string type) =>
        {
            var r = Me(c); var t = Ten(c, propertyId); var now = Store.Now;
            var events = type.ToLowerInvariant() switch
            {
                "upcoming" => t.Property.Events.Where(e => e.End >= now).OrderBy(e => e.Start),
                "past" => t.Property.Events.Where(e => e.End < now).OrderByDescending(e => e.Start),
                "attending" => t.Property.Events.Where(e => e.End >= now && Mine(e, r) != null).OrderBy(e => e.Start),
                "all" => t.Property.Events.OrderBy(e => e.Start),
                _ => throw new ApiError(400, $"Unknown event type {type}; expected All, Upcoming, Past or Attending"),
            };
            if (type.Equals("upcoming", StringComparison.OrdinalIgnoreCase)) r.EventsSeen[t.PropertyId] = now;
            int page = Int(c, "PageNumber", 0), size = Int(c, "PageSize", 15); // the app counts its pages from 0
            return new { Records = events.Skip(page * size).Take(size).Select(e => EventDto(e, t.Property, r)).ToList(), TotalRecordCount = events.Count() };
        });
        g.MapPut("event/update", (HttpContext c, EventReq b) =>
        {
            var r = Me(c); var (e, _) = FindEvent(r, b.Id); var mine = Mine(e, r);
            var guests = b.EventGuests ?? new List<Guest>();
            if (e.End < Store.Now || (e.GuestsAllowed != null && guests.Count > e.GuestsAllowed)) return false;
            var total = Registered(e) - (mine == null ? 0 : (mine.Participating ? 1 : 0) + mine.Guests.Count) + (b.IsParticipating ? 1 : 0) + guests.Count;
            if (e.AttendeesLimit > 0 && total > e.AttendeesLimit && total > Registered(e)) return false;
            foreach (var x in guests) if (x.Id == Guid.Empty) x.Id = Guid.NewGuid();
            e.Attendance.Remove(mine);
            if (b.IsParticipating || guests.Count > 0) e.Attendance.Add(new Attendance { Resident = r.Id, Participating = b.IsParticipating, Guests = guests });
            e.Updated = Store.Now;
            return true;
        });

        // Rent
        g.MapGet("rent/transactions", (HttpContext c, string startDate, string sort) =>
        {
            var r = Me(c); var t = Ten(c); decimal bal = 0, tc = 0, tp = 0;
            var from = DateTime.TryParse(startDate, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var d) ? d : DateTime.MinValue;
            var rows = t.Ledger.OrderBy(x => x.Date).Select(x => { bal += x.Charge - x.Payment; tc += x.Charge; tp += x.Payment;
                return (x.Date, Row: (object)new { Balance = bal, x.Charge, x.ChargeCode, ChargeCodeDescription = x.Description, x.CheckNumber, x.Date, x.Description, r.Name, x.Payment, TotalCharge = tc, TotalPayment = tp }); })
                .ToList().Where(x => x.Date >= from).ToList();
            if (sort == null || !sort.EndsWith("|asc", StringComparison.OrdinalIgnoreCase)) rows.Reverse();
            var size = Int(c, "PageSize", 100);
            return new { Item = rows.Take(size).Select(x => x.Row), Page = 1, RecordsPerPage = size, TotalRecords = rows.Count };
        });
        g.MapGet("rent/balances", (HttpContext c) => { var b = Store.Balances(Ten(c)); return new { b.CurrentDue, b.PastDue }; });
        g.MapGet("rent/info", (HttpContext c) =>
        {
            var r = Me(c); var t = Ten(c); var b = Store.Balances(t);
            return new { AmountDue = b.Balance, AmountToPay = Math.Max(0, b.Balance), t.Property.CommunityType, r.FirstName, IsSuccess = true, r.LastName, PropertyExternalId = t.Property.ExternalId,
                t.Property.RentPaymentPassword, t.Property.RentPaymentUsername, ReturnUrl = $"{Base(c)}/rentportal.example/return", TenantExternalId = t.ExternalTenantId };
        });

        // Store & services
        app.MapGet("tenant-app/service", (HttpContext c) =>
        {
            var p = Ten(c).Property;
            return new { Item = p.Services.Select(s => { var n = s.DeepClone().AsObject(); n["PropertyId"] = p.Id; n["PropertyName"] = p.Name; return n; }) };
        });
        app.MapGet("tenant-app/service/disable-disclaimer", (HttpContext c) => { Me(c).ShowServicesDisclaimer = false; return AccountRoutes.UserInfo(Me(c), Ten(c)); });
        app.MapPost("tenant-app/ads/grid", (HttpContext c, AdsReq b) =>
        {
            var props = Me(c).Tenancies.Select(t => t.Property).Where(p => b.PropertyIds == null || b.PropertyIds.Contains(p.Id));
            return new { Item = props.SelectMany(p => p.Ads.Select(a => new { FileEntryId = a.Id, a.Id, IsActive = true, a.Link, PropertyIds = new[] { p.Id },
                PropertyAds = new[] { new { Property = new { p.Id, p.Name } } }, a.AdImageRoute })) };
        });
        app.MapGet("tenant-app/ads/file/{id:guid}", (HttpContext c, Guid id) =>
            Me(c).Tenancies.SelectMany(t => t.Property.Ads).FirstOrDefault(a => a.Id == id) is { } a ? Results.File(Store.Png(a.AdImageRoute), "image/png") : Results.NotFound());

        // Card on file (Banquest); the card comes from the tokenization page (OutsideRoutes) or a full number.
        object PayFail(string type, string message) => new { IsSuccess = false, Data = false, ResponseType = type, Error = new { Message = message, IsUserFriendly = true } };
        g.MapGet("banquest/payment/card", (HttpContext c) => Me(c).Card is { } k
            ? Results.Json(new { CardExpiryMonth = k.ExpiryMonth, CardExpiryYear = k.ExpiryYear, CardLastFour = k.Last4, LastDigits = k.Last4, CardNumber = "************" + k.Last4,
                Type = k.Brand, TypeName = k.Brand, TypeId = k.Brand, IsDefault = true })
            : Results.Json(PayFail("CardNotFound", "No card on file"), statusCode: 404));
        g.MapPost("banquest/payment/card", (HttpContext c, CardReq b) =>
        {
            Card k;
            if (!string.IsNullOrWhiteSpace(b.Number))
            {
                if (!Store.Luhn(b.Number)) return PayFail("CreatePaymentMethodUnsuccessful", "The card number is not valid");
                var digits = Store.DigitsOnly(b.Number);
                k = new Card { Last4 = digits[^4..], Brand = Store.Brand(digits), Holder = b.CardholderName, ExpiryMonth = int.TryParse(b.ExpirationMonth, out var mm) ? mm : 0,
                    ExpiryYear = int.TryParse(b.ExpirationYear, out var yy) ? yy : 0 };
            }
            else k = st.TokenizedCards.LastOrDefault(x => x.Last4 == b.Last4 && x.ExpiryMonth == b.ExpiryMonth && x.ExpiryYear % 100 == b.ExpiryYear % 100);
            if (k == null) return PayFail("MissingPaymentInformation", "This card was not entered on the card page");
            if (k.ExpiryYear < 100) k.ExpiryYear += 2000;
            if (k.ExpiryMonth is < 1 or > 12 || new DateTime(k.ExpiryYear, k.ExpiryMonth, 1).AddMonths(1) <= Store.Now) return PayFail("UpdatePaymentMethodUnsuccessful", "The card has expired");
            Me(c).Card = k;
            return new { IsSuccess = true, Data = true };
        });
        g.MapDelete("banquest/payment/card", (HttpContext c) => { var r = Me(c); if (r.Card == null) return Results.NotFound(); r.Card = null; return Results.Ok(); });
    }
}
