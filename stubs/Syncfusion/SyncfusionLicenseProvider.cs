// Stand-in for Syncfusion's license provider (no Syncfusion package is served here): keeps the key, accepts none, so the controls run unlicensed.
using System;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        static string licenseKey;
        static bool shown;

        public static event Action<string> Shown;

        public static void RegisterLicense(string key) { licenseKey = key; }

        internal static void ControlCreated()
        {
            if (shown)
                return;
            shown = true;
            Shown?.Invoke(licenseKey == null ? "Syncfusion controls run unlicensed: no license key registered"
                : $"Syncfusion controls run unlicensed: license key \"{licenseKey}\" is not valid");
        }
    }
}
