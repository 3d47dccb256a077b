/*
 * View model that only passes its app and page context to the base class; it declares a
 * GoToSettings command property and a public check flag, initially true.
 */
using System.Runtime.CompilerServices;
using elleDor.Resources;
using elleDor.Interfaces;
using System.Windows.Input;
using Xamarin.Forms;
using elleDor.UX.Base;
using Infrastructure;

namespace elleDor.Views.Tools
{
    public class MainMenuPageView : BaseViewModel
    {
        public ICommand GoToSettings { get; }
        public bool check = true;
        public MainMenuPageView(IApp app, IPageInteractionContext context) : base(app, context)
        {
        }
    }
}
