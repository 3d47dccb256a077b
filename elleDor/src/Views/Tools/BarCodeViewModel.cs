/*
 * View model that keeps the app and page context it is built with and binds ApplyBarCodesCommand
 * to ApplyBarCodes, which runs its check inside a try block and shows any exception's message
 * through the common error message.
 */
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Common.Infrastructure;
using System;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Resources;
using elleDor.Services.VO.Tools;
using elleDor.Services.Results.Tools;
using Infrastructure;

namespace elleDor.Views.Tools
{
    public class BarCodeViewModel : BaseViewModel
    {
        #region Fields
        /// <summary>
        /// Copies of the constructor arguments, which are also passed to the base class.
        /// </summary>
        private IPageInteractionContext _context;
        private IApp _app;
        public IWebServiceClient _webServiceClient;
        public int Timeout { get; set; }
        #endregion Fields

        #region Commands
        public ICommand ApplyBarCodesCommand { get; }
        #endregion Commands
        #region Lifecycle

        public BarCodeViewModel(IApp app, IPageInteractionContext context) : base(app, context)
        {
            _context = context;
            _app = app;

            ApplyBarCodesCommand = new AsyncCommand(ApplyBarCodes);
        }

        #endregion Lifecycle

        #region Private Methods

        /// <summary>
        /// Exceptions raised inside are caught and reported with ShowErrorMessage instead of
        /// reaching the command.
        /// </summary>
        private async Task ApplyBarCodes()
        {
            try
            {
                // Serveradresse
                if (string.IsNullOrEmpty("dsa"))
                    throw new Exception("Bitte Serveradresse ausfüllen!");
            }
            catch (Exception E)
            {
                await _CommonFunctions.ShowErrorMessage(E.Message);
            }
        }
        #endregion Private Methods
    }
}
