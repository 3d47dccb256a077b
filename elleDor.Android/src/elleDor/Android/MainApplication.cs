/*
 * Android application class that sets up the barcode scanner and the current-activity tracker once
 * at process start.
 */
using System;

using Android.App;
using Android.OS;
using AndroidX.Core.Content;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using ZXing.Mobile;

namespace elleDor.Android
{
    [global::Android.App.Application(Debuggable =false)]
    public class MainApplication : global::Android.App.Application
    {
        /// <summary>
        /// This constructor lets the Android runtime create the managed object from a Java handle.
        /// </summary>
        public MainApplication(IntPtr handle, global::Android.Runtime.JniHandleOwnership transer)
          : base(handle, transer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            MobileBarcodeScanner.Initialize(this);
            CrossCurrentActivity.Current.Init(this);
        }
    }
}
