/*
 * Builds the root flyout page with a menu page in the flyout and a start page as the detail. The
 * menu raises Navigating with a page type. The handler then creates that page, wraps it in a
 * NavigationPage with bar colors taken from app resources, and closes the flyout.
 */
using System;
using Xamarin.Forms;
using elleDor.UX.Tools;

namespace elleDor.Common.Infrastructure
{
	public class MainMasterDetailPage : FlyoutPage
	{
		public MainMasterDetailPage()
		{
			NavigationPage.SetHasNavigationBar(this, true);
			if (Device.RuntimePlatform == Device.iOS)
			{
				// On iOS the swipe gesture that opens the flyout is turned off.
				IsGestureEnabled = false;
			}
			IconImageSource = "home.png";
		MainMenuPage mmPage = new MainMenuPage();
			mmPage.Navigating += NavigatingHandler;
			Flyout = mmPage;
			NavigateDetail(typeof(StartPage));
		}

		void NavigatingHandler(System.Type type)
		{
			NavigateDetail(type);
			IsPresented = false;
		}

		void NavigateDetail(System.Type type)
		{
			// The type needs a public parameterless constructor and must derive from Page, or
			// CreateInstance or the cast throws.
			Page detail = (Page)Activator.CreateInstance(type);
			Detail = new NavigationPage(detail);
			Detail.SetValue(NavigationPage.BarBackgroundColorProperty, Application.Current.Resources["SecondaryBackgroundColor"]);
			Detail.SetValue(NavigationPage.BarTextColorProperty, Application.Current.Resources["PrimaryTextColor"]);
		}
	}

}
