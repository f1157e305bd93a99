// Stand-in for the app-and-outside-apps parts of Xamarin.Essentials (package Xamarin.Essentials): app info,
// settings screen, phone dialer, SMS and e-mail composers, launcher and clipboard. There are no other apps
// here: each request to open one is printed ("[device] ...") instead, and the launcher reports success.
// The clipboard keeps its text in memory. The app version comes from STANDIN_APP_VERSION in the form
// "M.m.p-build" (default 1.0.0-1): VersionString is the "M.m.p" part, BuildString the build number.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        static string Version
        {
            get
            {
                var value = Environment.GetEnvironmentVariable("STANDIN_APP_VERSION");
                return string.IsNullOrWhiteSpace(value) ? "1.0.0-1" : value.Trim();
            }
        }

        public static string VersionString
        {
            get
            {
                var dash = Version.IndexOf('-');
                return dash < 0 ? Version : Version.Substring(0, dash);
            }
        }

        public static string BuildString
        {
            get
            {
                var dash = Version.IndexOf('-');
                return dash < 0 ? "1" : Version.Substring(dash + 1);
            }
        }

        public static void ShowSettingsUI() => Console.WriteLine("[device] app settings screen opened");
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            Console.WriteLine($"[device] phone dialer opened for {number}");
        }
    }

    public class SmsMessage
    {
        public SmsMessage() { }

        public SmsMessage(string body, string recipient)
        {
            Body = body;
            if (!string.IsNullOrWhiteSpace(recipient))
                Recipients.Add(recipient);
        }

        public string Body { get; set; }

        public List<string> Recipients { get; set; } = new List<string>();
    }

    public static class Sms
    {
        public static Task ComposeAsync(SmsMessage message)
        {
            Console.WriteLine($"[device] SMS composer opened to {string.Join(", ", message?.Recipients ?? new List<string>())}: \"{message?.Body}\"");
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Console.WriteLine($"[device] e-mail composer opened to {string.Join(", ", message?.To ?? new List<string>())}");
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            Console.WriteLine($"[device] launcher opened {uri}");
            return Task.CompletedTask;
        }

        public static Task<bool> TryOpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            Console.WriteLine($"[device] launcher opened {uri}");
            return Task.FromResult(true);
        }
    }

    public static class Clipboard
    {
        static string text;

        public static Task SetTextAsync(string text)
        {
            Clipboard.text = text;
            return Task.CompletedTask;
        }

        public static Task<string> GetTextAsync() => Task.FromResult(text);
    }
}
