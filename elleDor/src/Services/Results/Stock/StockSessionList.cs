/*
 * Builds an observable list of StockSessionVO items, one per "StockSession" child of the
 * "StockSessions" container, and can render the list as text. Parse adds to what is already loaded
 * without clearing it, and it leaves the list unchanged when the container is missing.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

using elleDor.Interfaces;
using elleDor.Services.VO.Stock;
using elleDor.Classes.Tools;

namespace elleDor.Services.Results.Stock
{
  public class StockSessionList: ObservableCollection<StockSessionVO>, IResult
  {
    public int RecordCount;

    public void Parse(XElement root)
    {
      var containerElement = root.Element("StockSessions");

      if (containerElement == null) return;

      foreach (var element in containerElement.Elements("StockSession"))
      {
        if (element.ToString() == "<StockSession></StockSession>") { return; }

        var vo = new StockSessionVO();

        foreach (PropertyInfo prop in typeof(StockSessionVO).GetProperties())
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

    public bool ItemIsLast(StockSessionVO o)
    {
      // For example, with 20 items loaded and RecordCount 57, the item at index 19 gives true,
      // while a RecordCount of 20, or its default of 0, gives false.
      return IndexOf(o) == Count - 1 && Count < RecordCount;
    }

  }
}
