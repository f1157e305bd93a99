using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using ZensanoApi;

namespace Zensano.Tenant.Tests.Harness
{
    /// <summary>The backend stand-in, started in this process on a free loopback port with a fresh seed.</summary>
    public sealed class Backend : IAsyncDisposable
    {
        private readonly WebApplication _server;

        private Backend(WebApplication server, string url)
        {
            _server = server;
            Url = url;
            Store = server.Services.GetRequiredService<Store>();
        }

        public Store Store { get; }

        /// <summary>The base address, ending in a slash, as ApplicationSettings.ApiUrl wants it.</summary>
        public string Url { get; }

        public static async Task<Backend> StartAsync()
        {
            // Port 0 lets the system pick a free port. The listener is stopped at once so that the
            // server can bind the same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var url = $"http://127.0.0.1:{port}/";
            // The server is given the address without its trailing slash, while Url keeps the
            // slash.
            var server = Server.Build(new[] { "--urls", url.TrimEnd('/') });
            await server.StartAsync();
            return new Backend(server, url);
        }

        /// <summary>The last verification code the backend sent (the SMS or e-mail the resident would read).</summary>
        public string LastCode()
        {
            // Gate is held while reading Verifications, as a backend request may be adding one at
            // the same moment.
            Store.Gate.Wait();
            try
            {
                // The verification that expires last is taken as the newest one sent. Last throws
                // when no code has been sent yet.
                return Store.Verifications.Values.OrderBy(v => v.Expires).Last().Code;
            }
            finally
            {
                Store.Gate.Release();
            }
        }

        public async ValueTask DisposeAsync()
        {
            await _server.StopAsync();
            await _server.DisposeAsync();
        }
    }
}
