/*
 * Popup showing a wrapping message above a progress bar, on top of the title set up by the
 * TitlePopup constructor, which runs first. Message and Progress read and write the child controls
 * directly.
 */
using Xamarin.Forms;

namespace Infrastructure
{
	public class ProgressPopup : TitlePopup
	{
		Label _message;
		ProgressBar _progress;

		public string Message
		{
			get
			{
				return _message.Text;
			}

			set
			{
				_message.Text = value;
			}
		}

		public double Progress
		{
			get
			{
				return _progress.Progress;
			}

			// ProgressBar works with a fraction from 0 to 1; for example 0.25 shows a
			// quarter-filled bar.
			set
			{
				_progress.Progress = value;
			}
		}

		public ProgressPopup()
		{
			var layout = new StackLayout()
			{
				Spacing = 0
			};

			// Colours come from application resources, so these keys must exist before a popup is
			// built, or the indexer throws.
			_message = new Label
			{
				LineBreakMode = LineBreakMode.WordWrap,
				TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
				BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"]
			};

			_progress = new ProgressBar
			{
				ProgressColor = (Color)Application.Current.Resources["AccentBackgroundColor"],
				Margin = new Thickness(0, 30)
			};

			layout.Children.Add(_message);
			layout.Children.Add(_progress);

			Content = layout;
			// Replaces the accent background that the TitlePopup constructor gave the popup.
			BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"];
		}
	}
}
