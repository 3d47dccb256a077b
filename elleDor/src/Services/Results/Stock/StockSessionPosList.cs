/*
 * Builds an observable list of StockSessionPosVO items from the "StockSessionPositions" container.
 * Each item's public properties are filled from its "StockSessionPos" element, and a display
 * colour is then derived from the item's state.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

using elleDor.Interfaces;
using elleDor.Services.VO.Stock;
using elleDor.Classes.Tools;

namespace elleDor.Services.Results.Stock
{
  public class StockSessionPosList: ObservableCollection<StockSessionPosVO>, IResult
  {
    public int RecordCount;

    public void Parse(XElement root)
    {
      var containerElement = root.Element("StockSessionPositions");

      if (containerElement == null) return;

      foreach (var element in containerElement.Elements("StockSessionPos"))
      {
        // An element whose text is exactly this empty open/close pair ends Parse at once: items
        // added before it stay, and later siblings are never read.
        if (element.ToString() == "<StockSessionPos></StockSessionPos>") { return; }

        var vo = new StockSessionPosVO();
        foreach (PropertyInfo prop in typeof(StockSessionPosVO).GetProperties())
        {
          vo.setPropValue(prop, element);
        }

        // Only states 0, 1 and 2 get a fixed hex colour, so any other PosState keeps whatever
        // StateColor already held.
        if (vo.PosState == 2) {vo.StateColor = "#FF6666";}
        if (vo.PosState == 0) {vo.StateColor = "#B5B5B5";}
        if (vo.PosState == 1) {vo.StateColor = "#94E0B3";}

        if (vo.VariantInfo.IsNoE())
        {
          vo.VariantInfo = null;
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

    public bool ItemIsLast(StockSessionPosVO o)
    {
      return IndexOf(o) == Count - 1 && Count < RecordCount;
    }
  }
}
