// Reads the top page as a person would see it and finds what a person would touch: walks the
// visual tree of visible elements (labels, entries, buttons, switches, pickers, item lists and
// popups) and writes one line for each.
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace PelveTra.Host;

/// <summary>One thing shown on the screen: its text and the element behind it.</summary>
public sealed record ScreenItem(string Text, Element Element, string Line);

/// <summary>The text drawing of a page.</summary>
public static class Screen
{
    #region VARIABLES

    /// <summary>The line of a loading indicator.</summary>
    public const string LOADING = "(loading...)";

    /// <summary>The views made from item templates, kept per list so that taps reach the same views.</summary>
    private static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews = new();

    private static readonly MethodInfo sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic);

    #endregion

    #region READING

    /// <summary>Lists the visible items of a page in tree order.</summary>
    public static List<ScreenItem> Read(Page page)
    {
        var items = new List<ScreenItem>();
        Walk(page, items);
        return items;
    }

    /// <summary>Draws a page as text.</summary>
    public static string Draw(Page page) =>
        $"== {page.GetType().Name} ==\n" + string.Concat(Read(page).Where(i => i.Line != null).Select(i => i.Line + "\n"));

    private static void Walk(Element element, List<ScreenItem> items)
    {
        if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0 || OffScreen(visual))) return;
        string name = element.GetType().Name;
        if (name.Contains("LoadingIndicator"))
        {
            items.Add(new ScreenItem("", element, LOADING));
            return;
        }
        if (name.EndsWith("Popup")) items.Add(new ScreenItem("", element, $"--- {name} ---"));
        (string Text, string Line)? shown = element switch
        {
            Entry or Editor or SearchBar => (FieldName(element), $"[{FieldName(element)}: {(element is Entry { IsPassword: true } entry ? new string('*', entry.Text?.Length ?? 0) : ((InputView)element).Text)}]"),
            // A button without text (one laid over a custom field) goes by the field's name.
            Button { Text: null or "" } button => (FieldName(button), $"( {FieldName(button)} ){(button.IsEnabled ? "" : " (disabled)")}"),
            Button button => (button.Text, $"( {button.Text} ){(button.IsEnabled ? "" : " (disabled)")}"),
            ImageButton button => (FileName(button.Source), $"( {FileName(button.Source)} )"),
            Switch toggle => (SwitchName(toggle, items), $"[{(toggle.IsToggled ? "on" : "off")}] {SwitchName(toggle, items)}"),
            CheckBox check => (FieldName(check), $"[{(check.IsChecked ? "x" : " ")}] {FieldName(check)}"),
            RadioButton radio => (radio.Content?.ToString(), $"({(radio.IsChecked ? "o" : " ")}) {radio.Content}"),
            Picker picker => (FieldName(picker), $"{{{FieldName(picker)}: {(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "")}}} options: {string.Join(" | ", picker.Items)}"),
            DatePicker date => (FieldName(date), $"{{{FieldName(date)}: {date.Date:yyyy-MM-dd}}}"),
            WebView web when web.Source is UrlWebViewSource source => (source.Url, $"[web: {source.Url}]"),
            WebView web when web.Source is HtmlWebViewSource source => (HtmlText(source.Html), HtmlText(source.Html)),
            Image image when Tappable(image) != null => (FileName(image.Source), $"<{FileName(image.Source)}>"),
            _ => null,
        };
        if (shown is { } item)
        {
            items.Add(new ScreenItem(item.Text, element, item.Line));
            return;
        }
        switch (element)
        {
            case Label label:
                AddLabel(label, items);
                return;
            case ItemsView list:
                WalkItems(list, items, list is CarouselView carousel ? carousel.Position : -1);
                return;
            case SwipeView swipe:
                // A swipe view at rest shows its content; its swipe items show only while swiped.
                if (swipe.Content != null) Walk(swipe.Content, items);
                return;
            case ListView list:
                foreach (var cell in ((ITemplatedItemsView<Cell>)list).TemplatedItems)
                {
                    if (cell is ViewCell { View: { } view }) Walk(view, items);
                    else if (cell is TextCell { Text: { } text }) items.Add(new ScreenItem(text, cell, text));
                }
                return;
        }
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().ToList())
        {
            Walk(child, items);
        }
    }

    private static void AddLabel(Label label, List<ScreenItem> items)
    {
        var spans = label.FormattedText?.Spans;
        string text = spans?.Count > 0
            ? string.Concat(spans.Select(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? $"<{s.Text}>" : s.Text))
            : label.Text;
        if (string.IsNullOrWhiteSpace(text)) return;
        text = text.Replace("\r", "").Replace("\n", " / ");
        items.Add(new ScreenItem(text.Replace("<", "").Replace(">", ""), label, Tappable(label) != null && spans is not { Count: > 0 } ? $"<{text}>" : text));
        foreach (var span in spans?.Where(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) ?? [])
        {
            items.Add(new ScreenItem(span.Text, span, null));
        }
    }

    /// <summary>
    /// Lists the items of a collection or carousel view (the item at its position) as its
    /// platform would: one view per item from the item template.
    /// </summary>
    private static void WalkItems(ItemsView list, List<ScreenItem> items, int onlyIndex)
    {
        var views = itemViews.GetOrCreateValue(list);
        var shown = (list.ItemsSource ?? Array.Empty<object>()).Cast<object>().Where((_, index) => onlyIndex < 0 || index == onlyIndex).ToList();
        foreach (var item in shown)
        {
            if (!views.TryGetValue(item, out var view))
            {
                var chosen = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
                var content = chosen?.CreateContent();
                view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = (content as TextCell)?.Text ?? item?.ToString() };
                view.BindingContext = item;
                list.AddLogicalChild(view);
                views[item] = view;
            }
            Walk(view, items);
        }
        foreach (var gone in views.Keys.Except(shown).ToList())
        {
            list.RemoveLogicalChild(views[gone]);
            views.Remove(gone);
        }
    }

    private static bool OffScreen(VisualElement visual) =>
        Math.Abs(visual.TranslationX) >= Math.Max(App.ScreenWidth, 1) || Math.Abs(visual.TranslationY) >= Math.Max(App.ScreenHeight, 1);

    /// <summary>
    /// The names a person reads for a field, joined by " / ": its placeholder or title, its own
    /// or its wrapper's (a custom entry), and its automation id.
    /// </summary>
    public static string FieldName(Element element) => string.Join(" / ", FieldNames(element));

    /// <summary>The names of a field, see <see cref="FieldName"/>.</summary>
    public static List<string> FieldNames(Element element)
    {
        var names = new List<string>();
        int depth = 0;
        for (Element e = element; e != null && e is not Page && depth < 4; e = e.Parent, depth++)
        {
            foreach (var property in new[] { "Title", "Placeholder", "AutomationId" })
            {
                if (e.GetType().GetProperty(property)?.GetValue(e) is string { Length: > 0 } value && !names.Contains(value))
                {
                    names.Add(value);
                }
            }
        }
        // A switch or check box with no name of its own is read by the label before it, else by
        // the label after it.
        if (names.Count == 0 && element is Switch or CheckBox && element.Parent is Layout layout
            && (layout.Children.TakeWhile(child => child != element).OfType<Label>().LastOrDefault()
                ?? layout.Children.SkipWhile(child => child != element).OfType<Label>().FirstOrDefault())?.Text is { Length: > 0 } label)
        {
            names.Add(label);
        }
        return names;
    }

    /// <summary>
    /// A switch's name, else the text of the label just before it, as a person reads a row of a
    /// caption and a switch.
    /// </summary>
    private static string SwitchName(Switch toggle, List<ScreenItem> items) =>
        FieldName(toggle) is { Length: > 0 } name ? name : items.LastOrDefault(i => i.Element is Label)?.Text ?? "";

    /// <summary>An HTML page's text as it shows: tags left out, a line per block, entities decoded.</summary>
    private static string HtmlText(string html) => string.Join("\n", WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html ?? "", @"<(br|/p|/div|/li|/h\d)\b[^>]*>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", ""))
        .Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0));

    private static string FileName(ImageSource source) => source is FileImageSource file ? Path.GetFileNameWithoutExtension(file.File) : "image";

    #endregion

    #region TOUCHING

    /// <summary>Whether an item is more than a plain label: a control, a span or a label with a tap gesture.</summary>
    public static bool Touchable(ScreenItem item) => item.Element is not Label || Tappable(item.Element) != null;

    /// <summary>The nearest element, this one or one holding it, with a tap gesture.</summary>
    private static View Tappable(Element element)
    {
        int depth = 0;
        for (Element e = element; e != null && e is not Page && depth < 4; e = e.Parent, depth++)
        {
            if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                return view;
            }
        }
        return null;
    }

    /// <summary>
    /// Touches an item: clicks a button, toggles a switch, or sends the tap of the nearest tap
    /// gesture (a span's own first), or selects a list item.
    /// </summary>
    public static string Tap(ScreenItem item)
    {
        switch (item.Element)
        {
            case Button { IsEnabled: false }:
                return "the button is disabled";
            case Button button:
                button.SendClicked();
                return null;
            case ImageButton button:
                button.SendClicked();
                return null;
            case Switch toggle:
                toggle.IsToggled = !toggle.IsToggled;
                return null;
            case CheckBox check:
                check.IsChecked = !check.IsChecked;
                return null;
            case RadioButton radio:
                radio.IsChecked = true;
                return null;
            case Span span:
                span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(tap => sendTapped.Invoke(tap, [span.Parent?.Parent as View, null]));
                return null;
        }
        var target = Tappable(item.Element);
        if (target != null)
        {
            target.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(tap => sendTapped.Invoke(tap, [target, null]));
            return null;
        }
        for (Element e = item.Element; e?.Parent != null; e = e.Parent)
        {
            if (e.Parent is SelectableItemsView list && list.SelectionMode != SelectionMode.None)
            {
                list.SelectedItem = e.BindingContext;
                return null;
            }
            if (e is Cell cell && e.Parent is ListView listView)
            {
                listView.NotifyRowTapped(((ITemplatedItemsView<Cell>)listView).TemplatedItems.GetGlobalIndexOfItem(cell.BindingContext), cell);
                return null;
            }
        }
        return "nothing happens: it is not tappable";
    }

    /// <summary>
    /// Types into a field: sets an entry's text (it gains the focus first and loses it after, as
    /// when a person moves on to the next field), or picks a picker's option or a date.
    /// </summary>
    public static string Type(ScreenItem item, string text)
    {
        switch (item.Element)
        {
            case InputView input:
                ((IView)input).IsFocused = true;
                input.Text = text;
                ((IView)input).IsFocused = false;
                return null;
            case Picker picker:
                int index = picker.Items.ToList().FindIndex(o => string.Equals(o, text, StringComparison.OrdinalIgnoreCase));
                if (index < 0) return "no such option: " + text;
                picker.SelectedIndex = index;
                return null;
            case DatePicker date:
                date.Date = DateTime.Parse(text);
                return null;
        }
        return "not a field";
    }

    #endregion
}
