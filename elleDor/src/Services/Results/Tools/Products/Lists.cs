/*
 * Observable collections for product charges, serial numbers and variants, each filled from XML by
 * reflection in Parse. Each also tracks the user's choice through an item's IsChecked flag. A
 * selected… method copies the checked items in order into a new list of the same type. The
 * quantity and string methods work from that copy, and the string methods encode each item as a
 * "##"-separated group with groups joined by ";". ToString wraps each item's ToString(true) text
 * in the item's XML tag, not the "----" separator used by the lists in the other namespaces.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services.VO.Tools.Products;

namespace elleDor.Services.Results.Tools.Products
{
    public class ProductChargesList : ObservableCollection<ProductChargeVO>, IResult
    {
        public int RecordCount;

        public void Parse(XElement root)
        {
            var ContainerElements = root.Element("ProductCharges");
            if (ContainerElements == null)
                return;

            foreach (XElement ResultElement in ContainerElements.Elements("Charge"))
            {
                if (ResultElement.ToString() == "<Charge></Charge>")
                    return;

                var newResult = new ProductChargeVO();
                foreach (PropertyInfo selProperty in typeof(ProductChargeVO).GetProperties())
                    newResult.setPropValue(selProperty, ResultElement);

                // QABlockColor is set only when the settings report the "Dispo" module. Otherwise
                // it keeps the value setPropValue gave it. Within the module, esbQABlock switches
                // it to the second colour.
                if (App.Current.Settings.HasModule("Dispo"))
                {
                    newResult.QABlockColor = "#94E0B3";
                    if (newResult.esbQABlock)
                        newResult.QABlockColor = "#FF6666";
                }

                // MarkSelected only turns IsChecked on; an item without it keeps whatever
                // IsChecked setPropValue produced.
                if (newResult.MarkSelected)
                    newResult.IsChecked = true;

                Add(newResult);
            }
        }

        public override string ToString()
        {
            var result = new FastString();
            // Items are concatenated with no separator, each as <Charge>…</Charge> around
            // ToString(true).
            foreach (var item in this) result.bAppend($"<Charge>{item.ToString(true)}</Charge>");

            return result.sString;
        }

        public bool ItemIsLast(ProductChargeVO o)
        {
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }

        /// <summary>
        /// The new list holds the checked items in their current order, and its RecordCount is 0.
        /// </summary>
        public ProductChargesList selectedCharges()
        {
            var result = new ProductChargesList();
            foreach (var produktcharge in this)
                if (produktcharge.IsChecked)
                    result.Add(produktcharge);

            return result;
        }

        public decimal selectedQuantity()
        {
            decimal result = default;
            // Sums Quantity over the checked charges, giving 0 when none is checked.
            foreach (var produktcharge in selectedCharges())
                result = result + produktcharge.Quantity;

            return result;
        }

        public string selectedChargesString()
        {
            var result = string.Empty;
            foreach (var produktcharge in selectedCharges())
            {
                // A ";" is added before every group except the first. Checked charges (variant 5,
                // charge 12, quantity 3) and (5, 13, 2) give "5##0##0##12##3;5##0##0##13##2".
                // Quantity is a decimal, so its text follows the current culture.
                if (!result.IsNoE()) result = $"{result};";

                result = result + produktcharge.VariantID + "##0##0##" + produktcharge.ChargeID + "##" + produktcharge.Quantity;
            }

            return result;
        }
    }

    public class ProductSerialNumbersList : ObservableCollection<ProductSerialNumberVO>, IResult
    {
        public int RecordCount;

        public void Parse(XElement root)
        {
            var ContainerElements = root.Element("ProductSerialNumbers");
            if (ContainerElements == null)
                return;

            foreach (XElement ResultElement in ContainerElements.Elements("SerialNumber"))
            {
                if (ResultElement.ToString() == "<SerialNumber></SerialNumber>")
                    return;

                var newResult = new ProductSerialNumberVO();
                foreach (PropertyInfo selProperty in typeof(ProductSerialNumberVO).GetProperties())
                    newResult.setPropValue(selProperty, ResultElement);

                Add(newResult);
            }
        }

        public override string ToString()
        {
            var result = new FastString();
            foreach (var item in this)
                result.bAppend("<SerialNumber>" + item.ToString(true) + "</SerialNumber>");

            return result.sString;
        }

        public bool ItemIsLast(ProductSerialNumberVO o)
        {
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }

        public ProductSerialNumbersList selectedSerialNumbers()
        {
            var result = new ProductSerialNumbersList();
            foreach (var SerialNumber in this)
                if (SerialNumber.IsChecked)
                    result.Add(SerialNumber);

            return result;
        }

        public int selectedQuantity()
        {
            var result = 0;
            // Counts checked serial numbers; each counts as one regardless of any quantity field.
            foreach (var produktcharge in selectedSerialNumbers())
                result++;

            return result;
        }

        public string selectedSerialNumbersString()
        {
            var result = string.Empty;

            foreach (var produktchargen in selectedSerialNumbers())
            {
                if (!result.IsNoE()) result = $"{result};";

                // Each group is VariantID##SerialID##IdentGroup##0##1. For example, serial 7 of
                // variant 3 in group 2 gives "3##7##2##0##1".
                result = result + produktchargen.VariantID + "##" + produktchargen.SerialID + "##" + produktchargen.IdentGroup + "##" + "0##1";
            }

            return result;
        }

        public void unselectSerialNumbers()
        {
            // Clears IsChecked on every checked item, so a later selectedQuantity returns 0 until
            // items are checked again.
            foreach (var SerialNumber in selectedSerialNumbers()) SerialNumber.IsChecked = false;
        }
    }

    public class ProductVariantsList : ObservableCollection<ProductVariantVO>, IResult
    {
        public int RecordCount;

        public void Parse(XElement root)
        {
            var ContainerElements = root.Element("ProductVariants");
            if (ContainerElements == null)
                return;

            foreach (XElement ResultElement in ContainerElements.Elements("ProductVariant"))
            {
                if (ResultElement.ToString() == "<ProductVariant></ProductVariant>")
                    return;

                var newResult = new ProductVariantVO();
                foreach (PropertyInfo selProperty in typeof(ProductVariantVO).GetProperties())
                    newResult.setPropValue(selProperty, ResultElement);

                Add(newResult);
            }
        }

        public override string ToString()
        {
            var result = new FastString();
            foreach (var item in this) result.bAppend($"<ProductVariant>{item.ToString(true)}</ProductVariant>");

            return result.sString;
        }

        public bool ItemIsLast(ProductVariantVO o)
        {
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }

        public ProductVariantsList selectedVariants()
        {
            var result = new ProductVariantsList();
            foreach (var ProductVariant in this)
                if (ProductVariant.IsChecked)
                    result.Add(ProductVariant);

            return result;
        }

        public decimal selectedQuantity()
        {
            decimal result = default;
            // The result is the number of checked variants as a decimal; the variants' Quantity
            // values are not summed here.
            foreach (var produktcharge in selectedVariants())
                result = result + 1;

            return result;
        }

        public string selectedVariantsString()
        {
            var result = string.Empty;
            foreach (var ProductVariant in selectedVariants())
            {
                if (!result.IsNoE()) result = $"{result};";

                // Each group is VariantID##0##0##0##Quantity, so variant 4 with quantity 6 gives
                // "4##0##0##0##6". Groups are joined by ";" as in the other selection strings.
                result = result + ProductVariant.VariantID + "##" + "0##0##0##" + ProductVariant.Quantity;
            }

            return result;
        }

        public void unselectVariants()
        {
            // Leaves every variant unchecked; selectedVariants then returns an empty list.
            foreach (var ProductVariant in selectedVariants()) ProductVariant.IsChecked = false;
        }
    }
}
