/*
 * Hosts the Xamarin.Forms app in a single portrait activity. It initialises the plugins and Forms
 * before loading the app, then tints the system bars from the chosen theme. It lets the signature
 * page unlock rotation through MessagingCenter, and it forwards permission results and key presses
 * to the shared code.
 */
using System;
using System.Diagnostics;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using elleDor.Classes.Tools;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms.Android;

[Activity(Label = "myNET", Icon = "@drawable/logo", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation=ScreenOrientation.Portrait)]
public class MainActivity : FormsAppCompatActivity
{
    protected override void OnCreate(Bundle bundle)
    {
        // The tab and toolbar layouts must be set before base.OnCreate, which inflates them.
        TabLayoutResource = elleDor.Droid.Resource.Layout.Tabbar;
        ToolbarResource = elleDor.Droid.Resource.Layout.Toolbar;
        CrossCurrentActivity.Current.Init(this, bundle);


        base.OnCreate(bundle);
        Xamarin.Essentials.Platform.Init(this, bundle);

        Forms.Init(this, bundle);
        ZXing.Net.Mobile.Forms.Android.Platform.Init();
        
        LoadApplication(new elleDor.App());

        // The status bar and navigation bar colour calls exist only from API 21 onwards.
        if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
        {
            var theme = "hell";

            // With no saved theme the light branch is used; the value is lower-cased so the cases
            // match whatever casing was stored.
            if (elleDor.App.Current.Settings.AppTheme != null)
            {
                theme = elleDor.App.Current.Settings.AppTheme.ToLower();
            }

            switch (theme)
            {
                case "dunkel":
                case "dunkel kontrast":
                    // Clearing every flag gives light status bar icons for the dark themes.
                    Window.DecorView.SystemUiVisibility = 0;
                    break;

                case "hell":
                default:
                    // LightStatusBar draws dark icons that stay readable on a light bar; any
                    // unknown theme name also lands here.
                    Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LightStatusBar;
                    break;
            }

            this.Window.SetStatusBarColor(((Color)elleDor.App.Current.Resources["SecondaryBackgroundColor"]).ToAndroid());
            this.Window.SetNavigationBarColor(((Color)elleDor.App.Current.Resources["SecondaryBackgroundColor"]).ToAndroid());
        }

        // Messages from SignaturePage switch rotation: this one frees it, and preventLandScape
        // restores portrait.
        MessagingCenter.Subscribe<elleDor.UX.Tools.SignaturePage>(this, "allowLandScapePortrait", (sender) =>
        {
            this.RequestedOrientation = ScreenOrientation.Unspecified;
        });

        MessagingCenter.Subscribe<elleDor.UX.Tools.SignaturePage>(this, "preventLandScape", (sender) =>
        {
            this.RequestedOrientation = ScreenOrientation.Portrait;
        });
    }



    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
    {
        Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        // Both Essentials and Plugin.Permissions receive the result, so requests awaited through
        // either one complete.
        Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }

    public override bool OnKeyDown([GeneratedEnum] Android.Views.Keycode keyCode, Android.Views.KeyEvent e)
    {
        // The key name, such as "Back", is handed to the shared code before normal key handling
        // runs.
        CommonFunctions.KeyPressed(keyCode.ToString());
        return base.OnKeyDown(keyCode, e);
    }

}
