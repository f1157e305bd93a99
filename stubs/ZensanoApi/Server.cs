// Stand-in for the Zensano backend and the outside services the resident app calls (ButterflyMX, weatherapi,
// RentPayment sign-on, Freshservice, Banquest card tokenization, content moderation, the chat SignalR hub).
// Here: builds the minimal-API app, its JSON settings, the session-token middleware and the chat hub.
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.SignalR;

namespace ZensanoApi;

public static class Server
{
    static readonly string[] AppPrefixes = { "/mobile/tenant-app/", "/tenant/mobile/", "/tenant-app/" };
    // Routes the app calls before sign-in (skipDefaultToken or no token yet) or opens as plain URLs.
    static readonly string[] PublicPrefixes = { "/mobile/tenant-app/account/", "/mobile/tenant-app/tenant/resend-code", "/mobile/tenant-app/system/",
        "/mobile/tenant-app/banquest/payment/card-tokenization", "/mobile/tenant-app/tenantfile/filebyid", "/mobile/tenant-app/chat/photo/" };

    public static readonly JsonSerializerOptions Opts = Json(new JsonSerializerOptions());

    public static JsonSerializerOptions Json(JsonSerializerOptions o)
    {
        o.PropertyNamingPolicy = null; o.PropertyNameCaseInsensitive = true; o.IncludeFields = true;
        o.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull; o.NumberHandling = JsonNumberHandling.AllowReadingFromString;
        o.Converters.Add(new JsonStringEnumConverter());
        return o;
    }

    public static WebApplication Build(string[] args)
    {
        var b = WebApplication.CreateBuilder(args);
        b.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        b.Services.ConfigureHttpJsonOptions(o => Json(o.SerializerOptions));
        b.Services.AddSignalR().AddJsonProtocol(o => Json(o.PayloadSerializerOptions));
        var seedPath = b.Configuration["Seed"] ?? new[] { Path.Combine(AppContext.BaseDirectory, "seed.json"), Path.Combine(b.Environment.ContentRootPath, "seed.json") }.First(File.Exists);
        var st = new Store(seedPath, Opts);
        b.Services.AddSingleton(st);

        var app = b.Build();
        app.Use(async (c, next) =>
        {
            var path = c.Request.Path.Value ?? "";
            if (path.StartsWith("/hubs/"))
            {
                await st.Gate.WaitAsync();
                try { c.Items["me"] = st.ResidentByToken(Token(c) ?? c.Request.Query["access_token"]); } finally { st.Gate.Release(); }
                if (c.Items["me"] == null) { c.Response.StatusCode = 401; return; }
                await next(); return;
            }
            await st.Gate.WaitAsync();
            try
            {
                if (AppPrefixes.Any(p => path.StartsWith(p, StringComparison.OrdinalIgnoreCase)))
                {
                    if (st.UnderMaintenance) throw new ApiError(503, "The service is under maintenance");
                    var a = st.Seed.App;
                    c.Response.Headers["X-Resident-App-Version"] = a.Version; c.Response.Headers["X-Resident-App-Version-Subject"] = a.Subject;
                    c.Response.Headers["X-Resident-App-Version-Message"] = a.Message; c.Response.Headers["X-Resident-App-Version-Update-Link"] = a.UpdateLink;
                    var token = Token(c); var me = st.ResidentByToken(token);
                    if (me != null) { c.Items["me"] = me; st.SetSessionHeaders(c, token); }
                    else if (!PublicPrefixes.Any(p => path.StartsWith(p, StringComparison.OrdinalIgnoreCase)))
                        throw new ApiError(401, token == null ? "Authorization required" : "Session expired or invalid");
                }
                await next();
            }
            catch (Exception e) when (e is ApiError or BadHttpRequestException or JsonException && !c.Response.HasStarted)
            {
                c.Response.StatusCode = e is ApiError a ? a.Status : 400;
                await c.Response.WriteAsJsonAsync(new { Message = e.Message }, Opts);
            }
            finally { st.Gate.Release(); }
        });
        app.MapHub<ChatHub>("/hubs/chat");
        AccountRoutes.Map(app, st);
        ResidentRoutes.Map(app, st);
        ParkingRoutes.Map(app, st);
        ChatRoutes.Map(app, st);
        OutsideRoutes.Map(app, st);
        return app;
    }

    /// <summary>The token of "Authorization: TenantBearer x" (the app) or "Bearer x" (the SignalR client).</summary>
    static string Token(HttpContext c)
    {
        var h = c.Request.Headers.Authorization.ToString().Split(',').Last().Trim();
        var sp = h.IndexOf(' ');
        return sp > 0 && h[..sp] is "TenantBearer" or "Bearer" ? h[(sp + 1)..].Trim() : null;
    }

    public static Resident Me(HttpContext c) => (Resident)c.Items["me"];
    public static string Base(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}";

    /// <summary>The resident's tenancy at the PropertyId of the query (the app appends the current property), else the first.</summary>
    public static Tenancy Ten(HttpContext c, Guid? propertyId = null)
    {
        var r = Me(c);
        if (propertyId == null && Guid.TryParse(c.Request.Query["PropertyId"], out var q)) propertyId = q;
        if (propertyId == null || propertyId == Guid.Empty) return r.Tenancies[0];
        return r.Tenancies.Find(t => t.PropertyId == propertyId) ?? throw new ApiError(403, "The property is not one of the resident's properties");
    }

    public static int Int(HttpContext c, string name, int fallback) => int.TryParse(c.Request.Query[name], out var v) && v > 0 ? v : fallback;

    /// <summary>Page 1 holds the newest pageSize items; the items of a page keep ascending DateCreated order.</summary>
    public static object Page<T>(IEnumerable<T> items, Func<T, DateTime> date, HttpContext c, Func<T, object> map)
    {
        var all = items.OrderByDescending(date).ToList();
        int page = Int(c, "PageNumber", Int(c, "Page", 1)), size = Int(c, "PageSize", Int(c, "Rpp", 15));
        var slice = all.Skip((page - 1) * size).Take(size).OrderBy(date).Select(map).ToList();
        return new { Item = slice, Page = page, RecordsPerPage = size, TotalRecords = all.Count };
    }
}

/// <summary>Chat hub: each connection joins the group of its resident (group name = tenant user id).</summary>
public class ChatHub : Hub
{
    public override async Task OnConnectedAsync()
    {
        if (Context.GetHttpContext()?.Items["me"] is not Resident r) { Context.Abort(); return; }
        await Groups.AddToGroupAsync(Context.ConnectionId, r.Id.ToString());
        await base.OnConnectedAsync();
    }
}
