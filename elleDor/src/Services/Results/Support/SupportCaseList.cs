/*
 * Builds an observable list of SupportCaseVO items from the "SupportCases" container. For each
 * "SupportCase" element it walks the VO's public properties: it composes the two address lines and
 * the category line from values already on the VO, and fills the rest from the element. It then
 * sets display colours and the signature name. The colour setup reads the running application's
 * resource dictionary, so Parse needs Application.Current with "PrimaryTextColor" and
 * "SecondaryTextColor" defined.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

using elleDor.Interfaces;
using elleDor.Services.VO.Support;
using elleDor.Classes.Tools;

using Application = Xamarin.Forms.Application;

namespace elleDor.Services.Results.Support
{
  public class SupportCaseList: ObservableCollection<SupportCaseVO>, IResult
  {
    public int RecordCount;

    public void Parse(XElement root)
    {
      var containerElement = root.Element("SupportCases");

      if (containerElement == null) return;

      foreach (var element in containerElement.Elements("SupportCase"))
      {
        if (element.ToString() == "<SupportCase></SupportCase>") { return; }

        var vo = new SupportCaseVO();

        foreach (PropertyInfo prop in typeof(SupportCaseVO).GetProperties())
        {
          switch (prop.Name)
          {
            // This uses only the address properties already on vo, so it sees just those that
            // setPropValue filled before this property came up in the GetProperties loop. For
            // example, Name1 "A", an empty Name2, Street1 "S 1", an empty Street2, postal code
            // "12" and city "C" give "A, S 1, 12 C".
            case "AddressLine":
              var sCustomer = vo.AddressName1;
              if (!string.IsNullOrEmpty(vo.AddressName2))
              {
                sCustomer = sCustomer + " " + vo.AddressName2;
              }
              sCustomer = sCustomer + ", " + vo.AddressStreet1;
              if (!string.IsNullOrEmpty(vo.AddressStreet2))
              {
                sCustomer = sCustomer + " " + vo.AddressStreet2;
              }
              sCustomer = sCustomer + ", " + vo.AddressPostalCode + " " + vo.AddressCity;
              vo.setPropValue(prop, sCustomer);
              break;
            case "ReferenceAddressLine":
              var sReference = vo.ReferenceAddressName1;
              if (!string.IsNullOrEmpty(vo.ReferenceAddressName2))
              {
                sReference = sReference + " " + vo.ReferenceAddressName2;
              }
              sReference = sReference + ", " + vo.ReferenceAddressStreet1;
              if (!string.IsNullOrEmpty(vo.ReferenceAddressStreet2))
              {
                sReference = sReference + " " + vo.ReferenceAddressStreet2;
              }
              sReference = sReference + ", " + vo.ReferenceAddressPostalCode + " " + vo.ReferenceAddressCity;
              vo.setPropValue(prop, sReference);
              break;
            // Each non-empty category is handed to gsAdd with " / ". Like the address lines, this
            // depends on which category properties the loop has already filled.
            case "Categories":
              var sTemp = String.Empty;
              if (!vo.Category1.IsNoE()) { sTemp = sTemp.gsAdd(vo.Category1, " / "); }
              if (!vo.Category2.IsNoE()) { sTemp = sTemp.gsAdd(vo.Category2, " / "); }
              if (!vo.Category3.IsNoE()) { sTemp = sTemp.gsAdd(vo.Category3, " / "); }
              vo.setPropValue(prop, sTemp);
              break;
            default:
              vo.setPropValue(prop, element);
              break;
          }
        }
        vo.CompletedTextColor = DataTypeFunctions.GetHexString(
            (Xamarin.Forms.Color)Application.Current.Resources["PrimaryTextColor"]);
        if (vo.IsCompleted)
        {
          vo.CompletedTextColor = DataTypeFunctions.GetHexString(
            (Xamarin.Forms.Color)Application.Current.Resources["SecondaryTextColor"]);
        }
        // Empty status or priority colours are replaced by the transparent hex string, so these
        // properties hold a colour string after Parse.
        if (string.IsNullOrEmpty(vo.StatusColor))
        {
          vo.StatusColor = DataTypeFunctions.GetHexString(ColorConstants.Transparent);
        }
        if (string.IsNullOrEmpty(vo.PriorityColor))
        {
          vo.PriorityColor = DataTypeFunctions.GetHexString(ColorConstants.Transparent);
        }
        // This is taken from the child element "esbSignatureName" after the property loop, so it
        // replaces anything the loop assigned to CustomerSignatureName.
        vo.CustomerSignatureName = XElementExtensions.GetElementValueString(element, "esbSignatureName");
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

    public bool ItemIsLast(SupportCaseVO o)
    {
      try
      {
        var ibMaxIndex = IndexOf(o) == Count - 1;
        var ibCountLessRecordCount = Count < RecordCount;
        return (ibMaxIndex && ibCountLessRecordCount);
      }
      catch (Exception)
      {
        // Any exception while comparing positions makes the item count as the last one.
        return true;
      }
    }
  }
}
