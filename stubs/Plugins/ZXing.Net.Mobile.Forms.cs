// Stand-in for the ZXing.Net.Mobile.Forms package: a scanner page whose stand-in camera sees the
// text the host or a test hands over through Scan. ZXing.Result comes from the served ZXing.Net.
using Xamarin.Forms;
using ZXing;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        /// <summary>The camera scans from the moment the page is made until this is set false.</summary>
        public bool IsScanning { get; set; } = true;

        /// <summary>The camera sees a QR code holding the text; it is reported only while scanning.</summary>
        public void Scan(string text)
        {
            if (IsScanning)
            {
                OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.QR_CODE));
            }
        }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        /// <summary>The stand-in camera needs no setup.</summary>
        public static void Init()
        {
        }
    }
}
