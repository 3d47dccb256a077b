/*
 * A content view that loads its XAML and then starts a ZXing mobile barcode scan while it is being
 * constructed.
 */
using elleDor.UX.Commissioning;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;

namespace elleDor.UX.Tools
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarCodeScanner : ContentView
    {
        QAOrderViewModel _parent;
        public BarCodeScanner()
        {
            InitializeComponent();

            // The scanner is a local, so only this constructor holds it.
            var scanner = new MobileBarcodeScanner();

            scanner.Scan();
        }
    }
}
