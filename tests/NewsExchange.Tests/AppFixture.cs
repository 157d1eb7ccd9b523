using System;
using System.Globalization;
using System.IO;
using Microsoft.AspNetCore.Builder;
using NewsExchangeDevice;
using Plugin.FirebasePushNotification;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NewsExchange.Tests
{
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture> { }

    /// <summary>The backend stand-in on a free 127.0.0.1 port, and the platform started once by a first phone.</summary>
    public sealed class AppFixture : IDisposable
    {
        readonly WebApplication backend;
        /// <summary>
        /// The port is picked when the fixture is built. The backend is then created on this URL's
        /// scheme, host and port.
        /// </summary>
        public readonly string Url = $"http://127.0.0.1:{FakeServer.FreePort()}/mobilebackend/mobile/";

        public AppFixture()
        {
            // Invariant culture on every thread keeps number and date text in assertions the same
            // on any machine.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            backend = Backend.BackendServer.Create(new Uri(Url).GetLeftPart(UriPartial.Authority));
            backend.StartAsync().GetAwaiter().GetResult();
            // Opening and disposing one phone here means its one-time start is done before any
            // test in the collection runs.
            Open(out _).Dispose();
        }

        /// <summary>
        /// One root per test run holds every phone's folder. Dispose deletes it with everything
        /// under it.
        /// </summary>
        static readonly string Root = Path.Combine(Path.GetTempPath(), "newsexchange-tests-" + Guid.NewGuid().ToString("N"));

        public static string NewFolder() => Path.Combine(Root, Guid.NewGuid().ToString("N"));

        /// <summary>Starts a phone on the data folder given, a new folder making a new device: no news cached, no topics.</summary>
        public Phone Open(out string screen, string data = null, string backend = null)
        {
            data = data ?? NewFolder();
            // A folder that does not exist yet stands for a new device. Topics subscribed by
            // earlier phones on the shared push plugin are dropped first.
            if (!Directory.Exists(data))
            {
                CrossFirebasePushNotification.Current.UnsubscribeAll();
            }
            // The variables are set just before the Phone is built, so each Open replaces what the
            // previous one left.
            Environment.SetEnvironmentVariable("NEWSEXCHANGE_BACKEND", backend ?? Url);
            Environment.SetEnvironmentVariable("NEWSEXCHANGE_DATA", data);
            Environment.SetEnvironmentVariable("NEWSEXCHANGE_IDIOM", "phone");
            var phone = new Phone();
            screen = phone.Start();
            return phone;
        }

        public void Dispose()
        {
            backend.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(Root, true);
        }
    }
}
