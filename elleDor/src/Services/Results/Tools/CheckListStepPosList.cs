/*
 * Builds a plain List of CheckListStepPosVO items from the "CheckListStepPositions" container.
 * Because it derives from List rather than ObservableCollection, it raises no change
 * notifications. Each item's properties are filled from the element, then its two memo texts are
 * converted and its row highlight is set.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;

using elleDor.Interfaces;
using elleDor.Services.VO.Tools;
using elleDor.Classes.Tools;

namespace elleDor.Services.Results.Tools
{
  public class CheckListStepPosList: List<CheckListStepPosVO>, IResult
  {
    public int RecordCount;

    public void Parse(XElement root)
    {
      var containerElement = root.Element("CheckListStepPositions");

      if (containerElement == null) return;

      foreach (var element in containerElement.Elements("CheckListStepPos"))
      {
        if (element.ToString() == "<CheckListStepPos></CheckListStepPos>") { return; }

        var vo = new CheckListStepPosVO();

        foreach (PropertyInfo prop in typeof(CheckListStepPosVO).GetProperties())
        {
          vo.setPropValue(prop, element);
        }

        // Both memos are read again after the property loop and overwrite whatever the loop
        // assigned.
        vo.MemoText = XElementExtensions.GetElementValueString(element, "MemoText").gsConvertHTML2Plain();
        vo.StepPosValueMemo = XElementExtensions.GetElementValueString(element, "StepPosValueMemo").gsConvertHTML2Plain();
        // The highlight colour starts as transparent and takes the element's "HighlightColor" only
        // when "HighlightRow" is true and that colour text is non-empty. A missing "HighlightRow"
        // counts as false.
        vo.HighlightColor = DataTypeFunctions.GetHexString(Xamarin.Forms.Color.Transparent);
        vo.HighlightRow = XElementExtensions.GetElementValueBoolean(element, "HighlightRow", false);
        if (vo.HighlightRow && !string.IsNullOrEmpty(XElementExtensions.GetElementValueString(element, "HighlightColor")))
        {
          vo.HighlightColor = XElementExtensions.GetElementValueString(element, "HighlightColor");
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

    public bool ItemIsLast(CheckListStepPosVO o)
    {
      return IndexOf(o) == Count - 1 && Count < RecordCount;
    }
  }
}
