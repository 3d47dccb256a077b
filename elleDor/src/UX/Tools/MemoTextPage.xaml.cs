/*
 * Shows a modal editor pre-filled with text and lets a caller await the outcome. WaitForResult
 * returns a task that completes with true after the confirm button and with false after cancel or
 * any other way of leaving. The task completes in OnDisappearing once the page is off the modal
 * stack, and Text holds the edited value only after confirm.
 */
using elleDor.Classes.Tools;
using elleDor.Common;
using elleDor.Interfaces;
using Infrastructure;
using elleDor.Views.Tools;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.TizenSpecific;

using elleDor.Resources;

namespace elleDor.UX.Tools
{
    public partial class MemoTextPage : BaseContentPage
    {
        /// <summary>
        /// Assigned only by the confirm handler, so it stays null after cancel or back navigation.
        /// </summary>
        public string Text { get; set; }

        private MemoTextView vm;

        //for the ResultWaiter:
        private TaskCompletionSource<bool> _taskCompletionSource;
        /// <summary>
        /// Starts false so that leaving the page by any path other than confirm yields false.
        /// </summary>
        private bool _result;
        public MemoTextPage(string text, string headerTextDesc = "Memotext")
        {
            InitializeComponent();

            TitleText.Text = headerTextDesc;
            MemoEditor.Text = text;

            //for the ResultWaiter:
            _result = false;
            _taskCompletionSource = new TaskCompletionSource<bool>();

            BindingContext = vm = new MemoTextView(this.Get<IApp>(), this.Get<IPageInteractionContext>());
        }

        void CancelClickedHandler(object sender, EventArgs e)
        {
            CloseWithResult(false);
        }

        void ConfirmedClickedHandler(object sender, EventArgs e)
        {
            Text = MemoEditor.Text;
            CloseWithResult(true);
        }
        private void CloseWithResult(bool result)
        {
            _result = result;

            // Pops without animation; the waiting task is completed later in OnDisappearing, not
            // here.
            this.Get<IPageInteractionContext>().Navigation.PopModalAsync(false);
        }
        // for the ResultWaiter:
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The page may disappear more than once, e.g. when covered by another page; only
            // complete the wait once the page has left the modal stack.
            if (Navigation.ModalStack.Contains(this))
                return;
            // TrySetResult does nothing once the task has completed, so later disappearances
            // cannot throw.
            _taskCompletionSource.TrySetResult(_result);
        }
        public Task<bool> WaitForResult()
        {
            return _taskCompletionSource.Task;
        }
    }
}
