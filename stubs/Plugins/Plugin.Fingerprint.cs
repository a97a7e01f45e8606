// Stand-in for the Plugin.Fingerprint and Plugin.Fingerprint.Abstractions packages: the fingerprint
// reader of a stand-in device with one enrolled finger. Scans succeed unless a test sets
// CrossFingerprint.ScanStatus to another outcome.
using System;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }

        public string Reason { get; }

        /// <summary>Whether the device's PIN or pattern may be used instead of a finger.</summary>
        public bool AllowAlternativeAuthentication { get; set; }
    }

    public enum FingerprintAuthenticationResultStatus
    {
        Succeeded,
        Failed,
        Canceled,
        TooManyAttempts,
        NotAvailable
    }

    public class FingerprintAuthenticationResult
    {
        public FingerprintAuthenticationResultStatus Status { get; set; }

        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static FingerprintImplementation Current { get; } = new FingerprintImplementation();

        /// <summary>How the next scans end: Succeeded (the enrolled finger), or Failed, TooManyAttempts,
        /// NotAvailable or Canceled.</summary>
        public static FingerprintAuthenticationResultStatus ScanStatus { get; set; } = FingerprintAuthenticationResultStatus.Succeeded;

        /// <summary>Gives the activity the fingerprint dialog is shown on.</summary>
        public static Func<Android.App.Activity> CurrentActivityResolver { get; private set; }

        public static void SetCurrentActivityResolver(Func<Android.App.Activity> resolver)
        {
            CurrentActivityResolver = resolver;
        }
    }

    public class FingerprintImplementation
    {
        /// <summary>True when the device has a reader with an enrolled finger.</summary>
        public Task<bool> GetAvailabilityAsync(bool allowAlternativeAuthentication)
        {
            return Task.FromResult(CrossFingerprint.ScanStatus != FingerprintAuthenticationResultStatus.NotAvailable);
        }

        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration configuration)
        {
            var status = CrossFingerprint.ScanStatus;
            Console.WriteLine("[fingerprint] " + configuration.Title + ": " + status);
            return Task.FromResult(new FingerprintAuthenticationResult { Status = status });
        }
    }
}
