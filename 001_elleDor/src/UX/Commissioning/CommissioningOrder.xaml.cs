using Infrastructure;
using Xamarin.Forms;

namespace elleDor.UX.Commissioning
{
	public partial class CommissioningOrderPage : BaseContentPage
	{
	}
}
