// Stand-in for the Zensano backend: Instant Park - the resident's vehicles (unique licence plates), parking
// config and prices, spot availability against the property's spots, blocked days and existing passes, and
// reservations that charge the card on file and create parking passes.
using System.Globalization;
using System.Text.Json.Nodes;
using static ZensanoApi.Server;

namespace ZensanoApi;

public record VehicleReq(Guid Id, string LicensePlate, string Description);
public record ResvTimes(DateTime StartTime, DateTime EndTime, Guid PropertyId);
public record ResvReq(ResvTimes TenantInstantParkReservation, List<Guid> VehicleIds, JsonObject TenantInstantParkInvoice, decimal TotalAmount, decimal TaxAmount);
public record InvoiceReq(JsonObject TenantInstantParkInvoice, Guid TenantInstantParkReservationId);

public static class ParkingRoutes
{
    static string Plate(string s) => new((s ?? "").ToUpperInvariant().Where(char.IsLetterOrDigit).ToArray());
    static object Fail(string type, string message) => new { IsSuccess = false, ResponseType = type, Error = new { Message = message, IsUserFriendly = true } };

    public static void Map(WebApplication app, Store st)
    {
        var g = app.MapGroup("mobile/tenant-app/parking");
        var today = () => Store.Now.Date;
        object Car(Resident r, Vehicle v) => new { v.DateCreated, v.DateUpdated, v.Description, v.Id, v.LicensePlate, TenantUserId = r.Id };
        Vehicle FindCar(Resident r, Guid id) => r.Vehicles.Find(v => v.Id == id) ?? throw new ApiError(404, "Vehicle not found");
        bool Duplicate(Resident r, string plate, Guid except) => r.Vehicles.Any(v => v.Id != except && Plate(v.LicensePlate) == Plate(plate));

        g.MapGet("vehicles", (HttpContext c) => new { IsSuccess = true, Data = Me(c).Vehicles.Select(v => Car(Me(c), v)) });
        g.MapGet("vehicle/{id:guid}", (HttpContext c, Guid id) => Car(Me(c), FindCar(Me(c), id)));
        g.MapPost("vehicle", (HttpContext c, VehicleReq b) =>
        {
            var r = Me(c);
            if (Plate(b.LicensePlate).Length == 0) return Fail("Other", "The licence plate is required");
            if (Duplicate(r, b.LicensePlate, Guid.Empty)) return new { IsSuccess = false, Data = false, ResponseType = "DuplicateLicencePlate", Error = new { Message = "A vehicle with this licence plate already exists", IsUserFriendly = true } };
            r.Vehicles.Add(new Vehicle { Id = Guid.NewGuid(), LicensePlate = b.LicensePlate.Trim().ToUpperInvariant(), Description = b.Description?.Trim(), DateCreated = Store.Now, DateUpdated = Store.Now });
            return new { IsSuccess = true, Data = true };
        });
        g.MapPut("vehicle", (HttpContext c, VehicleReq b) =>
        {
            var r = Me(c); var v = FindCar(r, b.Id);
            if (Plate(b.LicensePlate).Length == 0) throw new ApiError(400, "The licence plate is required");
            if (Duplicate(r, b.LicensePlate, v.Id)) throw new ApiError(409, "A vehicle with this licence plate already exists");
            v.LicensePlate = b.LicensePlate.Trim().ToUpperInvariant(); v.Description = b.Description?.Trim(); v.DateUpdated = Store.Now;
            return true;
        });
        g.MapDelete("vehicle/{id:guid}", (HttpContext c, Guid id) => { Me(c).Vehicles.Remove(FindCar(Me(c), id)); return Results.Ok(); });

        IEnumerable<Pass> PassesAt(Property p) => st.Seed.Residents.SelectMany(r => r.Tenancies).Where(t => t.PropertyId == p.Id).SelectMany(t => t.Passes);
        List<string> FreeSpots(Property p, DateTime from, DateTime to)
        {
            var taken = PassesAt(p).Where(x => x.StartDate <= to && x.EndDate >= from).SelectMany(x => x.Spots).ToHashSet();
            return Enumerable.Range(1, p.Parking.Spots).Select(i => $"P-{i:D2}").Where(s => !taken.Contains(s)).ToList();
        }
        bool Blocked(Property p, DateTime day) => p.Parking.UnavailableDays.Contains((day - today()).Days) || FreeSpots(p, day, day).Count == 0;
        DateTime From(Property p, Pass x) => x.StartDate.AddHours(p.Parking.StartHour);
        DateTime To(Property p, Pass x) => x.EndDate.AddDays(1).AddHours(p.Parking.StartHour);
        object PassDto(Property p, Pass x, string spot = null) => new { DateCreated = x.Created, LicensePlates = string.Join(", ", x.Plates), EndTime = To(p, x), x.Id, ParkingSpots = x.Spots,
            StartTime = From(p, x), ParkingSpot = spot ?? x.Spots.FirstOrDefault(), TotalAmount = x.Total.ToString("0.00", CultureInfo.InvariantCulture),
            TaxAmount = x.Tax.ToString("0.00", CultureInfo.InvariantCulture), BaseAmount = x.Base.ToString("0.00", CultureInfo.InvariantCulture) };

        // Checks a reservation request; returns the refusal, or null with the dates, vehicles and free spots.
        (string Error, bool NoSpots, DateTime From, DateTime To, List<Vehicle> Cars, List<string> Free, Tenancy T) Check(HttpContext c, ResvReq b)
        {
            var res = b.TenantInstantParkReservation ?? throw new ApiError(400, "TenantInstantParkReservation is required");
            var t = Ten(c, res.PropertyId); var p = t.Property; var r = Me(c);
            DateTime from = DateTime.SpecifyKind(res.StartTime.Date, DateTimeKind.Utc), to = DateTime.SpecifyKind(res.EndTime.Date, DateTimeKind.Utc);
            var cars = (b.VehicleIds ?? new()).Select(id => r.Vehicles.Find(v => v.Id == id)).ToList();
            string err = !p.IsTenantAppParkingEnabled ? "Instant parking is not enabled for this property" : to < from ? "The end date is before the start date"
                : from < today() ? "The start date is in the past" : (to - from).Days + 1 > 28 ? "Reservations are limited to 28 days"
                : cars.Count == 0 ? "Choose at least one vehicle" : cars.Contains(null) ? "Unknown vehicle" : null;
            if (err != null) return (err, false, from, to, cars, null, t);
            for (var d = from; d <= to; d = d.AddDays(1))
                if (Blocked(p, d)) return ($"No parking spots are available on {d:MM/dd/yyyy}", true, from, to, cars, null, t);
            var free = FreeSpots(p, from, to);
            return (free.Count < cars.Count ? $"Only {free.Count} parking spots are free for these dates" : null, true, from, to, cars, free, t);
        }
        g.MapPost("spot-available", (HttpContext c, ResvReq b) =>
        {
            var k = Check(c, b);
            return k.Error == null || k.NoSpots ? new { IsSuccess = true, Data = k.Error == null } : (object)new { IsSuccess = false, Data = false, ResponseType = "Other", Error = new { Message = k.Error, IsUserFriendly = true } };
        });
        g.MapPost("reservation", (HttpContext c, ResvReq b) =>
        {
            var k = Check(c, b); var r = Me(c); var p = k.T.Property;
            if (k.Error != null) return Fail(k.NoSpots ? "CreatePaymentUnsuccessful" : "Other", k.Error);
            if (r.Card == null) return Fail("CardNotFound", "Please add a payment card first");
            if (new DateTime(r.Card.ExpiryYear, r.Card.ExpiryMonth, 1).AddMonths(1) <= Store.Now) return Fail("PaymentUnsuccessful", "The card on file has expired");
            var days = (k.To - k.From).Days + 1; var (bas, tax) = st.ParkingPrice(p, days);
            var pass = new Pass { Id = Guid.NewGuid(), Plates = k.Cars.Select(v => v.LicensePlate).ToList(), Spots = k.Free.Take(k.Cars.Count).ToList(), Days = days,
                StartDate = k.From, EndDate = k.To, Created = Store.Now, Base = bas, Tax = tax, Total = bas + tax };
            k.T.Passes.Add(pass);
            Console.WriteLine($"[Banquest] charged ${pass.Total:0.00} to {r.Card.Brand} ****{r.Card.Last4} for parking pass {pass.Id} ({string.Join(", ", pass.Spots)})");
            return new { IsSuccess = true, Data = pass.Spots.Select(s => new { ParkingName = s, StartTime = From(p, pass), EndTime = To(p, pass) }) };
        });
        g.MapPost("tenant-instant-park-invoice", (HttpContext c, InvoiceReq b) =>
        {
            var pass = Me(c).Tenancies.SelectMany(t => t.Passes).FirstOrDefault(x => x.Id == b.TenantInstantParkReservationId) ?? throw new ApiError(404, "Reservation not found");
            pass.Invoice = b.TenantInstantParkInvoice; return true;
        });
        g.MapGet("park-passes", (HttpContext c) => { var t = Ten(c); return t.Passes.OrderByDescending(x => x.StartDate).Select(x => PassDto(t.Property, x)); });
        g.MapGet("parking-pass-details/{id:guid}", (HttpContext c, Guid id) =>
        {
            var t = Me(c).Tenancies.FirstOrDefault(t => t.Passes.Any(x => x.Id == id));
            var pass = t?.Passes.First(x => x.Id == id);
            return pass == null ? Fail("FetchingParkingPassUnsuccessful", "Parking pass not found")
                : new { IsSuccess = true, Data = pass.Spots.Select(s => PassDto(t.Property, pass, s)) };
        });
        g.MapGet("config", (HttpContext c) =>
        {
            var p = Ten(c).Property; var pr = p.Parking.Prices;
            return p.IsTenantAppParkingEnabled ? new { IsSuccess = true, Data = new { DailyPerDay = pr["DailyPerDay"], WeeklyPerDay = pr["WeeklyPerDay"], MonthlyPerDay = pr["MonthlyPerDay"],
                BiweeklyPerDay = pr["BiweeklyPerDay"], p.Parking.StartHour, p.Parking.PropertyTax } } : Fail("Other", "Instant parking is not enabled for this property");
        });
        g.MapGet("property-setup-info", (HttpContext c) =>
        {
            var p = Ten(c).Property;
            return new { ContainsParkingSpots = p.Parking.Spots > 0, Enabled = p.IsTenantAppParkingEnabled, IsPaymentInfoSet = Me(c).Card != null };
        });
        g.MapGet("unavailable-parking-dates", (HttpContext c) =>
        {
            var p = Ten(c).Property;
            return new { IsSuccess = true, Data = Enumerable.Range(0, 60).Select(i => today().AddDays(i)).Where(d => Blocked(p, d)).Select(d => DateTime.SpecifyKind(d, DateTimeKind.Unspecified)) };
        });
    }
}
