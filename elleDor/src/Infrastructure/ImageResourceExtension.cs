/*
 * Turns an image file name into an embedded-resource ImageSource by prefixing the shared images
 * namespace, from XAML or, through GetImageSource, from code.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Infrastructure
{
	[ContentProperty(nameof(Source))]
	class ImageResourceExtension : IMarkupExtension
	{
		public string Source { get; set; }

		public object ProvideValue(IServiceProvider serviceProvider)
		{
			if (Source == null)
			{
				// With no name set, XAML receives no image.
				return null;
			}

			return ImageSource.FromResource("elleDor.Resources.Images." + Source);
		}

		public static ImageSource GetImageSource(string name)
        {
			// The assembly holding CommonFunctions is named so the lookup searches that assembly.
			return ImageSource.FromResource("elleDor.Resources.Images." + name, typeof(elleDor.Classes.Tools.CommonFunctions).GetTypeInfo().Assembly);
        }
	}
}
