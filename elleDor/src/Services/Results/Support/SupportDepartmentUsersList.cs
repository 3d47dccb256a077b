/*
 * Builds an observable list of SupportDepartmentUserVO items from the "SupportDepartmentUsers"
 * container, creating one VO per "SupportDepartmentUser" child and filling all its public
 * properties from that element. Items are appended to any already present.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

using elleDor.Interfaces;
using elleDor.Services.VO.Support;
using elleDor.Classes.Tools;

namespace elleDor.Services.Results.Support
{
  public class SupportDepartmentUsersList: ObservableCollection<SupportDepartmentUserVO>, IResult
  {
    public int RecordCount;

    public void Parse(XElement root)
    {
      var containerElement = root.Element("SupportDepartmentUsers");

      if (containerElement == null) return;

      foreach (var element in containerElement.Elements("SupportDepartmentUser"))
      {
        if (element.ToString() == "<SupportDepartmentUser></SupportDepartmentUser>") { return; }

        var vo = new SupportDepartmentUserVO();

        foreach (PropertyInfo prop in typeof(SupportDepartmentUserVO).GetProperties())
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

    public bool ItemIsLast(SupportDepartmentUserVO o)
    {
      // IndexOf returns the first matching position, so an item that is also stored earlier in the
      // list is not reported as last.
      return IndexOf(o) == Count - 1 && Count < RecordCount;
    }
  }
}
