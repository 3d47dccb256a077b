/*
 * Builds the visual for one purchase order position as a grid of four rows and six columns whose
 * labels bind to that position's fields. Row 0 lines up the position number, product number,
 * quantity, unit, price and discounted price. Rows 1 and 2 carry two name lines across the full
 * width, and row 3 is a thin separator. The grid and separator styles are read once from
 * Application.Current.Resources when the grid is built, while font sizes are dynamic resources
 * that follow later changes to their keys.
 */
using elleDor.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Purchase
{
    public partial class PurchaseOrderPage
        : Infrastructure.BaseContentPage
    {
        private sealed partial class PositionTemplate
        {
            // The page the template belongs to; set when the page builds its list.
            internal PurchaseOrderPage root;

            /// <summary>
            /// Creates a fresh grid on every call. The bindings name no source, so each label reads
            /// its property from whatever BindingContext the grid receives.
            /// </summary>
            internal object LoadDataTemplate()
            {
                Grid gr1;
                Label lb1;
                Label lb2;
                Label lb3;
                Label lb4;
                Label lb5;
                Label lb6;
                Label lb7;
                Label lb8;
                BoxView bx1;

                // The fixed columns take 35+50+55+60+60 = 260 units, and the star column gets what
                // remains for the product number. For example, a 360-wide row leaves 100 for it,
                // before any spacing the style may add. Row 3 is 1 unit high so the separator
                // draws as a hairline.
                gr1 = new Grid()
                {
                    Style = (Style)Application.Current.Resources["ListViewItem"],
                    RowDefinitions = new RowDefinitionCollection()
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = 1 },
                    },
                    ColumnDefinitions = new ColumnDefinitionCollection()
                    {
                        new ColumnDefinition { Width = 35 },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = 50 },
                        new ColumnDefinition { Width = 55 },
                        new ColumnDefinition { Width = 60 },
                        new ColumnDefinition { Width = 60 },
                    },
                };

                lb1 = new Label();
                Grid.SetRow(lb1, 0);
                Grid.SetColumn(lb1, 0);
                lb1.SetBinding(Label.TextProperty, "PosNumber");
                lb1.SetDynamicResource(Label.FontSizeProperty, "MicroFontSize");
                gr1.Children.Add(lb1);

                lb2 = new Label();
                Grid.SetRow(lb2, 0);
                Grid.SetColumn(lb2, 1);
                lb2.SetBinding(Label.TextProperty, "ProductNumber");
                lb2.SetDynamicResource(Label.FontSizeProperty, "MicroFontSize");
                gr1.Children.Add(lb2);

                lb3 = new Label();
                Grid.SetRow(lb3, 0);
                Grid.SetColumn(lb3, 2);
                // Quantity, price and discounted price are end-aligned, so digits line up down the
                // list.
                lb3.SetBinding(Label.TextProperty, "QuantityF");
                lb3.SetDynamicResource(Label.FontSizeProperty, "MicroFontSize");
                lb3.HorizontalTextAlignment = TextAlignment.End;
                gr1.Children.Add(lb3);

                lb4 = new Label();
                Grid.SetRow(lb4, 0);
                Grid.SetColumn(lb4, 3);
                lb4.SetBinding(Label.TextProperty, "Unit");
                lb4.SetDynamicResource(Label.FontSizeProperty, "MicroFontSize");
                gr1.Children.Add(lb4);

                lb5 = new Label();
                Grid.SetRow(lb5, 0);
                Grid.SetColumn(lb5, 4);
                lb5.SetBinding(Label.TextProperty, "PriceF");
                lb5.SetDynamicResource(Label.FontSizeProperty, "MicroFontSize");
                lb5.HorizontalTextAlignment = TextAlignment.End;
                gr1.Children.Add(lb5);

                lb6 = new Label();
                Grid.SetRow(lb6, 0);
                Grid.SetColumn(lb6, 5);
                lb6.SetBinding(Label.TextProperty, "PriceDiscountSF");
                lb6.SetDynamicResource(Label.FontSizeProperty, "MicroFontSize");
                lb6.HorizontalTextAlignment = TextAlignment.End;
                gr1.Children.Add(lb6);

                lb7 = new Label();
                Grid.SetRow(lb7, 1);
                Grid.SetColumn(lb7, 0);
                // Spanning all six columns lets the first name line use the whole row width
                // instead of only column 0.
                Grid.SetColumnSpan(lb7, 6);
                lb7.SetBinding(Label.TextProperty, "Name1");
                lb7.SetDynamicResource(Label.FontSizeProperty, "SmallFontSize");
                gr1.Children.Add(lb7);

                lb8 = new Label();
                Grid.SetRow(lb8, 2);
                Grid.SetColumn(lb8, 0);
                Grid.SetColumnSpan(lb8, 6);
                lb8.SetBinding(Label.TextProperty, "Name2");
                lb8.SetDynamicResource(Label.FontSizeProperty, "SmallFontSize");
                // When Name2 is the empty string, this trigger hides the label. The Auto-height
                // row 2 then has no visible content to size to.
                lb8.Triggers.Add(
                    new DataTrigger(typeof(Label))
                    {
                        Binding = new Binding("Name2"),
                        Value = "",
                        Setters =
                        {
                            new Setter()
                            {
                                Property = VisualElement.IsVisibleProperty,
                                Value = false,
                            }
                        }
                    });
                gr1.Children.Add(lb8);

                bx1 = new BoxView();
                // No column is set, so the box starts at column 0 and spans all six columns.
                Grid.SetRow(bx1, 3);
                Grid.SetColumnSpan(bx1, 6);
                // The separator's look comes entirely from the ListViewSeparator style.
                bx1.Style = (Style)Application.Current.Resources["ListViewSeparator"];
                gr1.Children.Add(bx1);

                return gr1;
            }
        }
    }
}
