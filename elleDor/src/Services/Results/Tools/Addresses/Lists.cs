/*
 * Two observable collections fill themselves from an XML reply. Parse finds the container element,
 * builds a value object for each child by passing every public property of its type and the child
 * to setPropValue, and appends it without clearing earlier items. ToString joins each item's
 * ToString(false) text with a following "----". ItemIsLast compares positions with RecordCount,
 * which Parse does not set.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services.VO.Tools.Addresses;

namespace elleDor.Services.Results.Tools.Addresses
{
    public class AddressContactsList : ObservableCollection<AddressContactVO>, IResult
    {
        public int RecordCount;

        public void Parse(XElement root)
        {
            var ContainerElements = root.Element("AddressContacts");
            if (ContainerElements == null)
                return;

            foreach (XElement ResultElement in ContainerElements.Elements("AddressContact"))
            {
                // Only a child written as an opening and closing tag with nothing between matches
                // this text. It ends the whole parse, so items already added stay and later
                // siblings are not read.
                if (ResultElement.ToString() == "<AddressContact></AddressContact>")
                    return;

                var newResult = new AddressContactVO();
                foreach (PropertyInfo selProperty in typeof(AddressContactVO).GetProperties())
                    newResult.setPropValue(selProperty, ResultElement);

                Add(newResult);
            }
        }

        public override string ToString()
        {
            var result = new FastString();
            foreach (var item in this)
            {
                result.bAppend(item.ToString(false));
                result.bAppend("----");
            }

            return result.sString;
        }

        public bool ItemIsLast(AddressContactVO o)
        {
            // True only for the final loaded item while fewer items are loaded than RecordCount.
            // With 20 items and RecordCount 50, the item at index 19 gives true; with RecordCount
            // 20 it gives false.
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }

    public class AddressList : ObservableCollection<AddressVO>, IResult
    {
        public int RecordCount;

        public void Parse(XElement root)
        {
            var ContainerElements = root.Element("Addresses");
            if (ContainerElements == null)
                return;

            foreach (XElement ResultElement in ContainerElements.Elements("Address"))
            {
                if (ResultElement.ToString() == "<Address></Address>")
                    return;

                var newResult = new AddressVO();
                foreach (PropertyInfo selProperty in typeof(AddressVO).GetProperties())
                    newResult.setPropValue(selProperty, ResultElement);

                Add(newResult);
            }
        }

        public override string ToString()
        {
            var result = new FastString();
            foreach (var item in this)
            {
                result.bAppend(item.ToString(false));
                result.bAppend("----");
            }

            return result.sString;
        }

        public bool ItemIsLast(AddressVO o)
        {
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }
}
