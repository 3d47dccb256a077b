/*
 * Date picker subclass that adds nothing to the Xamarin.Forms DatePicker.
 */
using Xamarin.Forms;

namespace Infrastructure
{
	public class elleDorDatePicker : DatePicker
	{
		public elleDorDatePicker()
		{
		}
	}
}
