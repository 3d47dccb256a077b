/*
 * Builds an observable list of SupportCaseStateVO items, one per "SupportCaseState" child of the
 * "SupportCaseStates" container, by handing every public property of a new VO to setPropValue
 * together with that element. An empty container or a missing one adds nothing.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

using elleDor.Interfaces;
using elleDor.Services.VO.Support;
using elleDor.Classes.Tools;

namespace elleDor.Services.Results.Support
{
  public class SupportCaseStateList: ObservableCollection<SupportCaseStateVO>, IResult
  {
    public int RecordCount;

    public void Parse(XElement root)
    {
      var containerElement = root.Element("SupportCaseStates");

      if (containerElement == null) return;

      foreach (var element in containerElement.Elements("SupportCaseState"))
      {
        if (element.ToString() == "<SupportCaseState></SupportCaseState>") { return; }

        var vo = new SupportCaseStateVO();

        foreach (PropertyInfo prop in typeof(SupportCaseStateVO).GetProperties())
        {
          vo.setPropValue(prop, element);
        }
        this.Add(vo);
      }
    }

    public override string ToString()
    {
      // Each item is written with ToString(false) and followed by a "----" marker, including the
      // last item.
      var output = new FastString();

      foreach (var item in this)
      {
        output.bAppend(item.ToString(false));
        output.bAppend("----");
      }

      return output.sString;
    }

    public bool ItemIsLast(SupportCaseStateVO o)
    {
      return IndexOf(o) == Count - 1 && Count < RecordCount;
    }
  }
}
