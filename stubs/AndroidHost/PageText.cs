// Part of the Android stand-in: shows a page as text and finds its elements by x:Name or text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;

namespace AndroidHost
{
    public static class PageText
    {
        private static readonly ConditionalWeakTable<object, View> RowViews = new ConditionalWeakTable<object, View>();

        /// <summary>
        /// The visible elements of a page in order, rows of lists included.
        /// </summary>
        public static IEnumerable<Element> Elements(Element root)
        {
            if (root is VisualElement v && !v.IsVisible)
                yield break;
            yield return root;
            foreach (var child in Children(root))
                foreach (var e in Elements(child))
                    yield return e;
        }

        private static IEnumerable<Element> Children(Element element)
        {
            switch (element)
            {
                case ContentPage page: return Single(page.Content);
                case ScrollView scroll: return Single(scroll.Content);
                case ContentView view: return Single(view.Content);
                case Layout<View> layout: return layout.Children;
                case CollectionView list: return Rows(list);
                case ListView list: return list.TemplatedItems.Cast<Cell>().Select(c => c is ViewCell vc ? (Element)vc.View : c);
                case TableView table: return table.Root.SelectMany(s => s);
                default: return Enumerable.Empty<Element>();
            }
        }

        private static IEnumerable<Element> Single(Element e) => e == null ? Enumerable.Empty<Element>() : new[] { e };

        /// <summary>
        /// A view per item from the list's template, kept for the item.
        /// </summary>
        public static IEnumerable<View> Rows(CollectionView list)
        {
            if (!(list.ItemsSource is IEnumerable items))
                yield break;
            foreach (var item in items)
            {
                if (item == null)
                    continue;
                if (!RowViews.TryGetValue(item, out var view))
                {
                    var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
                    view = template?.CreateContent() as View ?? new Label { Text = item.ToString() };
                    view.BindingContext = item;
                    view.Parent = list;
                    RowViews.Add(item, view);
                }
                yield return view;
            }
        }

        public static string Show(Page page)
        {
            var sb = new StringBuilder();
            sb.AppendLine("== " + (page.Title ?? page.GetType().Name) + " (" + page.GetType().Name + ")");
            var toolbar = page.ToolbarItems.Select(t => t.Text).ToList();
            if (toolbar.Count > 0)
                sb.AppendLine("toolbar: " + string.Join(" | ", toolbar));
            Write(sb, page, 0);
            return sb.ToString();
        }

        private static void Write(StringBuilder sb, Element element, int depth)
        {
            if (element is VisualElement v && !v.IsVisible)
                return;
            if (element is CollectionView list)
            {
                var rows = Rows(list).ToList();
                sb.AppendLine(Indent(depth) + "list" + Name(list) + ": " + rows.Count + " items" + Selected(list.SelectedItem, rows));
                for (int i = 0; i < rows.Count; i++)
                    sb.AppendLine(Indent(depth + 1) + "[" + i + "] " + string.Join(" | ", Texts(rows[i])));
                return;
            }
            if (element is ListView listView)
            {
                var cells = listView.TemplatedItems.Cast<Cell>().ToList();
                sb.AppendLine(Indent(depth) + "list" + Name(listView) + ": " + cells.Count + " items");
                for (int i = 0; i < cells.Count; i++)
                    sb.AppendLine(Indent(depth + 1) + "[" + i + "] " + string.Join(" | ", Texts(cells[i])));
                return;
            }
            var line = Describe(element);
            if (line != null)
                sb.AppendLine(Indent(depth) + line);
            foreach (var child in Children(element))
                Write(sb, child, line == null ? depth : depth + 1);
        }

        private static string Selected(object selected, List<View> rows)
        {
            var index = rows.FindIndex(r => r.BindingContext == selected);
            return index < 0 ? "" : " (selected " + index + ")";
        }

        private static string Indent(int depth) => new string(' ', depth * 2);

        private static string Name(Element e) => !string.IsNullOrEmpty(e.StyleId) ? " " + e.StyleId : !string.IsNullOrEmpty(e.AutomationId) ? " " + e.AutomationId : "";

        public static bool IsInput(Element e) => e is InputView || e is Picker || e is CheckBox || e is Switch || e is DatePicker || e is TimePicker;

        private static string Describe(Element e)
        {
            var disabled = e is VisualElement ve && !ve.IsEnabled ? " (disabled)" : "";
            switch (e)
            {
                case Label label: return Texts(label).Any() ? "label" + Name(label) + ": " + string.Join("", Texts(label)) : null;
                case Button button: return "button" + Name(button) + ": " + button.Text + disabled;
                case ImageButton button: return "button" + Name(button) + disabled;
                case Entry entry: return "entry" + Name(entry) + ": " + (string.IsNullOrEmpty(entry.Text) ? "(" + entry.Placeholder + ")" : entry.Text) + disabled;
                case Editor editor: return "editor" + Name(editor) + ": " + (string.IsNullOrEmpty(editor.Text) ? "(" + editor.Placeholder + ")" : editor.Text) + disabled;
                case Picker picker: return "picker" + Name(picker) + ": " + ItemText(picker, picker.SelectedItem) + " [" + string.Join("; ", (picker.ItemsSource ?? (IEnumerable)picker.Items).Cast<object>().Select(i => ItemText(picker, i))) + "]" + disabled;
                case DatePicker date: return "date" + Name(date) + ": " + date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + disabled;
                case TimePicker time: return "time" + Name(time) + ": " + time.Time + disabled;
                case Switch toggle: return "switch" + Name(toggle) + ": " + (toggle.IsToggled ? "on" : "off") + disabled;
                case CheckBox check: return "check" + Name(check) + ": " + (check.IsChecked ? "[x]" : "[ ]") + disabled;
                case Image image: return string.IsNullOrEmpty(image.StyleId) ? null : "image" + Name(image);
                case Cell cell: return "cell: " + string.Join(" | ", Texts(cell));
                case SkiaSharp.Views.Forms.SKCanvasView canvas: return "canvas" + Name(canvas);
                case Page _:
                case Layout _:
                case BoxView _:
                case ProgressBar _:
                case TableView _:
                    return null;
                default: return string.IsNullOrEmpty(e.StyleId) ? null : e.GetType().Name.ToLowerInvariant() + Name(e);
            }
        }

        public static string ItemText(Picker picker, object item)
        {
            if (item == null)
                return "";
            if (picker.ItemDisplayBinding is Binding binding && !string.IsNullOrEmpty(binding.Path))
                return item.GetType().GetProperty(binding.Path)?.GetValue(item)?.ToString() ?? "";
            return item.ToString();
        }

        /// <summary>
        /// The texts shown inside an element.
        /// </summary>
        public static IEnumerable<string> Texts(Element element)
        {
            switch (element)
            {
                case TextCell cell:
                    return new[] { cell.Text, cell.Detail }.Where(t => !string.IsNullOrEmpty(t));
                case ViewCell cell:
                    return Texts(cell.View);
                case Label label:
                    var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    return string.IsNullOrEmpty(text) ? Enumerable.Empty<string>() : new[] { text };
            }
            return Elements(element).Skip(1).Select(e => e is Label l ? string.Join("", Texts(l)) : e is Button b ? "[" + b.Text + "]"
                : e is CheckBox c ? (c.IsChecked ? "[x]" : "[ ]") : e is Entry en ? en.Text : null).Where(t => !string.IsNullOrEmpty(t));
        }
    }
}
