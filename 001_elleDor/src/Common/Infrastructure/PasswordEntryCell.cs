using Xamarin.Forms;

namespace elleDor.Common.Infrastructure
{
	/// <summary>
	/// An entry cell that shows one ● for each character while holding the real text in Value.
	/// </summary>
	public class PasswordEntryCell : EntryCell
	{
		string _value;
		public string Value
		{
			get { return _value; }
			set
			{
				_value = value;
				SetStars();
			}
		}
		/// <summary>
		/// Builds a string of count masking dots; zero or a negative count gives an empty string.
		/// </summary>
		string StarFiller(int count)
		{
			string output = "";
			while (count > 0)
			{
				count--;
				output += "●";
			}
			return output;
		}
		void SetStars()
		{
			// Setting Text raises PropertyChanged again. On that pass the lengths already match,
			// so Value is only trimmed to its own length and nothing changes.
			this.Text = StarFiller(Value.Length);
		}
		public PasswordEntryCell()
		{
			Value = "";
			this.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == "Text")
				{
					// Edits are read from the change in length alone. A longer text appends its
					// last character, and a shorter one keeps the first textLength characters of
					// Value. Pasting several characters at once keeps only the last one.
					int textLength = this.Text.Length;
					string newText = this.Text;
					int valueLength = Value.Length;
					if (textLength > valueLength)
					{
						Value += newText.Substring(textLength - 1);
					}
					else
					{
						Value = Value.Substring(0, textLength);
					}
					SetStars();
				}
			};
		}
	}

}
