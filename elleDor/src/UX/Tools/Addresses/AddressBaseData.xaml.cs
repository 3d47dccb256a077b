/*
 * Builds, in code, the row layout for a contact list: a four-column, four-row Grid whose labels
 * bind to contact properties by path and take fonts, colors and styles from the application's
 * resources. LoadDataTemplate creates and places every element, relying on small helpers that
 * fetch a resource, apply the small tertiary text look, make a Span bound to one path, and make a
 * trigger that hides a label when the company country is empty. Each call returns a fresh,
 * independent tree with its own name scope.
 */
using Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace elleDor.UX.Tools.Addresses
{
    public partial class AddressBaseDataPage : BaseContentPage
    {
        private sealed partial class ContactItemTemplate
        {
            /// <summary>
            /// Binding paths are plain strings, so a property missing from the row's data shows up
            /// only as blank text, not as an error.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid();
                // The grid gets its own NameScope so the name registered for the company address
                // label belongs to this tree alone.
                var nameScope = new NameScope();
                NameScope.SetNameScope(grid, nameScope);

                // Columns: 95 units for the number and small left-hand details, star for the
                // middle text, 120 for phone and address, and a 5-unit strip for the main contact
                // marker.
                grid.ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(95) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(120) },
                    new ColumnDefinition { Width = new GridLength(5) }
                };
                // Three auto-sized text rows, then a 1-unit row that holds only the separator.
                grid.RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1) }
                };
                // The cast throws if the "ListViewItem" resource is not a Style.
                grid.Style = (Style)GetStaticResource("ListViewItem");

                // Row 0: contact number and title line
                var lblContactNumber = new Label
                {
                    Margin = new Thickness(4, 0, 0, 0),
                    VerticalTextAlignment = TextAlignment.Start
                };
                Grid.SetRow(lblContactNumber, 0);
                Grid.SetColumn(lblContactNumber, 0);
                lblContactNumber.SetBinding(Label.TextProperty, "ContactNumber");
                grid.Children.Add(lblContactNumber);

                var lblTitle = new Label
                {
                    VerticalTextAlignment = TextAlignment.Start
                };
                Grid.SetRow(lblTitle, 0);
                Grid.SetColumn(lblTitle, 1);
                // Spanning 3 columns carries the title across the middle, right and marker
                // columns; the marker label is added later in the same column, so it is drawn over
                // the end of the title.
                Grid.SetColumnSpan(lblTitle, 3);
                var titleText = new FormattedString();
                // The spans join with single spaces, e.g. AddrTitle "Dr", ContactTitleDesc "Head",
                // Matchcode "ABC" give "Dr Head ABC"; the literal spaces stay even when a bound
                // value is blank.
                titleText.Spans.Add(BoundSpan("AddrTitle"));
                titleText.Spans.Add(new Span { Text = " " });
                titleText.Spans.Add(BoundSpan("ContactTitleDesc"));
                titleText.Spans.Add(new Span { Text = " " });
                titleText.Spans.Add(BoundSpan("Matchcode"));
                lblTitle.FormattedText = titleText;
                grid.Children.Add(lblTitle);

                // Row 1: department, e-mail, phone numbers
                var lblDepartment = new Label
                {
                    Margin = new Thickness(4, 0, 0, 0)
                };
                Grid.SetRow(lblDepartment, 1);
                Grid.SetColumn(lblDepartment, 0);
                lblDepartment.SetBinding(Label.TextProperty, "DepartmentDesc");
                ApplyMicroStyle(lblDepartment);
                lblDepartment.VerticalTextAlignment = TextAlignment.Start;
                grid.Children.Add(lblDepartment);

                var lblEMail = new Label();
                Grid.SetRow(lblEMail, 1);
                Grid.SetColumn(lblEMail, 1);
                lblEMail.SetBinding(Label.TextProperty, "EMail");
                ApplyMicroStyle(lblEMail);
                grid.Children.Add(lblEMail);

                var lblPhone = new Label();
                Grid.SetRow(lblPhone, 1);
                Grid.SetColumn(lblPhone, 2);
                ApplyMicroStyle(lblPhone);
                var phoneText = new FormattedString();
                phoneText.Spans.Add(BoundSpan("PhoneNr"));
                phoneText.Spans.Add(new Span { Text = " " });
                phoneText.Spans.Add(BoundSpan("MobilePhone"));
                lblPhone.FormattedText = phoneText;
                grid.Children.Add(lblPhone);

                // Row 2: position and company address
                var lblPosition = new Label
                {
                    Margin = new Thickness(4, 0, 0, 0)
                };
                Grid.SetRow(lblPosition, 2);
                Grid.SetColumn(lblPosition, 0);
                lblPosition.SetBinding(Label.TextProperty, "PositionDesc");
                ApplyMicroStyle(lblPosition);
                // Position, street and address share this rule, so all of row 2 is hidden together
                // when CompanyCountry equals the empty string.
                lblPosition.Triggers.Add(HideWhenCountryEmpty());
                grid.Children.Add(lblPosition);

                var lblCompanyStreet = new Label();
                Grid.SetRow(lblCompanyStreet, 2);
                Grid.SetColumn(lblCompanyStreet, 1);
                lblCompanyStreet.SetBinding(Label.TextProperty, "CompanyStreet");
                ApplyMicroStyle(lblCompanyStreet);
                lblCompanyStreet.Triggers.Add(HideWhenCountryEmpty());
                grid.Children.Add(lblCompanyStreet);

                var lblCompanyAddress = new Label();
                ((INameScope)nameScope).RegisterName("lblCompanyAddress", lblCompanyAddress);
                // A newly created Label has no StyleId, so it receives the same name it was
                // registered under.
                if (lblCompanyAddress.StyleId == null)
                {
                    lblCompanyAddress.StyleId = "lblCompanyAddress";
                }
                Grid.SetRow(lblCompanyAddress, 2);
                Grid.SetColumn(lblCompanyAddress, 2);
                ApplyMicroStyle(lblCompanyAddress);
                var addressText = new FormattedString();
                // Renders as country, postal code and city, e.g. "AT 1010 Vienna".
                addressText.Spans.Add(BoundSpan("CompanyCountry"));
                addressText.Spans.Add(new Span { Text = " " });
                addressText.Spans.Add(BoundSpan("CompanyPostalCode"));
                addressText.Spans.Add(new Span { Text = " " });
                addressText.Spans.Add(BoundSpan("CompanyCity"));
                lblCompanyAddress.FormattedText = addressText;
                lblCompanyAddress.Triggers.Add(HideWhenCountryEmpty());
                grid.Children.Add(lblCompanyAddress);

                // Main contact marker
                var lblMainContact = new Label();
                Grid.SetRow(lblMainContact, 0);
                Grid.SetColumn(lblMainContact, 3);
                // Spanning all four rows, the separator row included, makes the marker a
                // full-height 5-unit strip on the right edge.
                Grid.SetRowSpan(lblMainContact, 4);
                var mainContactTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("MainContact"),
                    Value = "True"
                };
                // The label has no text, so the strip shows only this green background when
                // MainContact matches "True"; otherwise it keeps its default background.
                mainContactTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = GetStaticResource("sColorGreen")
                });
                lblMainContact.Triggers.Add(mainContactTrigger);
                grid.Children.Add(lblMainContact);

                // Separator
                var separator = new BoxView();
                Grid.SetRow(separator, 3);
                // Four columns span the full row width, giving a 1-unit line under each contact.
                Grid.SetColumnSpan(separator, 4);
                separator.Style = (Style)GetStaticResource("ListViewSeparator");
                grid.Children.Add(separator);

                return grid;
            }

            /// <summary>
            /// Reads Application.Current.Resources only, so the keys must already be in the
            /// application's resources when the template is built; page-level resources are not
            /// consulted.
            /// </summary>
            private static object GetStaticResource(string key)
            {
                return Application.Current.Resources[key];
            }

            /// <summary>
            /// The font size is set as a dynamic resource, so a later change to "MicroFontSize"
            /// resizes existing labels, while the text color is read once and must be a Color or
            /// the cast throws.
            /// </summary>
            private static void ApplyMicroStyle(Label label)
            {
                ((IDynamicResourceHandler)label).SetDynamicResource(Label.FontSizeProperty, "MicroFontSize");
                label.TextColor = (Color)GetStaticResource("TertiaryTextColor");
            }

            /// <summary>
            /// Each span binds its Text to the given path on the data the label is bound to.
            /// </summary>
            private static Span BoundSpan(string path)
            {
                var span = new Span();
                span.SetBinding(Span.TextProperty, path);
                return span;
            }

            /// <summary>
            /// Returns a new trigger per call, so each row-2 label holds its own instance; the
            /// setter turns IsVisible off only while the country equals "".
            /// </summary>
            private static DataTrigger HideWhenCountryEmpty()
            {
                var trigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("CompanyCountry"),
                    Value = ""
                };
                trigger.Setters.Add(new Setter
                {
                    Property = VisualElement.IsVisibleProperty,
                    Value = false
                });
                return trigger;
            }
        }
    }
}
