/*
 * Drives the resident's chat screen on a phone, with Maria signed up unless Daniel is noted. It
 * covers message paging, sending and the office's reply, attaching a request, moderation,
 * notification attachments and chatbot links to other screens. The helpers read the view model's
 * messages newest first and copy them in a retry loop, since the app may add messages while they
 * are read. Backend state is seeded and checked through InBackend, which runs a function on the
 * store and returns its value.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;
using Zensano.Tenant.Tests.Harness;
using ZensanoApi;
using static Zensano.Tenant.Tests.Jobs.ResidentSteps;

namespace Zensano.Tenant.Tests.Jobs
{
    public class ChatTests
    {
        /// <summary>The chat's messages, newest first, read while the app may be adding to them.</summary>
        private static BindableChatMessage[] Shown(ChatPageViewModel chat)
        {
            // Copying the collection throws InvalidOperationException if the app changes it
            // mid-copy, so the copy is retried until it completes.
            while (true)
                try { return chat.Messages.OfType<BindableChatMessage>().ToArray(); } catch (InvalidOperationException) { }
        }

        private static string[] Texts(ChatPageViewModel chat) => Shown(chat).Select(message => message.Message).ToArray();

        /// <summary>
        /// Messages are newest first, so the first one is the latest.
        /// </summary>
        private static BindableChatMessage Latest(ChatPageViewModel chat) => Shown(chat).First();

        private static async Task SendAsync(Phone phone, ChatPageViewModel chat, string text)
        {
            // The chat page is expected to hold exactly one Editor; Single throws otherwise.
            phone.OnScreenElements().OfType<Editor>().Single().Text = text;
            await phone.Tap(chat.SendMessageCommand);
        }

        /// <summary>Sends a message and waits for the office's answer to it.</summary>
        private static async Task<BindableChatMessage> AskAsync(Phone phone, ChatPageViewModel chat, string text)
        {
            var before = Shown(chat).Length;
            await SendAsync(phone, chat, text);
            // Two more messages are expected, the one sent and the answer, with the newest
            // incoming.
            await phone.Until(() => Shown(chat).Length == before + 2 && Latest(chat).IsIncomingMessage, "the office's answer");
            return Latest(chat);
        }

        private static async Task<ChatPageViewModel> AttachTicketAsync(Phone phone, ChatPageViewModel chat, string subject)
        {
            await phone.Tap(chat.TaskReferenceCommand);
            var tickets = await phone.OnScreen<TaskReferenceViewModel>();
            // Tickets is null until the list loads, hence the null-conditional count.
            await phone.Until(() => tickets.Tickets?.Count > 0, "the requests to refer to");
            // Single throws if no request or more than one has that subject.
            await phone.Tap(tickets.Tickets.Single(ticket => ticket.Subject == subject).TappedCommand);
            return await phone.OnScreen<ChatPageViewModel>();
        }

        [Fact]
        public async Task TheLatestMessagesLoadFirstAndScrollingUpBringsTheOlderPage()
        {
            await using var phone = await Phone.StartAsync();
            var root = await phone.SignUpAsMariaAsync();
            phone.InBackend(store =>
            {
                // Adds 20 older messages dated 40 to 21 days before Store.Now (i = 0 gives −40, i
                // = 19 gives −21). They are all older than the two seeded messages.
                for (var i = 0; i < 20; i++)
                    Harborview(store).Chat.Add(new Chat { Id = Guid.NewGuid(), PropertyId = Harborview(store).PropertyId, Created = Store.Now.AddDays(i - 40), Message = $"Old message {i}", SenderDisplayName = "Maria Rivera" });
                // The lambda must return a value for InBackend, so it returns 0.
                return 0;
            });

            var chat = await phone.OpenChatAsync(root);
            // The first page holds 15 messages: the 2 seeded gym messages plus the 13 newest old
            // ones, 19 down to 7.
            Assert.Equal(15, Texts(chat).Length);
            Assert.Equal(new[] { "Yes, the gym is open 6am to 10pm every day. Here is the new schedule.", "Hi, is the gym open on weekends?", "Old message 19" }, Texts(chat).Take(3));
            Assert.Equal("Old message 7", Texts(chat).Last());

            var list = phone.OnScreenElements().OfType<ListView>().First(view => view.IsVisible);
            // Scrolling to the oldest item shown is what asks for the older page.
            list.ScrollTo(chat.Messages.Last(), ScrollToPosition.End, false);

            // 2 seeded messages plus all 20 old ones make 22.
            await phone.Until(() => !chat.IsLoading && Texts(chat).Length == 22, "the older page");
            Assert.Equal("Old message 0", Texts(chat).Last());
        }

        [Fact]
        public async Task ASentMessageIsConfirmedAndTheOfficeRepliesThroughTheHub()
        {
            await using var phone = await Phone.StartAsync();
            var chat = await phone.OpenChatAsync(await phone.SignUpAsMariaAsync());

            await SendAsync(phone, chat, "When is the pool open?");
            // The sent message appears at once as the latest outgoing one, before the office
            // answers.
            await phone.Until(() => !Latest(chat).IsIncomingMessage, "the message shown");
            var sent = Latest(chat);
            Assert.Equal(("When is the pool open?", false), (sent.Message, sent.IsIncomingMessage));
            Assert.Equal("", chat.Message);
            // The message counts as confirmed once it is neither loading nor marked as failed.
            await phone.Until(() => !sent.IsLoading && !sent.FailedToSend, "the message confirmed");

            await phone.Until(() => Latest(chat).IsIncomingMessage, "the office's reply");
            Assert.StartsWith("Thanks, Maria. I passed \"When is the pool open?\" on to the Harborview Commons Office.", Latest(chat).Message);
            Assert.Equal("Harborview Commons Office", Latest(chat).SenderName);
            Assert.True(Latest(chat).RequireConfirmation);
            // Skip(2) passes over the seeded messages, leaving the resident's message and the
            // reply in the store.
            Assert.Equal(new[] { "When is the pool open?", Latest(chat).Message }, phone.InBackend(store => Harborview(store).Chat.Skip(2).Select(message => message.Message).ToArray()));
        }

        [Fact]
        public async Task AnAttachedTicketIsSentWithTheMessageWhoseWordsTheModerationMasks()
        {
            await using var phone = await Phone.StartAsync();
            var chat = await AttachTicketAsync(phone, await phone.OpenChatAsync(await phone.SignUpAsMariaAsync()), "Outlet not working");
            Assert.True(chat.TaskIsSelected);
            Assert.Equal("Outlet not working", chat.SelectedTask.Subject);

            await AskAsync(phone, chat, "This damn outlet sparks");

            // Index 0 is the office's answer, so index 1 is the message that was sent.
            var sent = Shown(chat)[1];
            Assert.Equal(("This **** outlet sparks", "Outlet not working"), (sent.Message, sent.BindableTicket.Subject));
            var stored = phone.InBackend(store => Harborview(store).Chat[2]);
            // The stored message keeps the masked text and the id of the third stored ticket, the
            // one attached.
            Assert.Equal(("This **** outlet sparks", phone.InBackend(store => Harborview(store).Tickets[2].Id)), (stored.Message, stored.TicketId.Value));
        }

        [Fact]
        public async Task AMessageTheModerationRefusesIsNotSent()
        {
            await using var phone = await Phone.StartAsync();
            var chat = await AttachTicketAsync(phone, await phone.OpenChatAsync(await phone.SignUpAsMariaAsync()), "Outlet not working");

            // A message of only spaces is met with the moderation refusal.
            await SendAsync(phone, chat, "   ");

            Assert.StartsWith("Your message contains inappropriate content and was not sent.", await phone.Toast());
            // Only the two seeded messages remain, both on screen and in the store.
            Assert.Equal(2, Shown(chat).Length);
            Assert.Equal(2, phone.InBackend(store => Harborview(store).Chat.Count));
        }

        [Fact]
        public async Task ANotificationsAttachmentOpensAndIsSaved()
        {
            await using var phone = await Phone.StartAsync();
            var chat = await phone.OpenChatAsync(await phone.SignUpAsMariaAsync());

            await phone.Tap(chat.TabSelectorCommand, ChatPageTab.Notifications);
            // Two notifications are expected, exactly one of them with attachments.
            await phone.Until(() => chat.Messages.OfType<BindableNotificationMessage>().Count() == 2, "the notifications");
            var notice = chat.Messages.OfType<BindableNotificationMessage>().Single(message => message.HasAttachments);
            Assert.Equal("Water shut-off", notice.Subject);
            await phone.Tap(notice.ViewAttachmentsCommand);
            var attachments = await phone.OnScreen<NotificationAttachmentsViewModel>();
            Assert.Equal("Water shut-off notice", attachments.Attachments.Single().FileName);
            await phone.Tap(attachments.PreviewAttachmentCommand, attachments.Attachments[0]);

            // The attachment is written under the phone's data folder in pdf, named after the file
            // with .pdf added.
            var saved = Path.Combine(phone.DataDir, "pdf", "Water shut-off notice.pdf");
            await phone.Until(() => File.Exists(saved), "the attachment saved and opened");
            Assert.Equal(phone.InBackend(store => Harborview(store).Notifications[0].Attachments[0].Bytes), File.ReadAllBytes(saved));
        }

        [Fact]
        public async Task AChatbotLinkOpensANewRequestFilledFromTheMessage()
        {
            await using var phone = await Phone.StartAsync();
            var chat = await phone.OpenChatAsync(await phone.SignUpAsMariaAsync());
            var answer = await AskAsync(phone, chat, "My kitchen sink is leaking");
            // The link text starts with a CRLF line break.
            Assert.Equal("\r\nTake me to \"New Ticket Request\"", answer.LinkedPageText);

            await phone.Tap(answer.OpenLinkedScreenCommand);

            var form = await phone.OnScreen<MaintenanceNewRequestViewModel>();
            // The form is filled after it appears, so its subject is awaited.
            await phone.Until(() => form.Subject != "", "the form filled in");
            Assert.Equal(("Plumbing", "My kitchen sink is leaking", "My kitchen sink is leaking", "4B", "am", true),
                (form.SelectedCategory.Name, form.Subject, form.Detail, form.SavedUnit.Name, form.SelectedAppointment.Abrv, form.HasPermissionToEnter));
        }

        [Fact]
        public async Task AChatbotLinkOpensTheLeaseDetails()
        {
            await using var phone = await Phone.StartAsync();
            var chat = await phone.OpenChatAsync(await phone.SignInAsDanielAsync());
            var answer = await AskAsync(phone, chat, "When does my lease end?");

            await phone.Tap(answer.OpenLinkedScreenCommand);

            var lease = await phone.OnScreen<LeaseViewModel>();
            // SelectedLease is null until the lease loads.
            await phone.Until(() => lease.SelectedLease != null, "the lease details");
            Assert.Equal("L-1002", lease.SelectedLease.LeaseID);
            Assert.True(lease.IsDetailsTabSelected);
        }
    }
}
