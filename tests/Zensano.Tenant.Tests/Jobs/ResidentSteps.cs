using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Zensano.Tenant.Controls.Compound;
using Zensano.Tenant.Tests.Harness;
using ZensanoApi;

namespace Zensano.Tenant.Tests.Jobs
{
    /// <summary>Steps shared by the maintenance, lease and chat jobs.</summary>
    public static class ResidentSteps
    {
        /// <summary>Reads or changes the backend stand-in's state between its requests.</summary>
        public static T InBackend<T>(this Phone phone, Func<Store, T> work)
        {
            // The gate is held while work runs, so the store is not read or changed in the middle
            // of a request. It is released in finally even when work throws.
            phone.Backend.Store.Gate.Wait();
            try
            {
                return work(phone.Backend.Store);
            }
            finally
            {
                phone.Backend.Store.Gate.Release();
            }
        }

        /// <summary>Maria's tenancy at Harborview Commons, her first property.</summary>
        public static Tenancy Harborview(Store store) => store.Seed.Residents[0].Tenancies[0];

        /// <summary>Waits for a toast and returns its text.</summary>
        public static async Task<string> Toast(this Phone phone)
        {
            CTNotificationViewModel toast = null;
            // The assignment inside the condition keeps the toast found by the check that
            // succeeded. A null Shown, or a popup of another kind, counts as no toast yet.
            await phone.Until(() => (toast = phone.Shown?.BindingContext as CTNotificationViewModel) != null, "a toast");
            return toast.Message;
        }

        /// <summary>Waits for a toast starting with the text among those on screen (a failed request may show two).</summary>
        public static Task ToastSaying(this Phone phone, string start) =>
            phone.Until(() => PopupNavigation.Instance.PopupStack.Any(popup => (popup.BindingContext as CTNotificationViewModel)?.Message.StartsWith(start) == true), $"a toast saying {start}");

        public static async Task<ChatPageViewModel> OpenChatAsync(this Phone phone, RootViewModel root)
        {
            await phone.Tap(root.TabBarViewModel.TabItemClickCommand, TabItemType.Chat);
            var chat = await phone.OnScreen<ChatPageViewModel>();
            await phone.Until(() => chat.IsTabSelectorVisible && !chat.IsLoading, "the chat history");
            return chat;
        }

        /// <summary>
        /// Tests compare against the app's own localized text, so they follow the language in use.
        /// </summary>
        public static string Localized(string key) => ResourceLoader.Instance.GetString(key).Value;
    }
}
