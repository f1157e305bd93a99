/*
 * Tests of the lease screens reached from the My Casa tab. They cover opening one or several
 * leases, expiry messages, previewing and saving documents, and asking the office through chat.
 * `OpenMyLeaseAsync` has two outcomes: a list when the resident has several leases, or the details
 * straight away when there is one. `OpenHarborviewLeaseAsync` builds on it for the multi-lease
 * resident. Backend changes go through `InBackend` with the `Harborview` helper, and document
 * opening goes through `OpenDocumentAsync`, which waits for the document to be marked read.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using Zensano.Tenant.Tests.Harness;
using ZensanoApi;
using static Zensano.Tenant.Tests.Jobs.ResidentSteps;

namespace Zensano.Tenant.Tests.Jobs
{
    public class LeaseTests
    {
        /// <summary>
        /// The wait accepts either result: MultipleLeases for a list, or a SelectedLease when a
        /// single lease opens directly on its details.
        /// </summary>
        private static async Task<LeaseViewModel> OpenMyLeaseAsync(Phone phone, RootViewModel root)
        {
            await phone.Tap(root.TabBarViewModel.TabItemClickCommand, TabItemType.MyCasa);
            await phone.Tap(root.MyCasaViewModel.MyLeaseCommand);
            var lease = await phone.OnScreen<LeaseViewModel>();
            await phone.Until(() => lease.MultipleLeases || lease.SelectedLease != null, "the lease");
            return lease;
        }

        /// <summary>Maria's leases are listed; she opens her Harborview Commons lease.</summary>
        private static async Task<LeaseInformationViewModel> OpenHarborviewLeaseAsync(Phone phone)
        {
            var leases = await OpenMyLeaseAsync(phone, await phone.SignUpAsMariaAsync());
            // The lease is picked from the list by id; Single fails if L-1001 is absent or listed
            // twice.
            await phone.Tap(leases.ShowLeaseInformationCommand, leases.Leases.Single(lease => lease.LeaseID == "L-1001"));
            var lease = await phone.OnScreen<LeaseInformationViewModel>();
            await phone.Until(() => lease.SelectedLease != null, "the lease details");
            return lease;
        }

        /// <summary>
        /// The document is looked up by name and previewed through the lease page's command.
        /// Waiting for IsRead makes sure the preview call finished before the caller checks its
        /// file or page.
        /// </summary>
        private static async Task<BindableLeaseDocument> OpenDocumentAsync(Phone phone, BaseLeaseViewModel lease, string name)
        {
            var document = lease.LeaseDocuments.Single(doc => doc.Name == name);
            await phone.Tap(lease.PreviewLeaseDocumentCommand, document);
            await phone.Until(() => document.IsRead, $"{name} read");
            return document;
        }

        [Fact]
        public async Task OneLeaseOpensStraightOnItsDetails()
        {
            await using var phone = await Phone.StartAsync();

            var lease = await OpenMyLeaseAsync(phone, await phone.SignInAsDanielAsync());

            // A single lease skips the list and shows the details tab with the tab selector
            // visible.
            Assert.False(lease.MultipleLeases);
            Assert.True(lease.IsDetailsTabSelected && lease.IsTabSelectorVisible);
            Assert.Equal(("L-1002", "Daniel Chen", "Harborview Commons", "HVC-7A-0002", "12 months"),
                (lease.SelectedLease.LeaseID, lease.SelectedLease.TennantName, lease.SelectedLease.PropertyName, lease.SelectedLease.AccountNumber, lease.SelectedLease.LeaseTerm));
            // This lease is not close to its end, so the expiring flag stays off.
            Assert.False(lease.SelectedLease.LeaseExipiring);
        }

        [Fact]
        public async Task SeveralLeasesAreListedAndALeaseEndingWithin120DaysSaysWhen()
        {
            await using var phone = await Phone.StartAsync();

            var leases = await OpenMyLeaseAsync(phone, await phone.SignUpAsMariaAsync());
            // Leases are listed in this order, and the first one is opened.
            Assert.Equal(new[] { "L-1001", "L-2001" }, leases.Leases.Select(lease => lease.LeaseID));
            await phone.Tap(leases.ShowLeaseInformationCommand, leases.Leases[0]);
            var lease = await phone.OnScreen<LeaseInformationViewModel>();
            await phone.Until(() => lease.SelectedLease != null, "the lease details");

            Assert.Equal("L-1001", lease.PageTitle);
            Assert.True(lease.SelectedLease.LeaseExipiring);
            // The day count depends on today's date, so the pattern accepts 110 to 119 days,
            // inside the 120-day window named by the test.
            Assert.Matches(@"^Your lease will expire in 11\d days\.$", lease.SelectedLease.LeaseExpirationMessage);
        }

        [Fact]
        public async Task ADocumentOpensAsAPdfOrAnImageThatCanBeSavedAndIsMarkedRead()
        {
            await using var phone = await Phone.StartAsync();
            var lease = await OpenHarborviewLeaseAsync(phone);
            // The image is added in the backend before the Documents tab is opened, so the first
            // documents fetch already includes it. The lambda returns 0 only because InBackend
            // takes a function with a result.
            phone.InBackend(store => { Harborview(store).Lease.Documents.Add(new Doc { Id = Guid.NewGuid(), FileName = "Parking map", FileExtension = ".png", Created = Store.Now, Bytes = Store.Png("map") }); return 0; });
            await phone.Tap(lease.TabSelectorCommand, LeasePageTab.Documents);
            await phone.Until(() => lease.LeaseDocuments.Count == 3, "the documents");
            // With the added image, the list expects Parking map first, then the two existing
            // documents.
            Assert.Equal(new[] { "Parking map", "Renewal Offer", "Lease Agreement" }, lease.LeaseDocuments.Select(doc => doc.Name));

            await OpenDocumentAsync(phone, lease, "Renewal Offer");
            // A PDF preview is expected to be written under the phone's data directory as
            // pdf/<name>.pdf.
            var pdf = Path.Combine(phone.DataDir, "pdf", "Renewal Offer.pdf");
            await phone.Until(() => File.Exists(pdf), "the PDF opened");
            // Index 1 of the backend list is compared with the written file, so the saved bytes
            // must match the backend document exactly.
            Assert.Equal(phone.InBackend(store => Harborview(store).Lease.Documents[1].Bytes), File.ReadAllBytes(pdf));

            await OpenDocumentAsync(phone, lease, "Parking map");
            var preview = await phone.OnScreen<CTPreviewPageViewModel>();
            // An image opens in the in-app preview page rather than as a file, and the page
            // reports it can be previewed.
            Assert.True(preview.IsPreviewable);
            await phone.Tap(preview.DownloadPreviewCommand);
            Assert.Equal("File downloaded", await phone.Toast());
            // Downloading writes the image bytes to Downloads under the document name plus its
            // extension.
            Assert.Equal(Store.Png("map"), File.ReadAllBytes(Path.Combine(phone.DataDir, "Downloads", "Parking map.png")));
            // Lease Agreement was not opened here, so the OR lets it pass whatever its Read flag
            // is. The two documents opened above must be marked read in the backend.
            Assert.Equal(new[] { true, true, true }, phone.InBackend(store => Harborview(store).Lease.Documents.Select(doc => doc.Read || doc.FileName == "Lease Agreement").ToArray()));
        }

        [Fact]
        public async Task ADocumentGoneFromTheBackendIsToldInAToast()
        {
            await using var phone = await Phone.StartAsync();
            var lease = await OpenHarborviewLeaseAsync(phone);
            await phone.Tap(lease.TabSelectorCommand, LeasePageTab.Documents);
            await phone.Until(() => lease.LeaseDocuments.Count == 2, "the documents");
            // The document is removed after the list is shown, so the list still offers it while
            // the backend no longer has it.
            phone.InBackend(store => Harborview(store).Lease.Documents.RemoveAll(doc => doc.FileName == "Renewal Offer"));

            // Index 0 is Renewal Offer, the removed document, given the order without the added
            // image.
            await phone.Tap(lease.PreviewLeaseDocumentCommand, lease.LeaseDocuments[0]);

            await phone.ToastSaying("Something went wrong?");
            // No pdf directory may exist, which shows the failed preview wrote nothing.
            Assert.False(Directory.Exists(Path.Combine(phone.DataDir, "pdf")));
        }

        [Fact]
        public async Task RenewingTheLeaseOpensTheChatWithTheRequestWritten()
        {
            await using var phone = await Phone.StartAsync();
            var lease = await OpenHarborviewLeaseAsync(phone);

            await phone.Tap(lease.RenewLeaseCommand);

            var chat = await phone.OnScreen<ChatPageViewModel>();
            // Renewing opens chat with the request already typed and not yet sent.
            Assert.Equal("Hi, my lease is expiring soon and I would like to renew it.", chat.Message);
        }

        [Fact]
        public async Task WithoutDocumentsTheOfficeIsAskedForThemThroughTheChat()
        {
            await using var phone = await Phone.StartAsync();
            var lease = await OpenMyLeaseAsync(phone, await phone.SignInAsDanielAsync());
            await phone.Tap(lease.TabSelectorCommand, LeasePageTab.Documents);
            // This resident's lease has no documents, so the page shows its empty state.
            await phone.Until(() => lease.NoDocuments, "no documents");

            await phone.Tap(lease.NotifyOfficeCommand);

            var chat = await phone.OnScreen<ChatPageViewModel>();
            // The prefilled message is the localized DontSeeLeaseDocuments string, so the check
            // holds in any language.
            Assert.Equal(Localized("DontSeeLeaseDocuments"), chat.Message);
        }
    }
}
