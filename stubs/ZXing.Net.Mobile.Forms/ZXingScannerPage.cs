// Stand-in for ZXing.Net.Mobile.Forms.ZXingScannerPage: a page holding a scanning camera view and the default overlay.
using System;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        readonly ZXingScannerView scanner = new ZXingScannerView { IsScanning = true };

        public ZXingScannerPage()
        {
            scanner.OnScanResult += result => OnScanResult?.Invoke(result);
            Content = new Grid { Children = { scanner, new ZXingDefaultOverlay() } };
        }

        public bool IsScanning
        {
            get => scanner.IsScanning;
            set => scanner.IsScanning = value;
        }

        public event Action<Result> OnScanResult;
    }
}
