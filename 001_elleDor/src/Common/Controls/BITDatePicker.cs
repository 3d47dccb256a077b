using Xamarin.Forms;

namespace elleDor.Common.Controls
{
	/// <summary>
	/// A plain subclass of DatePicker, so platform renderers can target it on its own.
	/// </summary>
	public class BITDatePicker : DatePicker
	{
		public BITDatePicker()
		{
		}
	}
}
