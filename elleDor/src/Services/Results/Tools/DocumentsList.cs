/*
 * Builds an observable list of DocumentVO items from the "Documents" container. Each item's
 * properties are filled from the element, and the element's "DocData" text is then kept as Base64
 * and decoded into bytes.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

using elleDor.Interfaces;
using elleDor.Services.VO.Tools;
using elleDor.Classes.Tools;

namespace elleDor.Services.Results.Tools
{
  public class DocumentsList: ObservableCollection<DocumentVO>, IResult
  {
    public int RecordCount;

    public void Parse(XElement root)
    {
      var containerElement = root.Element("Documents");

      if (containerElement == null) return;

      foreach (var element in containerElement.Elements("Document"))
      {
        if (element.ToString() == "<Document></Document>") { return; }

        var vo = new DocumentVO();

        foreach (PropertyInfo prop in typeof(DocumentVO).GetProperties())
        {
          vo.setPropValue(prop, element);
        }

        vo.DocumentBase64 = XElementExtensions.GetElementValueString(element, "DocData");
        // Invalid Base64 makes Convert.FromBase64String throw a FormatException out of Parse,
        // leaving the items added before it in place. Empty text leaves DocumentData as it was.
        if (!string.IsNullOrEmpty(vo.DocumentBase64))
        {
          vo.DocumentData = Convert.FromBase64String(vo.DocumentBase64);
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

    public bool ItemIsLast(DocumentVO o)
    {
      return IndexOf(o) == Count - 1 && Count < RecordCount;
    }
  }
}
