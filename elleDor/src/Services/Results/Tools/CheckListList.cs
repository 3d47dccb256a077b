/*
 * Builds an observable list of CheckListVO items from the "CheckLists" container. After its
 * properties are filled from the element, each item gets header and footer captions, which the
 * element can replace with its own alternate captions.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

using elleDor.Interfaces;
using elleDor.Services.VO.Tools;
using elleDor.Classes.Tools;

namespace elleDor.Services.Results.Tools
{
  public class CheckListList: ObservableCollection<CheckListVO>, IResult
  {
    public int RecordCount;

    public void Parse(XElement root)
    {
      var containerElement = root.Element("CheckLists");

      if (containerElement == null) return;

      foreach (var element in containerElement.Elements("CheckList"))
      {
        if (element.ToString() == "<CheckList></CheckList>") { return; }

        var vo = new CheckListVO();

        foreach (PropertyInfo prop in typeof(CheckListVO).GetProperties())
        {
          vo.setPropValue(prop, element);
        }
        // The fixed captions are set after the property loop, so they replace any description the
        // element supplied. A non-empty alternate caption then takes their place.
        vo.HeaderTextDesc = "Vortext";
        vo.FooterTextDesc = "Nachtext";
        if (!vo.AlternateHeaderTextDesc.IsNoE())
        {
          vo.HeaderTextDesc = vo.AlternateHeaderTextDesc;
        }
        if (!vo.AlternateFooterTextDesc.IsNoE())
        {
          vo.FooterTextDesc = vo.AlternateFooterTextDesc;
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

    public bool ItemIsLast(CheckListVO o)
    {
      return IndexOf(o) == Count - 1 && Count < RecordCount;
    }
  }
}
