/*
 * Builds an observable list of EmployeeTimeVO items from the "EmployeeTimes" container. After each
 * item's properties are filled from its element, the item gets display colours: a stopwatch colour
 * that depends on whether the stopwatch is running, and a fallback activity colour.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

using elleDor.Interfaces;
using elleDor.Services.VO.Tools;
using elleDor.Classes.Tools;

namespace elleDor.Services.Results.Tools
{
  public class EmployeeTimesList: ObservableCollection<EmployeeTimeVO>, IResult
  {
    public int RecordCount;

    public void Parse(XElement root)
    {
      var containerElement = root.Element("EmployeeTimes");

      if (containerElement == null) return;

      foreach (var element in containerElement.Elements("EmployeeTime"))
      {
        if (element.ToString() == "<EmployeeTime></EmployeeTime>") { return; }

        var vo = new EmployeeTimeVO();

        foreach (PropertyInfo prop in typeof(EmployeeTimeVO).GetProperties())
        {
          vo.setPropValue(prop, element);
        }
        // The stopwatch colour is reset to transparent after the property loop, so any value the
        // element supplied is dropped.
        vo.StopWatchColor = DataTypeFunctions.GetHexString(ColorConstants.Transparent);
        if (string.IsNullOrEmpty(vo.ActivityColor))
        {
          vo.ActivityColor = DataTypeFunctions.GetHexString(ColorConstants.Transparent);
        }
        // A running stopwatch switches its colour to green.
        if (vo.StopWatchActive)
        {
          vo.StopWatchColor = DataTypeFunctions.GetHexString(ColorConstants.Green);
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

    public bool ItemIsLast(EmployeeTimeVO o)
    {
      return IndexOf(o) == Count - 1 && Count < RecordCount;
    }
  }
}
