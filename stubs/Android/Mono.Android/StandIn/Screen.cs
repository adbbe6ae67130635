// Part of the phone stand-in (no Android here): the screen. It draws the shown page as indented text,
// one element a line, and numbers what the user can act on, the way Forms' Android renderers would
// turn each element into a native view: labels, entries, buttons, pickers, lists, web views, images.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.StandIn
{
    internal enum TargetKind
    {
        Button,
        Entry,
        Picker,
        DatePicker,
        TimePicker,
        Switch,
        CheckBox,
        Tap,
        Row,
        TableRow,
        ListView,
    }

    /// <summary>Something numbered on the screen, and what acting on it means.</summary>
    internal sealed class Target
    {
        public int Number;
        public TargetKind Kind;
        public Element Element;
        public ListView List;
        public int Group;
        public int Index;
        public Cell Cell;
        public TableView Table;
    }

    /// <summary>One drawing of the screen: its text and its numbered targets.</summary>
    internal sealed class ScreenShot
    {
        public string Text;
        public List<Target> Targets;
        public Page Page;
    }

    internal sealed class ScreenRenderer
    {
        private readonly List<(int Depth, string Text, bool Numbered)> _lines = new List<(int, string, bool)>();
        private readonly List<Target> _targets = new List<Target>();
        private readonly Func<WebView, string> _webState;
        private readonly Action<Element> _enable;

        public ScreenRenderer(Func<WebView, string> webState, Action<Element> enable)
        {
            _webState = webState;
            _enable = enable;
        }

        /// <summary>The page the user sees: the top modal page, else MainPage, down through navigation and flyout pages.</summary>
        public static Page ShownPage(Application app)
        {
            var main = app?.MainPage;
            if (main == null) return null;
            var modals = main.Navigation.ModalStack;
            return Leaf(modals.Count > 0 ? modals[modals.Count - 1] : main);
        }

        /// <summary>The top-level page on the screen (the top modal page, else MainPage).</summary>
        public static Page RootPage(Application app)
        {
            var main = app?.MainPage;
            if (main == null) return null;
            var modals = main.Navigation.ModalStack;
            return modals.Count > 0 ? modals[modals.Count - 1] : main;
        }

        private static Page Leaf(Page page)
        {
            while (true)
            {
                switch (page)
                {
                    case NavigationPage nav when nav.CurrentPage != null:
                        page = nav.CurrentPage;
                        continue;
                    case FlyoutPage flyout:
                        var next = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                        if (next == null) return page;
                        page = next;
                        continue;
                    case TabbedPage tabs when tabs.CurrentPage != null:
                        page = tabs.CurrentPage;
                        continue;
                    default:
                        return page;
                }
            }
        }

        public ScreenShot Render(Application app, IReadOnlyList<PhoneDialog> dialogs)
        {
            _lines.Clear();
            _targets.Clear();
            var page = ShownPage(app);
            var sb = new StringBuilder();
            sb.Append("=== ").Append(page == null ? "(no page)" : page.GetType().Name).Append(" ===\n");
            if (page != null)
            {
                _enable(page);
                // A busy page gets only a "Busy" text line here, while Forms on Android shows a
                // spinning progress indicator in the action bar.
                if (page.IsBusy) Add(0, "Busy");
                Visit(page, 0, false);
            }
            foreach (var line in _lines)
                sb.Append(' ', line.Depth * 2).Append(line.Text).Append('\n');
            foreach (var dialog in dialogs)
                dialog.Render(sb);
            sb.Append("=== end ===\n");
            return new ScreenShot { Text = sb.ToString(), Targets = _targets.ToList(), Page = page };
        }

        private void Add(int depth, string text, bool numbered = false) => _lines.Add((depth, text, numbered));

        private Target NewTarget(TargetKind kind, Element element)
        {
            var target = new Target { Number = _targets.Count + 1, Kind = kind, Element = element };
            _targets.Add(target);
            return target;
        }

        private void AddTarget(int depth, Target target, string text) =>
            Add(depth, "[" + target.Number + "] " + text, true);

        /// <summary>Draws an element and what is inside it; noInput: an InputTransparent parent passes touches through.</summary>
        private void Visit(Element element, int depth, bool noInput)
        {
            if (element == null) return;
            if (element is VisualElement visual)
            {
                if (!visual.IsVisible) return;
                if (!visual.IsPlatformEnabled) _enable(visual);
                if (visual.InputTransparent) noInput = true;
            }

            var view = element as View;
            var taps = view?.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired <= 1).ToList();
            if (taps != null && taps.Count > 0 && !noInput)
            {
                var target = NewTarget(TargetKind.Tap, view);
                Block(depth, target, "Tap" + Disabled(view), () => Draw(element, depth + 1, noInput), view.GetType().Name);
                return;
            }
            Draw(element, depth, noInput);
        }

        /// <summary>
        /// A numbered block: the header, followed on its line by what fill draws before the first
        /// numbered element inside (joined with " | "); what follows stays below, one level deeper.
        /// With nothing drawn, empty names the element.
        /// </summary>
        private void Block(int depth, Target target, string header, Action fill, string empty) =>
            Lead(depth, "[" + target.Number + "] " + header, true, fill, empty);

        private void Lead(int depth, string header, bool numbered, Action fill, string empty)
        {
            int at = _lines.Count;
            fill();
            int lead = 0;
            while (at + lead < _lines.Count && !_lines[at + lead].Numbered) lead++;
            var text = header;
            if (lead > 0)
                text += " " + string.Join(" | ", _lines.GetRange(at, lead).Select(l => l.Text));
            else if (_lines.Count == at && empty != null)
                text += " " + empty;
            _lines.RemoveRange(at, lead);
            _lines.Insert(at, (depth, text, numbered));
        }

        private void Draw(Element element, int depth, bool noInput)
        {
            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    if (!string.IsNullOrEmpty(text)) Add(depth, "Label " + Q(text));
                    return;
                case Button button:
                    if (noInput) { Add(depth, "Button " + Q(button.Text)); return; }
                    AddTarget(depth, NewTarget(TargetKind.Button, button),
                        (string.IsNullOrEmpty(button.Text) && button.ImageSource != null ? "Button image " + Q(Source(button.ImageSource)) : "Button " + Q(button.Text)) + Disabled(button));
                    return;
                case ImageButton imageButton:
                    if (noInput) { Add(depth, "ImageButton " + Q(Source(imageButton.Source))); return; }
                    AddTarget(depth, NewTarget(TargetKind.Button, imageButton), "ImageButton " + Q(Source(imageButton.Source)) + Disabled(imageButton));
                    return;
                case Entry entry:
                    InputLine(depth, noInput, entry, "Entry", entry.Text, entry.Placeholder, entry.IsPassword, entry.IsReadOnly);
                    return;
                case Editor editor:
                    InputLine(depth, noInput, editor, "Editor", editor.Text, editor.Placeholder, false, editor.IsReadOnly);
                    return;
                case SearchBar search:
                    InputLine(depth, noInput, search, "SearchBar", search.Text, search.Placeholder, false, search.IsReadOnly);
                    return;
                case Picker picker:
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? Q(picker.Items[picker.SelectedIndex]) : "none";
                    Actionable(depth, noInput, TargetKind.Picker, picker, "Picker " + Q(picker.Title) + " selected " + selected);
                    return;
                case DatePicker datePicker:
                    Actionable(depth, noInput, TargetKind.DatePicker, datePicker,
                        "DatePicker " + Q(DateText(datePicker)) + " (" + datePicker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ")");
                    return;
                case TimePicker timePicker:
                    Actionable(depth, noInput, TargetKind.TimePicker, timePicker,
                        "TimePicker " + Q(DateTime.Today.Add(timePicker.Time).ToString(string.IsNullOrEmpty(timePicker.Format) ? "t" : timePicker.Format)));
                    return;
                case Switch toggle:
                    Actionable(depth, noInput, TargetKind.Switch, toggle, "Switch " + (toggle.IsToggled ? "on" : "off"));
                    return;
                case CheckBox check:
                    Actionable(depth, noInput, TargetKind.CheckBox, check, "CheckBox " + (check.IsChecked ? "checked" : "unchecked"));
                    return;
                case Image image:
                    if (image.Source != null) Add(depth, "Image " + Q(Source(image.Source)));
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning) Add(depth, "ActivityIndicator");
                    return;
                case ProgressBar progress:
                    Add(depth, "ProgressBar " + Math.Round(progress.Progress * 100) + "%");
                    return;
                case Slider slider:
                    Add(depth, "Slider " + slider.Value.ToString(CultureInfo.InvariantCulture));
                    return;
                case WebView web:
                    Add(depth, _webState(web));
                    return;
                case ListView list:
                    DrawList(list, depth, noInput);
                    return;
                case TableView table:
                    DrawTable(table, depth, noInput);
                    return;
                case BoxView _:
                    return;
            }

            bool cascade = noInput && !(element is Layout layout && !layout.CascadeInputTransparent);
            foreach (var child in Children(element))
                Visit(child, depth, cascade);
        }

        private static IEnumerable<Element> Children(Element element)
        {
            switch (element)
            {
                case ContentPage page when page.ControlTemplate == null:
                    return One(page.Content);
                case ContentView contentView when contentView.ControlTemplate == null:
                    return One(contentView.Content);
                case ScrollView scroll:
                    return One(scroll.Content);
                case NavigationPage nav:
                    return One(nav.CurrentPage);
                case FlyoutPage flyout:
                    return One(flyout.IsPresented ? flyout.Flyout : flyout.Detail);
                default:
                    return ((IElementController)element).LogicalChildren;
            }
        }

        private static IEnumerable<Element> One(Element element) => element == null ? Enumerable.Empty<Element>() : new[] { element };

        private void Actionable(int depth, bool noInput, TargetKind kind, VisualElement element, string text)
        {
            if (noInput) Add(depth, text);
            else AddTarget(depth, NewTarget(kind, element), text + Disabled(element));
        }

        private void InputLine(int depth, bool noInput, InputView input, string name, string text, string placeholder, bool password, bool readOnly)
        {
            text = text ?? "";
            var line = name + " " + Q(password ? new string('*', text.Length) : text);
            if (!string.IsNullOrEmpty(placeholder)) line += " placeholder " + Q(placeholder);
            if (password) line += " password";
            if (readOnly) line += " readonly";
            Actionable(depth, noInput, TargetKind.Entry, input, line);
        }

        private void DrawList(ListView list, int depth, bool noInput)
        {
            bool refresh = list.IsPullToRefreshEnabled && list.RefreshAllowed && !noInput;
            var header = "ListView" + (list.IsRefreshing ? " refreshing" : "");
            if (refresh) AddTarget(depth, NewTarget(TargetKind.ListView, list), header + " (pull to refresh)" + Disabled(list));
            else Add(depth, header);

            if (list.HeaderElement != null) Visit(list.HeaderElement, depth + 1, noInput);

            var items = list.TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < items.Count; g++)
                {
                    var group = ((ITemplatedItemsList<Cell>)items).GetGroup(g);
                    var rows = (IReadOnlyList<Cell>)group;
                    var headerCell = group.HeaderContent;
                    var name = string.IsNullOrEmpty(group.Name) ? null : Q(group.Name);
                    Lead(depth + 1, "Group", false, () => { if (headerCell != null) DrawCell(headerCell, depth + 2, noInput); }, name);
                    for (int i = 0; i < rows.Count; i++)
                        Row(list, g, i, rows[i], depth + 2, noInput);
                }
            }
            else
            {
                for (int i = 0; i < items.Count; i++)
                    Row(list, 0, i, items[i], depth + 1, noInput);
            }

            if (list.FooterElement != null) Visit(list.FooterElement, depth + 1, noInput);
        }

        private void Row(ListView list, int group, int index, Cell cell, int depth, bool noInput)
        {
            if (cell == null) return;
            if (noInput)
            {
                DrawCell(cell, depth, true);
                return;
            }
            var target = NewTarget(TargetKind.Row, list);
            target.List = list;
            target.Group = group;
            target.Index = index;
            target.Cell = cell;
            int at = _lines.Count;
            Block(depth, target, "Row" + (cell.IsEnabled ? "" : " disabled"), () => DrawCell(cell, depth + 1, false), null);
            if (_lines.Count - at == 1 && _lines[at].Text == "[" + target.Number + "] Row" && _targets.Count == target.Number && ViewCellHidden(cell))
            {
                // A row whose view is hidden shows nothing to tap.
                _lines.RemoveAt(at);
                _targets.RemoveAt(_targets.Count - 1);
            }
        }

        private static bool ViewCellHidden(Cell cell) => cell is ViewCell viewCell && (viewCell.View == null || !viewCell.View.IsVisible);

        private void DrawCell(Cell cell, int depth, bool noInput)
        {
            switch (cell)
            {
                case ViewCell viewCell:
                    if (viewCell.View != null)
                    {
                        _enable(viewCell.View);
                        Visit(viewCell.View, depth, noInput);
                    }
                    return;
                case ImageCell imageCell:
                    Add(depth, "ImageCell " + Q(imageCell.Text) + (string.IsNullOrEmpty(imageCell.Detail) ? "" : " " + Q(imageCell.Detail))
                        + (imageCell.ImageSource == null ? "" : " image " + Q(Source(imageCell.ImageSource))));
                    return;
                case TextCell textCell:
                    Add(depth, "TextCell " + Q(textCell.Text) + (string.IsNullOrEmpty(textCell.Detail) ? "" : " " + Q(textCell.Detail)));
                    return;
                case SwitchCell switchCell:
                    Add(depth, "SwitchCell " + Q(switchCell.Text) + " " + (switchCell.On ? "on" : "off"));
                    return;
                case EntryCell entryCell:
                    Add(depth, "EntryCell " + Q(entryCell.Label) + " " + Q(entryCell.Text) + (string.IsNullOrEmpty(entryCell.Placeholder) ? "" : " placeholder " + Q(entryCell.Placeholder)));
                    return;
                default:
                    Add(depth, cell.GetType().Name);
                    return;
            }
        }

        private void DrawTable(TableView table, int depth, bool noInput)
        {
            Add(depth, "TableView");
            var model = ((ITableViewController)table).Model;
            int sections = model.GetSectionCount();
            for (int s = 0; s < sections; s++)
            {
                var title = model.GetSectionTitle(s);
                Add(depth + 1, "Section" + (string.IsNullOrEmpty(title) ? "" : " " + Q(title)));
                int rows = model.GetRowCount(s);
                for (int r = 0; r < rows; r++)
                {
                    var cell = model.GetCell(s, r);
                    if (cell == null) continue;
                    bool actionable = !noInput && (cell is TextCell textCell && textCell.Command != null || cell is SwitchCell || cell is EntryCell);
                    if (!actionable)
                    {
                        DrawCell(cell, depth + 2, noInput);
                        continue;
                    }
                    var target = NewTarget(TargetKind.TableRow, table);
                    target.Table = table;
                    target.Group = s;
                    target.Index = r;
                    target.Cell = cell;
                    Block(depth + 2, target, "Row" + (cell.IsEnabled ? "" : " disabled"), () => DrawCell(cell, depth + 3, false), null);
                }
            }
        }

        internal static string LabelText(Label label)
        {
            if (label.FormattedText != null)
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            return label.Text;
        }

        internal static string DateText(DatePicker picker) =>
            picker.Date.ToString(string.IsNullOrEmpty(picker.Format) ? "d" : picker.Format);

        private static string Disabled(VisualElement element) => element.IsEnabled ? "" : " disabled";

        internal static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File ?? "";
                case UriImageSource uri: return uri.Uri?.OriginalString ?? "";
                case FontImageSource font: return "font " + font.Glyph;
                default: return "image";
            }
        }

        /// <summary>The text of an HTML page, as a reader would see it: no tags, entities decoded, spaces collapsed.</summary>
        internal static string HtmlText(string html)
        {
            if (string.IsNullOrEmpty(html)) return "";
            var text = Regex.Replace(html, "<(script|style)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]+>", " ");
            text = System.Net.WebUtility.HtmlDecode(text);
            return Regex.Replace(text, "\\s+", " ").Trim();
        }

        internal static string Q(string text)
        {
            text = text ?? "";
            return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\"";
        }
    }
}
