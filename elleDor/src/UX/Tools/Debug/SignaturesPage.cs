/*
 * Lists the signatures from SignatureManager as tappable cells and opens the tapped one in an
 * ImagePage. The list is built in the constructor and rebuilt each time the page appears, so it
 * shows what GetSignatures returns when the page is shown again.
 */
using System;
using elleDor.Common;
using Infrastructure;
using Xamarin.Forms;

namespace elleDor.UX.Tools.Debug
{
    public class SignaturesPage : BaseTablePage
    {
        public SignaturesPage()
        {
            Title = "Signatures Page";
            var tableSection = new TableSection("Signatures");
            var signatures = SignatureManager.GetSignatures();
            
            // Each cell captures that iteration's own loop variable, so a tap opens the path of
            // the signature it was built for.
            foreach (var localSign in signatures)
            {
                tableSection.Add(new ActionCell(localSign.Name, () => 
                    OpenSignature(localSign.Path)
                ));
            }

            Table.Root = new TableRoot
            {
                tableSection
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Table.Root.Clear();
            var tableSection = new TableSection("Signatures");
            var signatures = SignatureManager.GetSignatures();
            foreach (var localSign in signatures)
            {
                tableSection.Add(new ActionCell(localSign.Name, () => 
                    OpenSignature(localSign.Path)
                ));
            }
            Table.Root = new TableRoot
            {
                tableSection
            };
        }

        private async void OpenSignature(string path)
        {
            ImagePage page;
            // If the ImagePage constructor cannot open the file, it throws; the tap is then
            // ignored and no page is pushed.
            try
            {
                page = new ImagePage(path);
            }
            catch (Exception)
            {
                return;
            }
            // The page is pushed on the navigation of the IPageInteractionContext returned by Get.
            await this.Get<IPageInteractionContext>().Navigation.PushAsync(page);
        }
    }
}
