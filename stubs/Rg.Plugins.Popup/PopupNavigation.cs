// Stand-in for Rg.Plugins.Popup's navigation (package Rg.Plugins.Popup): PopupNavigation.Instance keeps a
// real popup stack. Pushing a popup puts it on top, sets its Parent to the Application (as the package
// does) and sends it OnAppearing; the page under it stays shown (popups overlay it, so it gets no
// OnDisappearing). Removing or popping a popup sends it OnDisappearing and takes it off the stack. The errors
// are the package's: pushing a page already in the stack, popping an empty stack, removing a page not in it.
// With animate, the page's Animation is asked to prepare/appear/disappear/dispose; the stand-in animations
// complete at once (nothing is drawn). PopAllAsync removes the pages top first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        static readonly Lazy<IPopupNavigation> Implementation = new Lazy<IPopupNavigation>(() => new PopupNavigationImpl());

        public static IPopupNavigation Instance => Implementation.Value;
    }

    sealed class PopupNavigationImpl : IPopupNavigation
    {
        readonly object locker = new object();
        readonly List<PopupPage> popupStack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (locker)
                    return popupStack.ToList().AsReadOnly();
            }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            lock (locker)
            {
                if (popupStack.Contains(page))
                    throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
                popupStack.Add(page);
            }

            var task = AddAsync(page, animate);
            if (!task.IsCompleted)
                page.AppearingTransactionTask = task;
            return task;
        }

        async Task AddAsync(PopupPage page, bool animate)
        {
            page.Parent = Application.Current;
            Console.WriteLine($"[popup] shown {Describe(page)}");
            var animation = animate ? page.Animation : null;
            animation?.Preparing(page.Content, page);
            page.SendAppearing();
            if (animation != null)
                await animation.Appearing(page.Content, page);
            page.AppearingTransactionTask = null;
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage top;
            lock (locker)
            {
                if (popupStack.Count == 0)
                    throw new IndexOutOfRangeException("No Page in PopupStack");
                top = popupStack[popupStack.Count - 1];
            }
            return RemovePageAsync(top, animate);
        }

        public Task PopAllAsync(bool animate = true)
        {
            List<PopupPage> pages;
            lock (locker)
            {
                if (popupStack.Count == 0)
                    throw new IndexOutOfRangeException("No Page in PopupStack");
                pages = popupStack.ToList();
            }
            // Top first, as the pages come off the screen.
            pages.Reverse();
            return Task.WhenAll(pages.Select(page => RemovePageAsync(page, animate)));
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new NullReferenceException("Page can not be null");
            lock (locker)
            {
                if (!popupStack.Contains(page))
                    throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
                if (page.DisappearingTransactionTask != null)
                    return page.DisappearingTransactionTask;
            }

            var task = RemoveAsync(page, animate);
            if (!task.IsCompleted)
                page.DisappearingTransactionTask = task;
            return task;
        }

        async Task RemoveAsync(PopupPage page, bool animate)
        {
            if (page.AppearingTransactionTask != null)
                await page.AppearingTransactionTask;
            lock (locker)
            {
                if (!popupStack.Contains(page))
                    return;
            }
            var animation = animate ? page.Animation : null;
            if (animation != null)
                await animation.Disappearing(page.Content, page);
            page.SendDisappearing();
            animation?.Disposing(page.Content, page);
            if (page.Parent == Application.Current)
                page.Parent = null;
            lock (locker)
                popupStack.Remove(page);
            page.DisappearingTransactionTask = null;
            Console.WriteLine($"[popup] closed {Describe(page)}");
        }

        static string Describe(PopupPage page) =>
            page.BindingContext == null ? page.GetType().Name : $"{page.GetType().Name} ({page.BindingContext.GetType().Name})";
    }
}
