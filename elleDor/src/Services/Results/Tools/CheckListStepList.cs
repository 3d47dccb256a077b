/*
 * Builds an observable list of CheckListStepVO items from the "CheckListSteps" container. Each
 * item's properties are filled from its "CheckListStep" element, and then its memo text is
 * replaced with a converted copy.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

using elleDor.Interfaces;
using elleDor.Services.VO.Tools;
using elleDor.Classes.Tools;

namespace elleDor.Services.Results.Tools
{
  public class CheckListStepList: ObservableCollection<CheckListStepVO>, IResult
  {
    public int RecordCount;

    public void Parse(XElement root)
    {
      var containerElement = root.Element("CheckListSteps");

      if (containerElement == null) return;

      foreach (var element in containerElement.Elements("CheckListStep"))
      {
        if (element.ToString() == "<CheckListStep></CheckListStep>") { return; }

        var vo = new CheckListStepVO();

        foreach (PropertyInfo prop in typeof(CheckListStepVO).GetProperties())
        {
          vo.setPropValue(prop, element);
        }
        // This runs after the property loop, so the "MemoText" child, passed through
        // gsConvertHTML2Plain, replaces whatever the loop put in MemoText.
        vo.MemoText = XElementExtensions.GetElementValueString(element, "MemoText").gsConvertHTML2Plain();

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

    public bool ItemIsLast(CheckListStepVO o)
    {
      return IndexOf(o) == Count - 1 && Count < RecordCount;
    }
  }
}
