/*
 * Builds an observable list of SupportCaseBookingsVO items from the "SupportCaseBookings"
 * container and offers summary values over the loaded items. Each summary property scans the list
 * from the start on every read, so its answer always follows the current contents.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

using elleDor.Interfaces;
using elleDor.Services.VO.Support;
using elleDor.Classes.Tools;

namespace elleDor.Services.Results.Support
{
  public class SupportCaseBookingsList: ObservableCollection<SupportCaseBookingsVO>, IResult
  {
    public int RecordCount;

    public bool HasBooked 
    {
      get 
      {
        foreach (var item in this)
        {
          if (item.Booked) {return true;}
        }
        return false;
      }    
    }
    public bool HasChecked
    {
      get
      {
        foreach (var item in this)
        {
          if (item.Selected) { return true; }
        }
        return false;
      } 
    }
    /// <summary>
    /// Returns the OrderID of the first item, in list order, whose OrderID is above 0, or 0 when no
    /// item has one.
    /// </summary>
    public int BookedOrderID
    {
      get
      {
        foreach (var item in this)
        {
          if (item.OrderID > 0) { return item.OrderID; }
        }
        return 0;
      }
    }

    public void Parse(XElement root)
    {
      var containerElement = root.Element("SupportCaseBookings");

      if (containerElement == null) return;

      foreach (var element in containerElement.Elements("SupportCaseBooking"))
      {
        if (element.ToString() == "<SupportCaseBooking></SupportCaseBooking>") { return; }

        var vo          = new SupportCaseBookingsVO();

        foreach (PropertyInfo prop in typeof(SupportCaseBookingsVO).GetProperties())
        {
          switch (prop.Name)
          {
            default:
              vo.setPropValue(prop, element);
              break;
          }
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

    public bool ItemIsLast(SupportCaseBookingsVO o)
    {
      // An empty list also gives true whenever RecordCount is above 0, because IndexOf returns -1
      // for a missing item and Count - 1 is then -1 as well.
      return IndexOf(o) == Count - 1 && Count < RecordCount;
    }
  }
}
