// Stand-in for ZXing.Net.Mobile.Forms' scanner view: the phone's camera. The host's scan command
// calls Scan with the text that the camera sees; while scanning, the view reports it as a result.
using System;
using ZXing;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public event Action<Result> OnScanResult;

        /// <summary>The camera sees a QR code holding this text.</summary>
        public void Scan(string text)
        {
            if (IsScanning)
                OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.QR_CODE));
        }
    }
}
