/*
 * Builds a plain List of SettingsVO items, one per "Setting" child of the "Settings" container,
 * with every public property filled from the element. As a List it raises no change notifications.
 * Parse stops at the first empty "Setting" element.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;

using elleDor.Interfaces;
using elleDor.Services.VO.Tools;
using elleDor.Classes.Tools;

namespace elleDor.Services.Results.Tools
{
  public class SettingsList: List<SettingsVO>, IResult
  {
    public int RecordCount;

    public void Parse(XElement root)
    {
      var containerElement = root.Element("Settings");

      if (containerElement == null) return;

      foreach (var element in containerElement.Elements("Setting"))
      {
        if (element.ToString() == "<Setting></Setting>") { return; }

        var vo = new SettingsVO();

        foreach (PropertyInfo prop in typeof(SettingsVO).GetProperties())
        {
          vo.setPropValue(prop, element);
        }
        Add(vo);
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

    public bool ItemIsLast(SettingsVO o)
    {
      // For example, with 10 settings loaded and RecordCount 10, no item counts as last.
      return IndexOf(o) == Count - 1 && Count < RecordCount;
    }
  }
}
