/*
 * View model that passes its app and context to the base class and then calls Initialize with the
 * current page.
 */
using Xamarin.Forms;
using elleDor.Interfaces;
using elleDor.Common.Infrastructure;
using Infrastructure;

namespace elleDor.Views.Tools
{
    public class MemoTextView : BaseViewModel
    {
        public MemoTextView(IApp app, IPageInteractionContext context) : base(app, context)
        {
            Initialize(Context.CurrentPage);
        }
    }
}
