/*
 * Holds static helpers and shared static state: wrappers around async command methods, a scroll
 * helper, and the carousel image list built from a property's image routes. SetCarouselImages
 * fills CarouselImages and sets IsCarouselImagesListChanged, which other code can read to notice
 * the new list.
 */
using Zensano.Data;
using Zensano.Tenant.Mobile.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public static class ViewUtil
    {
        public static ObservableCollectionFast<ImageSource> CarouselImages { get; set; }

        public static bool IsCarouselImagesListChanged { get; set; }

        public static bool AreRoverIoCarouselImagesChanged { get; set; }

        /// <summary>
        /// Exceptions from the wrapped method propagate and skip the one-millisecond delay; the
        /// overload below behaves the same way for a method that takes a parameter.
        /// </summary>
        public static Func<Task> GuardAsyncCommandMethod(Func<Task> originalMethodAsync)
        {
            return async () =>
            {
                await originalMethodAsync();
                await Task.Delay(1);
            };
        }

        public static async Task GuardAsyncCommandMethod<T>(Func<T, Task> originalMethodAsync, T param)
        {
            await originalMethodAsync(param);
            await Task.Delay(1);
        }

        public static async Task PreventMultipleExecutionAsync()
        {
            await Task.Run(() => { });
        }

        public static void ScrollToBottom(ScrollView parentView, View childView)
        {
            // On iOS the call returns without scrolling.
            if (Device.RuntimePlatform == Device.iOS)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                // The target y offset is childView.Height, which is the child's own height and not
                // its position inside the scroll view.
                await parentView.ScrollToAsync(0, childView.Height, true);
            });
        }

        // Method to set images for carousel
        public static void SetCarouselImages(PropertyDto property)
        {
            // A new collection replaces the old one on each call, so anything still holding the
            // previous instance keeps the old images.
            CarouselImages = new ObservableCollectionFast<ImageSource>();

            //If property is not selected, set default images
            var images = property?.CarouselImageRoutes?
                .Where(imageRoute => !string.IsNullOrEmpty(imageRoute))
                .Select(imageRoute => ImageSource.FromUri(new Uri(ApplicationSettings.ApiUrl + imageRoute)))
                .ToList();

            // Falls back to the three bundled images when the property is null, its routes are
            // null, or every route is empty. For example, routes "/a.jpg" and "" give a single
            // remote image at ApiUrl + "/a.jpg". Each Uri constructor throws if the joined string
            // is not a valid absolute URI.
            List<ImageSource> listOfCarouselImages = images is { } && images.Any()
                ? images
                : new List<ImageSource>
                {
                    Images.Revona2Source,
                    Images.Linnewood2Source,
                    Images.NewHaven2Source
                };

            CarouselImages.AddRange(listOfCarouselImages);

            // Set only after the collection is filled; nothing in this class resets it to false.
            IsCarouselImagesListChanged = true;
        }
    }
}
