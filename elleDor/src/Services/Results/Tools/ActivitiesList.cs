/*
 * Builds an observable list of ActivityVO items from the "Activities" container, one per
 * "Activity" child, with every public property filled from that element. It renders as text and
 * reports whether a given item is the last loaded one.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

using elleDor.Interfaces;
using elleDor.Services.VO.Tools;
using elleDor.Classes.Tools;

namespace elleDor.Services.Results.Tools
{
  public class ActivitiesList: ObservableCollection<ActivityVO>, IResult
  {
    /// <summary>
    /// Parse never sets this field. It stays 0 unless it is assigned from outside, and at 0
    /// ItemIsLast is always false.
    /// </summary>
    public int RecordCount;

    public void Parse(XElement root)
    {
      var containerElement = root.Element("Activities");

      if (containerElement == null) return;

      foreach (var element in containerElement.Elements("Activity"))
      {
        if (element.ToString() == "<Activity></Activity>") { return; }

        var vo = new ActivityVO();

        foreach (PropertyInfo prop in typeof(ActivityVO).GetProperties())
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

    public bool ItemIsLast(ActivityVO o)
    {
      return IndexOf(o) == Count - 1 && Count < RecordCount;
    }
  }
}
