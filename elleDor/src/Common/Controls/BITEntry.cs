/*
 * Text entry subclass that adds nothing to the Xamarin.Forms Entry.
 */
using Xamarin.Forms;

namespace elleDor.Common.Controls
{
	public class BITEntry : Entry
	{
		public BITEntry()
		{
		}
	}
}
