/*
 * Builds an observable list of SupportDepartmentVO items from the "SupportDepartments" container,
 * one per "SupportDepartment" child, with every public property filled from the element. ToString
 * joins the items' texts, and ItemIsLast tells whether more records exist beyond the loaded ones.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

using elleDor.Interfaces;
using elleDor.Services.VO.Support;
using elleDor.Classes.Tools;

namespace elleDor.Services.Results.Support
{
  public class SupportDepartmentsList: ObservableCollection<SupportDepartmentVO>, IResult
  {
    public int RecordCount;

    public void Parse(XElement root)
    {
      var containerElement = root.Element("SupportDepartments");

      if (containerElement == null) return;

      foreach (var element in containerElement.Elements("SupportDepartment"))
      {
        if (element.ToString() == "<SupportDepartment></SupportDepartment>") { return; }

        var vo = new SupportDepartmentVO();

        foreach (PropertyInfo prop in typeof(SupportDepartmentVO).GetProperties())
        {
          vo.setPropValue(prop, element);
        }
        // Each Add raises its own collection-changed notification, so bound views update item by
        // item while Parse runs.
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

    public bool ItemIsLast(SupportDepartmentVO o)
    {
      return IndexOf(o) == Count - 1 && Count < RecordCount;
    }
  }
}
