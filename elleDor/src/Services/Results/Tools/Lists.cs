/*
 * One observable collection per kind of record returned as XML, each filling itself the same way.
 * Parse looks up a fixed container element, builds a value object for each matching child and
 * appends it without clearing, so a second call adds duplicates. Most types fill the object by
 * handing each public property of its type, with the child element, to setPropValue;
 * ProductStockList instead copies named child values one by one. Several types then derive display
 * fields from the copied values, such as a warehouse text, variant name and stock, task priority
 * and state texts with a colour, or a formatted stock string. ToString and ItemIsLast work
 * identically in every type and depend on RecordCount.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services.VO.Tools;

namespace elleDor.Services.Results.Tools
{
    public class WageTypesList : ObservableCollection<WageTypeVO>, IResult
    {
        /// <summary>
        /// Only ItemIsLast reads this. Parse leaves it unchanged, so unless it is set elsewhere it
        /// stays 0 and ItemIsLast returns false for every item.
        /// </summary>
        public int RecordCount;

        public void Parse(XElement root)
        {
            var ContainerElements = root.Element("WageTypes");
            if (ContainerElements == null)
                return;

            foreach (XElement ResultElement in ContainerElements.Elements("WageType"))
            {
                // Matches only the open-and-close form with nothing between, not a self-closing
                // tag. A match returns from Parse: earlier WageTypes stay in the list and later
                // siblings are skipped.
                if (ResultElement.ToString() == "<WageType></WageType>")
                    return;

                var newResult = new WageTypeVO();
                // Every public property of WageTypeVO is offered to setPropValue together with the
                // element. A property added to the type is therefore picked up here without any
                // change to this loop.
                foreach (PropertyInfo selProperty in typeof(WageTypeVO).GetProperties())
                    newResult.setPropValue(selProperty, ResultElement);

                Add(newResult);
            }
        }

        public override string ToString()
        {
            var result = new FastString();
            foreach (var item in this)
            {
                // The separator follows every item, the last included, so two items give text,
                // ----, text, ----.
                result.bAppend(item.ToString(false));
                result.bAppend("----");
            }

            return result.sString;
        }

        public bool ItemIsLast(WageTypeVO o)
        {
            // IndexOf finds the first equal item, so the check depends on the item's position in
            // this list. For 10 loaded items and RecordCount 25, only index 9 returns true.
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }

    public class MaterialBookingsList : ObservableCollection<MaterialBookingVO>, IResult
    {
        public int RecordCount;

        public void Parse(XElement root)
        {
            var ContainerElements = root.Element("MaterialBookings");
            if (ContainerElements == null)
                return;

            foreach (XElement ResultElement in ContainerElements.Elements("MaterialBooking"))
            {
                if (ResultElement.ToString() == "<MaterialBooking></MaterialBooking>")
                    return;

                var newResult = new MaterialBookingVO();
                foreach (PropertyInfo selProperty in typeof(MaterialBookingVO).GetProperties())
                    newResult.setPropValue(selProperty, ResultElement);

                // The source warehouse is the default. When StockMovementAdd is true, the target
                // replaces it, so WarehouseDesc shows the target for those bookings and the source
                // for all others.
                newResult.WarehouseDesc = newResult.SourceWarehouseDesc;
                if (newResult.StockMovementAdd)
                    newResult.WarehouseDesc = newResult.TargetWarehouseDesc;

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

        public bool ItemIsLast(MaterialBookingVO o)
        {
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }

    public class EntityLabelsList : ObservableCollection<EntityLabelVO>, IResult
    {
        public int RecordCount;

        public void Parse(XElement root)
        {
            var ContainerElements = root.Element("EntityLabels");
            if (ContainerElements == null)
                return;

            foreach (XElement ResultElement in ContainerElements.Elements("EntityLabel"))
            {
                // As in the other lists, an empty EntityLabel element stops the loop rather than
                // being skipped.
                if (ResultElement.ToString() == "<EntityLabel></EntityLabel>")
                    return;

                var newResult = new EntityLabelVO();
                foreach (PropertyInfo selProperty in typeof(EntityLabelVO).GetProperties())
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

        public bool ItemIsLast(EntityLabelVO o)
        {
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }

    public class PrintFormsList : ObservableCollection<PrintFormVO>, IResult
    {
        public int RecordCount;

        public void Parse(XElement root)
        {
            var ContainerElements = root.Element("PrintForms");
            if (ContainerElements == null)
                return;

            foreach (XElement ResultElement in ContainerElements.Elements("PrintForm"))
            {
                // An empty PrintForm element ends the parse at that point.
                if (ResultElement.ToString() == "<PrintForm></PrintForm>")
                    return;

                var newResult = new PrintFormVO();
                foreach (PropertyInfo selProperty in typeof(PrintFormVO).GetProperties())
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

        public bool ItemIsLast(PrintFormVO o)
        {
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }

    public class ProductPlanningList : ObservableCollection<ProductPlanningVO>, IResult
    {
        public int RecordCount;

        public void Parse(XElement root)
        {
            // The container is named ProductPlanning, while each child read from it is
            // ProductPlan.
            var ContainerElements = root.Element("ProductPlanning");
            if (ContainerElements == null)
                return;

            foreach (XElement ResultElement in ContainerElements.Elements("ProductPlan"))
            {
                if (ResultElement.ToString() == "<ProductPlan></ProductPlan>")
                    return;

                var newResult = new ProductPlanningVO();
                foreach (PropertyInfo selProperty in typeof(ProductPlanningVO).GetProperties())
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

        public bool ItemIsLast(ProductPlanningVO o)
        {
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }

    public class ProductsStockSessionPosList : ObservableCollection<ProductStockSessionPosVO>, IResult
    {
        public int RecordCount;

        public void Parse(XElement root)
        {
            // Children are ProductStockSessionPos elements under ProductStockSessionPositions;
            // each is copied into a ProductStockSessionPosVO by reflection.
            var ContainerElements = root.Element("ProductStockSessionPositions");
            if (ContainerElements == null)
                return;

            foreach (XElement ResultElement in ContainerElements.Elements("ProductStockSessionPos"))
            {
                if (ResultElement.ToString() == "<ProductStockSessionPos></ProductStockSessionPos>")
                    return;

                var newResult = new ProductStockSessionPosVO();
                foreach (PropertyInfo selProperty in typeof(ProductStockSessionPosVO).GetProperties())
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

        public bool ItemIsLast(ProductStockSessionPosVO o)
        {
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }

    public class ProductStockList : ObservableCollection<ProductStockVO>, IResult
    {
        public int RecordCount;

        public void Parse(XElement root)
        {
            // This list reads RECORD rows under RECORDSET and sets each field by an explicit
            // element name instead of by reflection. A property added to ProductStockVO stays
            // unfilled until a line is added here.
            var ContainerElements = root.Element("RECORDSET");
            if (ContainerElements == null)
                return;

            foreach (XElement ResultElement in ContainerElements.Elements("RECORD"))
            {
                if (ResultElement.ToString() == "<RECORD></RECORD>")
                    return;

                var newResult = new ProductStockVO();
                newResult.ProductID = ResultElement.GetElementValueInt("ProductID");
                newResult.VariantID = ResultElement.GetElementValueInt("VariantID");
                // XML and property names differ here: BaseDecimals fills PosDecimals, and Quantity
                // below fills Stock.
                newResult.PosDecimals = ResultElement.GetElementValueInt("BaseDecimals");
                newResult.WarehouseID = ResultElement.GetElementValueInt("WarehouseID");
                newResult.VariantDesc = ResultElement.GetElementValueString("VariantDesc");
                newResult.WarehouseDesc = ResultElement.GetElementValueString("WarehouseDesc");
                // The IsNNoE check chooses between the first character of WarehouseDesc and an
                // empty string. When it holds, a WarehouseDesc of "Main" gives "M".
                newResult.WarehouseDescKey = newResult.WarehouseDesc.IsNNoE() ? newResult.WarehouseDesc[0].ToString() : string.Empty;
                newResult.Stock = ResultElement.GetElementValueDecimal("Quantity");
                newResult.WarehouseUnit = ResultElement.GetElementValueString("WarehouseUnit");
                newResult.UnitDesc = ResultElement.GetElementValueString("UnitDesc");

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

        public bool ItemIsLast(ProductStockVO o)
        {
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }

    public class ProductUnitList : ObservableCollection<ProductUnitVO>, IResult
    {
        public int RecordCount;

        public void Parse(XElement root)
        {
            var ContainerElements = root.Element("ProductUnits");
            if (ContainerElements == null)
                return;

            foreach (XElement ResultElement in ContainerElements.Elements("ProductUnit"))
            {
                if (ResultElement.ToString() == "<ProductUnit></ProductUnit>")
                    return;

                var newResult = new ProductUnitVO();
                foreach (PropertyInfo selProperty in typeof(ProductUnitVO).GetProperties())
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

        public bool ItemIsLast(ProductUnitVO o)
        {
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }

    public class ProductsList : ObservableCollection<ProductVO>, IResult
    {
        public int RecordCount;

        public void Parse(XElement root)
        {
            var ContainerElements = root.Element("Products");
            if (ContainerElements == null)
                return;

            foreach (XElement ResultElement in ContainerElements.Elements("Product"))
            {
                if (ResultElement.ToString() == "<Product></Product>")
                    return;

                var newResult = new ProductVO();
                foreach (PropertyInfo selProperty in typeof(ProductVO).GetProperties())
                    newResult.setPropValue(selProperty, ResultElement);

                // A PriceDecimals of -1 is replaced by 2.
                if (newResult.PriceDecimals == -1)
                    newResult.PriceDecimals = 2;

                // When IsNoE holds for StockUnit, BaseUnit is used as the stock unit.
                if (newResult.StockUnit.IsNoE())
                    newResult.StockUnit = newResult.BaseUnit;

                // When IsNNoE holds for the variant's EAN, it replaces the product-level
                // EANNumber.
                if (newResult.VariantEANNumber.IsNNoE())
                    newResult.EANNumber = newResult.VariantEANNumber;

                // Name2Variant starts as Name2. For a variant row it becomes VariantDesc, or
                // Name2, a space and VariantDesc when IsNNoE holds for Name2. Name2 "Shirt" with
                // VariantDesc "XL" gives "Shirt XL".
                newResult.Name2Variant = newResult.Name2;
                if (newResult.VariantID > 0)
                {
                    // For a variant row, the product-level Stock is overwritten by VariantStock,
                    // so readers of Stock see the variant's figure.
                    newResult.Stock = newResult.VariantStock;
                    newResult.Name2Variant = newResult.VariantDesc;
                    if (newResult.Name2.IsNNoE())
                        newResult.Name2Variant = $"{newResult.Name2} {newResult.VariantDesc}";
                }

                if (newResult.PriceDecimals == -1)
                    newResult.PriceDecimals = 2;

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

        public bool ItemIsLast(ProductVO o)
        {
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }

    public class TasksList : ObservableCollection<TaskVO>, IResult
    {
        public int RecordCount;

        public void Parse(XElement root)
        {
            var ContainerElements = root.Element("Tasks");
            if (ContainerElements == null)
                return;

            foreach (XElement ResultElement in ContainerElements.Elements("Task"))
            {
                if (ResultElement.ToString() == "<Task></Task>")
                    return;

                var newResult = new TaskVO();
                foreach (PropertyInfo selProperty in typeof(TaskVO).GetProperties())
                    newResult.setPropValue(selProperty, ResultElement);


                // The colour is set before the switch, so an Importance outside 0 to 2 keeps this
                // colour while PriorityDesc keeps whatever setPropValue left. Note that 1 maps to
                // the low and 2 to the high priority text.
                newResult.PriorityColor = "#94E0B3";
                switch (newResult.Importance)
                {
                    case 0:
                        newResult.PriorityDesc = jalmerexRES.PriorityNormal;
                        newResult.PriorityColor = "#94E0B3";
                        break;
                    case 1:
                        newResult.PriorityDesc = jalmerexRES.PriorityLow;
                        newResult.PriorityColor = "#009EE0";
                        break;
                    case 2:
                        newResult.PriorityDesc = jalmerexRES.PriorityHigh;
                        newResult.PriorityColor = "#FF6666";
                        break;
                }

                // A TaskState outside 0 to 2 leaves TaskStateDesc as setPropValue left it.
                switch (newResult.TaskState)
                {
                    case 0:
                        newResult.TaskStateDesc = jalmerexRES.TaskStateOpen;
                        break;
                    case 1:
                        newResult.TaskStateDesc = jalmerexRES.TaskStateInProgress;
                        break;
                    case 2:
                        newResult.TaskStateDesc = jalmerexRES.TaskStateDone;
                        break;
                }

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

        public bool ItemIsLast(TaskVO o)
        {
            // Same rule as the other lists: true only for the last loaded item while RecordCount
            // exceeds Count.
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }

    public class WarehousesList : ObservableCollection<WarehouseVO>, IResult
    {
        public int RecordCount;

        public void Parse(XElement root)
        {
            var ContainerElements = root.Element("Warehouses");
            if (ContainerElements == null)
                return;

            foreach (XElement ResultElement in ContainerElements.Elements("Warehouse"))
            {
                if (ResultElement.ToString() == "<Warehouse></Warehouse>")
                    return;

                var newResult = new WarehouseVO();
                foreach (PropertyInfo selProperty in typeof(WarehouseVO).GetProperties())
                    newResult.setPropValue(selProperty, ResultElement);

                // The text is the number produced by gsFormatNumber for ProductStock with
                // ProductDecimals decimals, then a space and ProductUnit. The number's form is
                // decided inside gsFormatNumber.
                newResult.ProductStockFormat =
DataTypeFunctions.gsFormatNumber(newResult.ProductStock, newResult.ProductDecimals) + " " + newResult.ProductUnit;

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

        public bool ItemIsLast(WarehouseVO o)
        {
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }
}
