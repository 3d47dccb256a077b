/*
 * Builds, in code, the view for one item in a list: a Grid whose labels bind to properties of the
 * item's binding context, such as PosNumber, ProductNumber, QuantityF, PriceF and Name1. Row 0
 * holds six short fields side by side, rows 1 and 2 hold Name1 and Name2 across the full width,
 * and row 3 holds a thin separator. Each child is placed, bound and given a font size inside its
 * Apply callback, and the callbacks share no state.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Infrastructure;

namespace elleDor.UX.Sales
{
    public partial class SalesOrderPage : Infrastructure.BaseContentPage
    {
        #region DataTemplates

        /// <summary>
        /// LoadDataTemplate
        /// </summary>
        /// <returns>object</returns>
        object LoadDataTemplate()
        {
            // There are three content rows that size to their content plus a 1-unit row for the
            // separator. Column 1 (*) takes whatever width the fixed columns leave, which total
            // 260. For example, a 360-unit-wide row would leave about 100 units for ProductNumber,
            // less any padding or spacing the ListViewItem style adds.
            return new Grid
            {
                Style = (Style)Application.Current.Resources["ListViewItem"],
                RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,Auto,Auto,1"),
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("35,*,50,55,60,60"),
                Children =
                {
                    new Label
                    {
                    }
                    .Apply(Label =>
                    {
                        // Row 0 reads left to right as PosNumber, ProductNumber, QuantityF, Unit,
                        // PriceF and PriceDiscountSF, matching columns 0 to 5.
                        Grid.SetRow(Label, 0);
                        Grid.SetColumn(Label, 0);
                        Label.SetBinding(Label.TextProperty, new Binding("PosNumber"));
                        // SetDynamicResource makes the label follow later changes to the
                        // MicroFontSize resource, which a one-time lookup like the Style lines
                        // above would not.
                        Label.SetDynamicResource(Label.FontSizeProperty, "MicroFontSize");
                    })
                    ,
                    new Label
                    {
                    }
                    .Apply(Label =>
                    {
                        Grid.SetRow(Label, 0);
                        Grid.SetColumn(Label, 1);
                        Label.SetBinding(Label.TextProperty, new Binding("ProductNumber"));
                        Label.SetDynamicResource(Label.FontSizeProperty, "MicroFontSize");
                    })
                    ,
                    new Label
                    {
                        HorizontalTextAlignment = TextAlignment.End
                    }
                    .Apply(Label =>
                    {
                        // QuantityF, PriceF and PriceDiscountSF are right-aligned so that their
                        // values line up at the column edge from row to row.
                        Grid.SetRow(Label, 0);
                        Grid.SetColumn(Label, 2);
                        Label.SetBinding(Label.TextProperty, new Binding("QuantityF"));
                        Label.SetDynamicResource(Label.FontSizeProperty, "MicroFontSize");
                    })
                    ,
                    new Label
                    {
                    }
                    .Apply(Label =>
                    {
                        Grid.SetRow(Label, 0);
                        Grid.SetColumn(Label, 3);
                        Label.SetBinding(Label.TextProperty, new Binding("Unit"));
                        Label.SetDynamicResource(Label.FontSizeProperty, "MicroFontSize");
                    })
                    ,
                    new Label
                    {
                        HorizontalTextAlignment = TextAlignment.End
                    }
                    .Apply(Label =>
                    {
                        Grid.SetRow(Label, 0);
                        Grid.SetColumn(Label, 4);
                        Label.SetBinding(Label.TextProperty, new Binding("PriceF"));
                        Label.SetDynamicResource(Label.FontSizeProperty, "MicroFontSize");
                    })
                    ,
                    new Label
                    {
                        HorizontalTextAlignment = TextAlignment.End
                    }
                    .Apply(Label =>
                    {
                        Grid.SetRow(Label, 0);
                        Grid.SetColumn(Label, 5);
                        Label.SetBinding(Label.TextProperty, new Binding("PriceDiscountSF"));
                        Label.SetDynamicResource(Label.FontSizeProperty, "MicroFontSize");
                    })
                    ,
                    new Label
                    {
                    }
                    .Apply(Label =>
                    {
                        // Name1 gets its own row spanning all six columns, so it has the full
                        // width instead of being squeezed into a single narrow column.
                        Grid.SetRow(Label, 1);
                        Grid.SetColumn(Label, 0);
                        Grid.SetColumnSpan(Label, 6);
                        Label.SetBinding(Label.TextProperty, new Binding("Name1"));
                        Label.SetDynamicResource(Label.FontSizeProperty, "SmallFontSize");
                    })
                    ,
                    new Label
                    {
                    }
                    .Apply(Label =>
                    {
                        Grid.SetRow(Label, 2);
                        Grid.SetColumn(Label, 0);
                        Grid.SetColumnSpan(Label, 6);
                        Label.SetBinding(Label.TextProperty, new Binding("Name2"));
                        Label.SetDynamicResource(Label.FontSizeProperty, "SmallFontSize");
                        // When the bound Name2 equals the empty string, the trigger hides this
                        // label, and its Auto row then takes no height, so items without Name2
                        // render shorter.
                        Label.Triggers.Add(new DataTrigger(typeof(Label)) { Binding = new Binding("Name2"), Value = "", Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } } });
                    })
                    ,
                    new BoxView
                    {
                        Style = (Style)Application.Current.Resources["ListViewSeparator"]
                    }
                    .Apply(BoxView =>
                    {
                        // The separator sits in the 1-unit row 3 and spans all six columns. Its
                        // column is left at the default 0, so it runs the full width of the item.
                        Grid.SetRow(BoxView, 3);
                        Grid.SetColumnSpan(BoxView, 6);
                    })
                    ,
                }
            };
        }

        #endregion
    }
}
