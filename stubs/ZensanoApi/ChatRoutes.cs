// Stand-in for the Zensano backend: chat with the property office (history pages, sending, read marks, photos),
// the office/chatbot reply pushed through the SignalR hub about a second after each message, and the content
// moderation service (masks the seed's word list).
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.SignalR;
using static ZensanoApi.Server;

namespace ZensanoApi;

public record SendChatReq(string Message, Guid PropertyId, Guid TenantUserId, bool IsResolved, string AdditionalInformation, bool HumanInteractionRequired, Guid? TicketId, bool? RequireHumanAgent);
public record ModerationReq(string Text);

public static class ChatRoutes
{
    static bool Has(string text, string word) => Regex.IsMatch(text, $@"\b{Regex.Escape(word)}\b", RegexOptions.IgnoreCase);

    public static object Dto(Chat m, Tenancy t, Store st) => new
    {
        m.AdditionalInformation, m.AskForHumanAgent, DateCreated = m.Created, m.Id, IsSentBySystem = m.System, m.Message, m.SenderDisplayName,
        TenantChatFileEntries = m.Photos.Select(id => new { DateCreated = m.Created, Id = id, MediaVaultEntryId = id, st.Files[id].Name }),
        Ticket = t.Tickets.Find(k => k.Id == m.TicketId) is { } k ? new { DateCreated = k.Created, k.Id, k.Subject, TicketNumber = k.Number } : null,
    };

    /// <summary>The office's answer to a message: it quotes the message and, on a keyword, points to an app page.</summary>
    static Chat Reply(Store st, Resident r, Tenancy t, Chat sent, bool? requireHuman)
    {
        var text = sent.Message.Trim(); var office = $"{t.Property.Name} Office";
        var kw = st.Seed.ChatKeywords.FirstOrDefault(k => k.Words.Any(w => Has(text, w)));
        var ticket = t.Tickets.Find(k => k.Id == sent.TicketId);
        var about = ticket == null ? "" : $" about request #{ticket.Number} ({ticket.Subject})";
        string answer, page = "None"; object entity = null; bool ask = false;
        if (requireHuman == true) { answer = $"Thanks, {r.FirstName}. Someone from the {office} will answer you here shortly{about}."; }
        else if (requireHuman == false) answer = "No problem. Let me know if there is anything else I can help you with.";
        else if (kw != null)
        {
            answer = $"You wrote{about}: \"{text}\". {kw.Text}"; page = kw.Page;
            if (kw.Page == "MaintenanceNewTicket")
            {
                var cats = st.Seed.Lookups["maintenance-category"];
                var cat = cats.FirstOrDefault(x => x.Abrv.Split('-').Any(w => w.Length > 3 && Has(text, w)))
                    ?? cats.Find(x => x.Abrv == (Regex.IsMatch(text, "leak|faucet|drain|clog|toilet|water", RegexOptions.IgnoreCase) ? "plumbing" : "other"));
                entity = new { Subject = text.Length > 50 ? text[..50] : text, Details = text, Unit = t.Property.Units.Find(u => u.Id == t.UnitIds[0])?.Name, IsAllowedToEnter = true,
                    MaintenanceProblemTypes = cat.Abrv, PreferredAppointmentAbrv = st.Seed.Lookups["preferred-appointments"][0].Abrv };
            }
        }
        else { answer = $"Thanks, {r.FirstName}. I passed \"{text}\" on to the {office}{about}. Would you like to talk to someone from the office now?"; ask = true; }
        return new Chat { Id = Guid.NewGuid(), PropertyId = t.PropertyId, Message = answer, System = true, AskForHumanAgent = ask, Created = Store.Now, SenderDisplayName = office,
            AdditionalInformation = JsonSerializer.Serialize(new { PageRedirection = page, HumanAgent = false, Entity = entity }, Opts) };
    }

    public static void Map(WebApplication app, Store st)
    {
        var hub = app.Services.GetRequiredService<IHubContext<ChatHub>>();
        var g = app.MapGroup("mobile/tenant-app");
        g.MapGet("chat", (HttpContext c) => { var t = Ten(c); return Page(t.Chat, m => m.Created, c, m => Dto(m, t, st)); });
        g.MapPost("chat/message", (HttpContext c, Guid internalId, SendChatReq b) =>
        {
            var r = Me(c); var t = Ten(c, b.PropertyId == Guid.Empty ? null : b.PropertyId);
            if (string.IsNullOrWhiteSpace(b.Message)) throw new ApiError(400, "The message is empty");
            var sent = new Chat { Id = Guid.NewGuid(), PropertyId = t.PropertyId, Message = b.Message, Created = Store.Now, Read = true, SenderDisplayName = r.Name,
                TicketId = t.Tickets.Any(k => k.Id == b.TicketId) ? b.TicketId : null, AdditionalInformation = b.AdditionalInformation };
            t.Chat.Add(sent);
            var group = hub.Clients.Group(r.Id.ToString());
            _ = Task.Run(async () =>
            {
                await group.SendAsync("OnMessageSent", new { Success = true, InternalId = internalId, ShowTypingIndicator = true });
                await Task.Delay(1000);
                Chat reply;
                await st.Gate.WaitAsync();
                try { reply = Reply(st, r, t, sent, b.RequireHumanAgent); t.Chat.Add(reply); t.Counts["ChatMessageCount"] = t.Counts.GetValueOrDefault("ChatMessageCount") + 1; }
                finally { st.Gate.Release(); }
                await group.SendAsync("OnNewMessage", new { reply.Id, DateCreated = reply.Created, reply.Message, PropertyId = t.PropertyId, TenantId = r.Id,
                    reply.AdditionalInformation, reply.AskForHumanAgent, reply.SenderDisplayName });
            });
            return Results.Ok();
        });
        g.MapPut("chat/mark-as-read/{id:guid}", (HttpContext c, Guid id) =>
        {
            var m = Me(c).Tenancies.SelectMany(t => t.Chat).FirstOrDefault(x => x.Id == id) ?? throw new ApiError(404, "Message not found");
            m.Read = true; return Results.Ok();
        });
        g.MapGet("chat/photo/{id:guid}", (Guid id) => st.Files.TryGetValue(id, out var f) && f.Type.StartsWith("image/") ? Results.File(f.Bytes, f.Type) : Results.NotFound());
        g.MapPost("content-moderation", (ModerationReq b) =>
        {
            if (string.IsNullOrWhiteSpace(b?.Text)) throw new ApiError(400, "Text is required");
            var text = st.Seed.ModerationWords.Aggregate(b.Text, (s, w) => Regex.Replace(s, $@"\b{Regex.Escape(w)}\b", m => new string('*', m.Length), RegexOptions.IgnoreCase));
            return new { ResponseType = "Success", Message = text };
        });
    }
}
