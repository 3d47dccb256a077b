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
					// Edits are read from the change in length. A longer text keeps Value's
					// characters in place of the dots, in order, and stores every other character
					// where it was typed or pasted. A shorter one keeps the first textLength
					// characters of Value.
					int textLength = this.Text.Length;
					string newText = this.Text;
					int valueLength = Value.Length;
					if (textLength > valueLength)
					{
						string rebuilt = "";
						int used = 0;
						foreach (char c in newText)
						{
							if (c == '●' && used < valueLength)
								rebuilt += Value[used++];
							else
								rebuilt += c;
						}
						Value = rebuilt;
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
