using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Telephony;
using Android.Util;
using Java.Interop;

[assembly: Xamarin.Forms.Dependency(typeof(Infrastructure.Droid.DeviceIdentifier))]
namespace Infrastructure.Droid
{
	/// <summary>
	/// Reports hardware, OS and package details of the Android device.
	/// </summary>
	public class DeviceIdentifier: IDeviceIdentifier 
	{
		#region Public Methods
		/// <summary>
		/// Returns the hardware serial, or the Android ID when the serial is missing or a
		/// placeholder.
		/// </summary>
		public string GetUniqueDeviceIdentfier ()
			=> GetValue ();

		/// <summary>
		/// Gets the device model
		/// </summary>
		/// <returns>The device model.</returns>
		public string GetDeviceName ()
			=> Build.Model;

		/// <summary>
		/// Gets the device Title.
		/// </summary>
		/// <returns>The device Title.</returns>
		public string GetDeviceModel ()
			=> Build.Model;

		/// <summary>
		/// Gets the operating system version
		/// </summary>
		/// <returns>The operating system version.</returns>
		public string GetOsVersion ()
			=> Android.OS.Build.VERSION.Release;

		/// <summary>
		/// Gets the operating system build.
		/// </summary>
		/// <returns>The operating system build.</returns>
		public string GetOsBuild ()
			=> Build.VERSION.Incremental;

		/// <summary>
		/// Gets the SDK Version
		/// </summary>
		/// <returns>The SDK Version</returns>
		public string GetSdk ()
			=> Build.VERSION.Sdk;

		/// <summary>
		/// Gets the Application version
		/// </summary>
		/// <returns>The application version.</returns>
		public string GetAppVersion ()
			=> Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName,0).VersionCode.ToString();

		/// <summary>
		/// Gets the Application version Name
		/// </summary>
		/// <returns>The application version Name.</returns>
		public string GetAppVersionName()
        => Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0).VersionName.ToString();

        #endregion

        #region Private Methods

		string GetValue()
        {
			var value = GetSerialField ();

			// "unknown" and "0" are placeholder serials and count as missing.
			if (string.IsNullOrWhiteSpace (value) || value == "unknown" || value == "0")
				try {
					value = Settings.Secure.GetString (Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
				} catch (Exception ex) {
					// If the Android ID lookup fails, the original serial value is returned, which
					// may be empty, "unknown" or "0".
					Log.Warn ("DeviceInfo", "Unable to get id: " + ex);
				}

			return value;

		}

		/// <summary>
		/// Peer members for android.os.Build, used to read its static fields through JNI.
		/// </summary>
		public static JniPeerMembers BuildMembers = new XAPeerMembers ("android/os/Build", typeof(Android.OS.Build));
	
		string GetSerialField ()
		{
			try {
				// Reads Build.SERIAL directly; any failure yields an empty string, which makes
				// GetValue fall back.
				var jniValue = BuildMembers.StaticFields.GetObjectValue ("SERIAL.Ljava/lang/String;");
				// TransferLocalRef frees the local JNI reference once the string is copied.
				return JNIEnv.GetString (jniValue.Handle, JniHandleOwnership.TransferLocalRef);
			} catch {
				return string.Empty;
			}
		}

		#endregion

	}
}
