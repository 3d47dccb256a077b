using System;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using elleDor.Classes.Tools;
using elleDor.Interfaces;

namespace elleDor.Services.VO
{
	/// <summary>
	/// Base class for all lists
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class BaseVOList<T> : ObservableCollection<T>, IResult
    {
		/// <summary>
		/// Total number of records in the server.
		/// </summary>
		public int RecordCount;

		/// <summary>
		/// RecordCount is the server's total, not the number loaded here; it stays 0 until a caller
		/// sets it.
		/// </summary>
		public BaseVOList ()
		{
			RecordCount = 0;
		}

		/// <summary>
		/// Parses the specified XML element and creates a list of T
		/// </summary>
		/// <param name="root">Xml element</param>
		public void Parse(XElement root)
		{
            // nop
        }


        /// <summary>
        /// Only for debugging: returns the content of the list as string
        /// </summary>
        public override string ToString ()
		{
            // Only for debugging. Each item's text is followed by a "----" separator, so an empty
            // list yields the empty text of FastString.
            FastString s = new FastString();
			foreach (T vo in this)
			{
				s.bAppend(vo.ToString());
				s.bAppend("----");

			}
			return s.sString;
		}

		/// <summary>
		/// True only when o is the last loaded item and the server holds more records. Example: 20
		/// loaded of RecordCount 50 gives true for item 20. With an empty list and RecordCount
		/// above 0, IndexOf's -1 equals Count - 1, so this also returns true.
		/// </summary>
		public bool ItemIsLast(T o)
		{
			return (this.IndexOf(o) == (this.Count - 1) && this.Count < RecordCount);
		}
    }
}
