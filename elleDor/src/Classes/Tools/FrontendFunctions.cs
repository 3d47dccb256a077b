/*
 * UI helpers for Xamarin.Forms pages: button highlighting from app resources, picker item lists,
 * and an animated busy progress bar. The static ProgressBarActive flag, shared by all pages,
 * controls the bar. StartDynamicProgressBar sets the flag and runs a loop that keeps animating
 * until StopDynamicProgressBar clears it. Stop also hides the InfoToastView that start added to
 * the page. While a bar is running, another start through the page overload does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Infrastructure;
using elleDor.UX.Tools.MessageBoxes;
using elleDor.Views;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using ProgressBar = Xamarin.Forms.ProgressBar;

namespace elleDor.Classes.Tools
{
    public class FrontendFunctions
    {
        /// <summary>
        /// The animation loop checks this flag once per step, so clearing it ends the loop after
        /// the current step finishes.
        /// </summary>
        public static bool ProgressBarActive;
        /// <summary>
        /// An enabled button starts from SecondaryBackgroundColor and a disabled one from
        /// PrimaryBackgroundColor. When value is true, that background is replaced by green, or
        /// green-gray when disabled, at opacity opa. Both resource keys must exist, or the resource
        /// lookup throws.
        /// </summary>
        public static void SetButtonHightlighted(Button button, bool value, double opa = 0.5)
        {
            if (button.IsEnabled)
            {
                button.BackgroundColor = (Color)Application.Current.Resources["SecondaryBackgroundColor"];
                if (value) button.BackgroundColor = ColorConstants.Green.ToOpacity(opa);
            }
            else
            {
                button.BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"];
                if (value) button.BackgroundColor = ColorConstants.GreenGray.ToOpacity(opa);
            }
        }

        public static void SetMemoButton(Button button, string Value)
        {
            button.Style = (Style)Application.Current.Resources["MemoEmptyButton"];

            // A non-empty Value switches the button to the MemoButton style and turns on the
            // highlight, so a memo with text stands out.
            if (!Value.IsNoE()) button.Style = (Style)Application.Current.Resources["MemoButton"];

            SetButtonHightlighted(button, !Value.IsNoE(), 0.5);
        }

        /// <summary>
        /// Only the first character of splitchar is used as the delimiter. For example, "a;b;;c"
        /// yields a, b, an empty item, and c, with emptytext placed first when addempty is true. A
        /// null values throws.
        /// </summary>
        public static IList GetPickerItems(string values, string splitchar = ";", bool addempty = false, string emptytext = " - auswählen - ")
        {
            IList lst = new List<string>();

            if (addempty) lst.Add(emptytext);
            foreach (var item in values.Split(splitchar[0]))
            {
                lst.Add(item);
            }

            return lst;
        }

        

        /// <summary>
        /// Sets ProgressBarActive before starting the loop, so a repeated call is ignored. The loop
        /// is started without being awaited, so this method returns at once while the bar keeps
        /// animating. sItemName must name a ProgressBar on the page.
        /// </summary>
        public static async Task StartDynamicProgressBar(BaseContentPage oPage, BaseViewModel view, string sItemName = "esbAsyncLoadingBar", string toastMessage = "")
        {
            if (ProgressBarActive == false)
            {
                ProgressBarActive = true;
                StartDynamicProgressBar((ProgressBar)oPage.FindByName(sItemName), oPage.BackgroundColor, oPage, toastMessage).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Runs the animation until ProgressBarActive is false. When a page is given, an
        /// InfoToastView with toastMessage is added and shown first. Any exception ends the loop
        /// without a message.
        /// </summary>
        public static async Task StartDynamicProgressBar(ProgressBar oBar, Color oPageBackgroundColor, BaseContentPage oPage = null, string toastMessage = "")
        {
            if (oBar == null) return;

            try
            {
                if (oPage != null)
                {
                    InfoToastView toast = new InfoToastView(toastMessage);
                    oPage.AddView(toast);
                    await toast.ShowView(ColorConstants.RandomColorOpa(0.05));
                }

                Easing animation = Easing.CubicInOut;
                var rand = new Random();

                // The starting color index, from 0 to 9, picks an entry from barColors below.
                int barcolor = DataTypeFunctions.GetRandomInt(0, 9);

                oBar.BackgroundColor = oPageBackgroundColor;
                oBar.IsVisible = ProgressBarActive;

                double progress = 0;

                Dictionary<int, Color> barColors = new Dictionary<int, Color>
                { { 0, Color.FromHex("#009EE0") },
                  { 1, Color.FromHex("#FFE8AA") },
                  { 2, Color.FromHex("#FF9900") },
                  { 3, Color.FromHex("#FF6666") },
                  { 4, Color.FromHex("#4B7059") },
                  { 5, Color.FromHex("#6666FF") },
                  { 6, Color.FromHex("#C7C7FF") },
                  { 7, Color.FromHex("#94E0B3") },
                  { 8, Color.FromHex("#32CD32") },
                  { 9, Color.FromHex("#B5B5B5") }
                };

                while (ProgressBarActive)
                {
                    // The previous progress color becomes the background, so each step paints the
                    // new color over the last one.
                    oBar.BackgroundColor = oBar.ProgressColor;
                    oBar.ProgressColor = barColors[barcolor].ToOpacity();

                    // Progress grows by a random step between 0.01 and 0.8 and is capped at 1.
                    // After a full bar it restarts at 0; for example, 0.7 + 0.5 is capped to 1,
                    // drawn full, then reset.
                    progress += DataTypeFunctions.GetRandomNumber(0.01, 0.8, rand);

                    if (progress >= 1) progress = 1;

                    // fix android progressbar issue	
                    if (CommonFunctions.IsAndroid())
                    {
                        // On Android the value is set directly after a 50 ms pause; other
                        // platforms animate it with ProgressTo over 100 ms using CubicInOut.
                        await Task.Delay(50);
                        oBar.Progress = progress;
                    }
                    else
                    {
                        await oBar.ProgressTo(progress, 100, animation);
                    }

                    // Later colors are drawn with bounds 0 and 5 instead of 0 and 9.
                    barcolor = DataTypeFunctions.GetRandomInt(0, 5);

                    if (progress == 1) progress = 0;

                    // If stop was requested during this step, the bar is cleared so it is not left
                    // partly filled.
                    if (!ProgressBarActive) oBar.Progress = 0;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears the shared flag first so the running loop stops at its next check. It then hides
        /// every InfoToastView among the children of the page content, which must be a Grid or the
        /// cast throws. Returns true on every path that completes.
        /// </summary>
        public static async Task<bool> StopDynamicProgressBar(BaseContentPage oPage, BaseViewModel view, string sItemName = "esbAsyncLoadingBar")
        {
            ProgressBarActive = false;

            ProgressBar oBar = (ProgressBar)oPage.FindByName(sItemName);

            if (oPage != null)
            {
                foreach (var view1 in ((Grid)oPage.Content).Children.Where(x => x.GetType() == typeof(InfoToastView)))
                {
                    ((InfoToastView)view1).HideView();
                }
            }

            if (oBar == null) return true;

            oBar.IsVisible = ProgressBarActive;

            return true;
        }
    }
}
