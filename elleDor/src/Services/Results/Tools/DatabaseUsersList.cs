/*
 * Builds an observable list of DatabaseUserVO items from the "DatabaseUsers" container, one per
 * "DatabaseUser" child, with all public properties of each VO filled from its element. Parse
 * appends to existing items, and a missing container leaves the list as it was.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

using elleDor.Interfaces;
using elleDor.Services.VO.Tools;
using elleDor.Classes.Tools;

namespace elleDor.Services.Results.Tools
{
  public class DatabaseUsersList: ObservableCollection<DatabaseUserVO>, IResult
  {
    public int RecordCount;

    public void Parse(XElement root)
    {
      var containerElement = root.Element("DatabaseUsers");

      if (containerElement == null) return;

      foreach (var element in containerElement.Elements("DatabaseUser"))
      {
        if (element.ToString() == "<DatabaseUser></DatabaseUser>") { return; }

        var vo = new DatabaseUserVO();

        foreach (PropertyInfo prop in typeof(DatabaseUserVO).GetProperties())
        {
          vo.setPropValue(prop, element);
        }
        this.Add(vo);
      }
    }

    public override string ToString()
    {
      var output = new FastString();

      foreach (var item in this)
      {
        output.bAppend(item.ToString(false));
        output.bAppend("----");
      }

      return output.sString;
    }

    public bool ItemIsLast(DatabaseUserVO o)
    {
      // This is true only for the final loaded item while fewer items are loaded than RecordCount.
      return IndexOf(o) == Count - 1 && Count < RecordCount;
    }
  }
}
