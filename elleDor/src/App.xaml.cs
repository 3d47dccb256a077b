/*
 * Builds the application object: it loads persisted settings, sets the resource culture, registers
 * a SOAP web service client in a services container and opens the master-detail main page. The
 * language and theme are both chosen from strings in the settings. They are applied once during
 * construction and again on start and resume. Start also passes the stored full-screen flag to the
 * platform-specific service.
 */
using elleDor.Common.Infrastructure;
using Infrastructure;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Themes;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using elleDor.Classes.Tools;

namespace elleDor
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class App : Application, IApp
	{
		public bool perm_camera;
		public bool perm_storage;
		public bool perm_location;

		public static App Current => (App)Application.Current;

		public IContainer Services { get; }

		public IAppSettings Settings { get; }

		public bool FullScreenMode { get { return Settings.FullScreenMode; } set { Settings.FullScreenMode = value; } }

		public App()
		{
            // Settings are loaded before SetLanguage and SetTheme run, because both read them
            // through Current.Settings.
            Settings = AppSettings.LoadOrCreate(0);
            SetLanguage();

			InitializeComponent();

			Services = new ServicesContainer();

            var c = new WebServiceClientSoap();
            Services.ConfigureService<IWebServiceClient>(c);

            // Loaded settings may hold null dictionaries; each null one is replaced by an empty
            // one, and an existing one is kept as loaded.
            if (Settings.Editions == null)
            {
                Settings.Editions = new Dictionary<string, int>();
            }
            if (Settings.Permissions == null)
            {
                Settings.Permissions = new Dictionary<string, bool>();
            }
            if (Settings.AddInModules == null)
            {
                Settings.AddInModules = new Dictionary<string, bool>();
            }

            SetTheme();

            MainPage = new MainMasterDetailPage();
		}

		protected override void OnStart()
		{
			SetTheme();
			SetLanguage();
			// The stored full-screen flag is handed to the platform-specific implementation each
			// time the app starts.
			DependencyService.Get<IPlatformSpecific>().SetFullScreenMode(Settings.FullScreenMode);
			base.OnStart();
		}

		protected override void OnResume()
		{
			base.OnResume();

			SetTheme();
			SetLanguage();
		}

		public void SetLanguage()
		{
			// German is the default; a null or unrecognised AppLanguage keeps it. Matching ignores
			// case, so "English" becomes "english" and selects en-US.
			jalmerexRES.Culture = new CultureInfo("de-DE");

			if (Current.Settings.AppLanguage != null)
			{
				switch (Current.Settings.AppLanguage.ToLower())
				{
					case "deutsch": jalmerexRES.Culture = new CultureInfo("de-DE"); break;
					case "english": jalmerexRES.Culture = new CultureInfo("en-US"); break;
                    case "filipino": jalmerexRES.Culture = new CultureInfo("fil-PH"); break;
                }
			}
		}

		public void SetTheme()
		{
			var theme = UITheme.Light;
			var resourceDictionaries = Xamarin.Forms.Application.Current.Resources.MergedDictionaries;
			// Both German and English names map to the same theme, so "Dunkel Kontrast" becomes
			// "dunkel kontrast" and selects DarkHighContrast. A null or unmatched name leaves
			// Light.
			if (Current.Settings.AppTheme != null)
			{
				switch (Current.Settings.AppTheme.ToLower())
				{
					case "dunkel": theme = UITheme.Dark; break;
					case "dark": theme = UITheme.Dark; break;
					case "dunkel kontrast": theme = UITheme.DarkHighContrast; break;
					case "dark contrast": theme = UITheme.DarkHighContrast; break;
					case "hell kontrast": theme = UITheme.LightHighContrast; break;
					case "light contrast": theme = UITheme.LightHighContrast; break;
					case "nature": theme = UITheme.Nature; break;
					case "hell": theme = UITheme.Light; break;
					case "light": theme = UITheme.Light; break;
				}
			}
			// Each call adds a new theme dictionary instance to the application's merged
			// dictionaries.
			switch (theme)
			{
				case UITheme.Dark:
					resourceDictionaries.Add(new DarkTheme());
					break;

				case UITheme.DarkHighContrast:
					resourceDictionaries.Add(new DarkHighContrastTheme());
					break;

				case UITheme.LightHighContrast:
					resourceDictionaries.Add(new LightHighContrastTheme());
					break;

				case UITheme.Nature:
					resourceDictionaries.Add(new NatureTheme());
					break;

				case UITheme.Light:
				default:
					resourceDictionaries.Add(new LightTheme());
					break;
			}
		}
	}
}
