// Stand-in for Xamarin.Forms.Application and Page (package Xamarin.Forms): the app object and the
// page it shows. An alert is printed, as there is no screen.
using System;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Application
    {
        public static Application Current { get; set; }

        public Page MainPage { get; set; }
    }

    public class Page
    {
        public Task DisplayAlert(string title, string message, string cancel)
        {
            Console.WriteLine($"[alert] {title}: {message} [{cancel}]");
            return Task.CompletedTask;
        }
    }
}
