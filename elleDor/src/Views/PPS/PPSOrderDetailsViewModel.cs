/*
 * Holds the production order passed in and the web service client from the app's service registry
 * for an order detail page, then binds the view model to the current page through Initialize.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services;
using elleDor.Services.Results.Commissioning;
using elleDor.Services.VO.PPS;
using elleDor.Services.VO.Commissioning;  
using Infrastructure;
using Xamarin.Forms;
using static elleDor.Services.WebServiceRequest;

namespace elleDor.Views.PPS
{
	public class PPSOrderDetailsViewModel : BaseViewModel
	{
		IPageInteractionContext _context;
		public IWebServiceClient _webServiceClient;

		public PPSOrderVO _ppsorder { get; set; }

		public PPSOrderDetailsViewModel(IApp app, IPageInteractionContext context, PPSOrderVO ppsorder) : base(app, context)
		{
			_ppsorder = ppsorder;

			_context = context;
			_webServiceClient = App.Services.GetService<IWebServiceClient>();

			Initialize(context.CurrentPage);
		}
	}
}
