// Stand-in for the phone's display: what the person sees, as text, and what they can tap, type, pick or toggle there.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using FFImageLoading.Forms;
using InTheHand.Forms;
using NewsExchangeCommon.Core;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace NewsExchangeDevice
{
    class ScreenReader
    {
        readonly StringBuilder _text = new StringBuilder();
        public readonly List<(string Text, Action Act)> Taps = new List<(string, Action)>();
        public readonly List<(string Text, Action Act)> DoubleTaps = new List<(string, Action)>();
        public readonly List<InputView> Inputs = new List<InputView>();
        public readonly List<Picker> Pickers = new List<Picker>();
        public readonly List<DatePicker> Dates = new List<DatePicker>();
        public readonly List<Switch> Switches = new List<Switch>();
        public readonly List<SfPullToRefresh> Pullables = new List<SfPullToRefresh>();
        public readonly List<SfListView> Lists = new List<SfListView>();
        public FlyoutPage Flyout;
        /// <summary>The views that are disabled, or inside a disabled view: the person can't use them.</summary>
        public readonly HashSet<Element> Disabled = new HashSet<Element>();
        /// <summary>What tapping a disabled view does: the device refuses it.</summary>
        public static readonly Action Refused = () => { };
        bool _enabled = true;

        /// <summary>A row of a list: its parts on one line, tapped as a whole.</summary>
        class Row
        {
            public readonly List<string> Parts = new List<string>();
            public Action Tap;
            public bool Selected;
        }

        public ScreenReader()
        {
            if (Screen.Pages.Count == 0)
            {
                _text.AppendLine("(nothing on screen)");
                return;
            }
            var bar = Screen.Activity.ActionBar;
            var title = bar.DisplayShowCustomEnabled && bar.CustomView is Android.Widget.TextView view ? view.Text : Chain().Last().Title;
            _text.AppendLine(("== " + title).TrimEnd() + " ==");
            foreach (var item in Chain().SelectMany(p => p.ToolbarItems))
            {
                Add(Taps, item.Text ?? Name(item.IconImageSource), ((IMenuItemController)item).Activate);
            }
            if (Taps.Count > 0)
            {
                _text.AppendLine("toolbar: " + string.Join(" ", Taps.Select(t => "[" + t.Text + "]")));
            }
            ReadPage(Screen.Pages[0]);
            switch (Screen.Dialogs.LastOrDefault())
            {
                case AlertArguments alert:
                    _text.AppendLine("-- " + alert.Title + " --").AppendLine(alert.Message)
                        .AppendLine(string.Concat(new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => "[" + b + "] ")).TrimEnd());
                    break;
                case ActionSheetArguments sheet:
                    _text.AppendLine("-- " + sheet.Title + " --")
                        .AppendLine(string.Concat(new[] { sheet.Destruction }.Concat(sheet.Buttons).Append(sheet.Cancel).Where(b => b != null).Select(b => "[" + b + "] ")).TrimEnd());
                    break;
            }
        }

        public string Text => _text.ToString();

        /// <summary>The pages whose bars are on screen: the outermost page, then each container's current page.</summary>
        static IEnumerable<Page> Chain()
        {
            for (var page = Screen.Pages[0]; page != null; page = page is FlyoutPage f ? f.Detail : (page as IPageContainer<Page>)?.CurrentPage)
            {
                yield return page;
            }
        }

        void ReadPage(Page page)
        {
            switch (page)
            {
                case FlyoutPage flyout:
                    Flyout = flyout;
                    // The drawer covers the page; in split mode the menu stands beside it.
                    var split = ((IFlyoutPageController)flyout).ShouldShowSplitMode;
                    if (flyout.IsPresented || split)
                    {
                        _text.AppendLine("-- menu --");
                        ReadPage(flyout.Flyout);
                        _text.AppendLine("--");
                    }
                    if (!flyout.IsPresented || split)
                    {
                        ReadPage(flyout.Detail);
                    }
                    break;
                case IPageContainer<Page> container:
                    ReadPage(container.CurrentPage);
                    break;
                default:
                    ReadChildren(page, null, null, null, null);
                    break;
            }
        }

        /// <summary>Reads the children top to bottom, left to right, leaving out those a later sibling with a background covers.</summary>
        void ReadChildren(Element element, Action tap, Action doubleTap, Row row, HashSet<object> items)
        {
            var children = ((IElementController)element).LogicalChildren;
            // Here a later visible sibling with any nonzero alpha, whose bounds wholly contain the
            // child, drops the child from the text. On a real screen a translucent background
            // still lets the child show through. A sibling that covers only part of the child
            // hides nothing here.
            bool Covered(Element child, int index) => child is VisualElement visual && children.Skip(index + 1).OfType<VisualElement>()
                .Any(s => s.IsVisible && s.BackgroundColor.A > 0 && s.Bounds.Contains(visual.Bounds) && visual.Width > 0);
            double Top(Element child) => (child as VisualElement)?.Y ?? 0;
            double Height(Element child) => Math.Max(0, (child as VisualElement)?.Height ?? 0);
            var sorted = children.Where((c, i) => !Covered(c, i)).OrderBy(Top).ToList();
            for (int first = 0, next; first < sorted.Count; first = next)
            {
                // Children that start within half a height of the first one form a line, read left to right.
                for (next = first + 1; next < sorted.Count && Top(sorted[next]) - Top(sorted[first]) < Math.Min(Height(sorted[first]), Height(sorted[next])) / 2; next++)
                {
                }
                foreach (var child in sorted.Skip(first).Take(next - first).OrderBy(c => (c as VisualElement)?.X ?? 0))
                {
                    Read(child, tap, doubleTap, row, items);
                }
            }
        }

        void Read(Element element, Action tap, Action doubleTap, Row row, HashSet<object> items)
        {
            // A disabled view takes no touch, nor do the views inside it.
            var enabled = _enabled;
            _enabled &= !(element is VisualElement visual) || visual.IsEnabled;
            if (!_enabled)
            {
                Disabled.Add(element);
            }
            ReadView(element, tap, doubleTap, row, items);
            _enabled = enabled;
        }

        void ReadView(Element element, Action tap, Action doubleTap, Row row, HashSet<object> items)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity == 0 || visual.Width == 0))
            {
                return;
            }
            if (element is View view)
            {
                foreach (var gesture in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                {
                    if (gesture.NumberOfTapsRequired == 2)
                    {
                        doubleTap = () => gesture.SendTapped(view);
                    }
                    else
                    {
                        tap = () => gesture.SendTapped(view);
                        // A translucent backdrop that takes taps (a popup's or an overlay's) is tapped as "outside".
                        if (view.BackgroundColor.A > 0 && view.BackgroundColor.A < 1)
                        {
                            Add(Taps, "outside", tap);
                        }
                    }
                }
                if (row == null && items != null && items.Contains(view.BindingContext))
                {
                    var item = view.BindingContext;
                    var list = element.Parent;
                    while (!(list is SfListView))
                    {
                        list = list.Parent;
                    }
                    ReadRow(new Row { Tap = () => ((SfListView)list).TapItem(item), Selected = ((SfListView)list).SelectedItems.Contains(item) }, r => ReadChildren(view, r.Tap, doubleTap, r, items));
                    return;
                }
            }
            switch (element)
            {
                case Label label:
                    Show(Clip(label), tap, doubleTap, row);
                    break;
                case Entry entry:
                    Inputs.Add(entry);
                    // Android draws each character of a password as a dot. Here each becomes a
                    // star, one per character, so only the length of the text shows.
                    Show("entry \"" + entry.Placeholder + "\": " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text), null, null, row);
                    break;
                case Editor editor:
                    Inputs.Add(editor);
                    Show("editor \"" + editor.Placeholder + "\": " + editor.Text, null, null, row);
                    break;
                case Button button:
                    Show("[" + (string.IsNullOrEmpty(button.Text) ? "icon " + Name(button.ImageSource) : button.Text) + "]", ((IButtonController)button).SendClicked, doubleTap, row);
                    break;
                case ImageButton imageButton:
                    Show("[icon " + Name(imageButton.Source) + "]", imageButton.SendClicked, doubleTap, row);
                    break;
                case Image image when image.Source != null:
                    Show("image " + Name(image.Source), tap, doubleTap, row);
                    break;
                case CachedImage cached:
                    Show("image " + Name(cached.Source) + (cached.Source is UriImageSource ? " (" + cached.LoadedBytes + " bytes)" : ""), tap, doubleTap, row);
                    break;
                case Switch toggle:
                    Switches.Add(toggle);
                    Show("switch " + Switches.Count + ": " + (toggle.IsToggled ? "on" : "off"), null, null, row);
                    break;
                case Picker picker:
                    Pickers.Add(picker);
                    Show("picker \"" + picker.Title + "\": " + (picker.SelectedIndex < 0 ? "-" : picker.Items[picker.SelectedIndex]), null, null, row);
                    break;
                case DatePicker date:
                    Dates.Add(date);
                    Show("date " + Dates.Count + ": " + date.Date.ToString("yyyy-MM-dd"), null, null, row);
                    break;
                case WebView web:
                    Show("web " + (web.Source is UrlWebViewSource url ? Short(url.Url) : web.Source is HtmlWebViewSource html ? Html(html.Html) : "(empty)"), tap, doubleTap, row);
                    break;
                case MediaElement media:
                    // A media element is only described by its source and its CurrentState.
                    // Nothing is played or shown, unlike the control on a phone.
                    Show("media " + Short(media.Source) + " (" + media.CurrentState + ")", tap, doubleTap, row);
                    break;
                case ActivityIndicator busy when busy.IsRunning:
                    Show("(busy)", null, null, row);
                    break;
                case ListView list:
                    ReadListView(list);
                    break;
                case SfListView list:
                    Lists.Add(list);
                    ReadChildren(list, tap, doubleTap, row, new HashSet<object>((list.ItemsSource ?? new object[0]).Cast<object>()));
                    // In Manual mode the list ends with a Load More button while its command can run.
                    if (list.IsBusy)
                    {
                        Show("(loading)", null, null, row);
                    }
                    else if (list.LoadMoreOption != LoadMoreOption.None && list.LoadMoreCommand?.CanExecute(list.LoadMoreCommandParameter) == true)
                    {
                        Show("[Load More]", list.LoadMore, null, row);
                    }
                    break;
                case SfPullToRefresh pull:
                    Pullables.Add(pull);
                    if (pull.IsRefreshing)
                    {
                        Show("(refreshing)", null, null, row);
                    }
                    ReadChildren(pull, tap, doubleTap, row, items);
                    break;
                default:
                    ReadChildren(element, tap, doubleTap, row, items);
                    break;
            }
        }

        void ReadListView(ListView list)
        {
            if (list.HeaderElement != null)
            {
                Read(list.HeaderElement, null, null, null, null);
            }
            var index = 0;
            foreach (var cell in ((ITemplatedItemsView<Cell>)list).TemplatedItems.ToList())
            {
                var i = index++;
                ReadRow(new Row { Tap = () => list.NotifyRowTapped(i, cell) }, r =>
                {
                    if (cell is ViewCell viewCell)
                    {
                        Read(viewCell.View, r.Tap, null, r, null);
                    }
                    else if (cell is TextCell textCell)
                    {
                        Show(textCell.Text, r.Tap, null, r);
                        Show(textCell.Detail, r.Tap, null, r);
                    }
                });
            }
            if (list.FooterElement != null)
            {
                Read(list.FooterElement, null, null, null, null);
            }
        }

        void ReadRow(Row row, Action<Row> read)
        {
            read(row);
            if (row.Parts.Count > 0)
            {
                var line = string.Join(" | ", row.Parts);
                _text.AppendLine("- " + line + (row.Selected ? " (selected)" : ""));
                Add(Taps, line, row.Tap);
            }
        }

        void Show(string text, Action tap, Action doubleTap, Row row)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            if (!_enabled)
            {
                (tap, doubleTap) = (tap == null ? null : Refused, doubleTap == null ? null : Refused);
            }
            Add(Taps, text.Trim('[', ']'), tap);
            Add(DoubleTaps, text.Trim('[', ']'), doubleTap);
            text += _enabled ? "" : " (disabled)";
            if (row != null)
            {
                row.Parts.Add(text);
            }
            else
            {
                _text.AppendLine(tap != null && !text.StartsWith("[") ? "[" + text + "]" : text);
            }
        }

        static void Add(List<(string, Action)> targets, string text, Action act)
        {
            if (act != null)
            {
                targets.Add((text, act));
            }
        }

        /// <summary>A label's text as shown: newlines as " / ", cut at its MaxLines or its single line.</summary>
        static string Clip(Label label)
        {
            var text = (label.FormattedText?.ToString() ?? label.Text)?.Replace("\r", "").Replace("\n", " / ");
            var lines = label.MaxLines > 0 ? label.MaxLines : label.LineBreakMode == LineBreakMode.WordWrap || label.LineBreakMode == LineBreakMode.CharacterWrap ? 0 : 1;
            // Android measures a label's text in its font. Here the width allows one character per
            // 8 units, falling back to the screen width before layout. For example, a 160-wide
            // label with MaxLines 2 allows 2 × 20 = 40 characters. A 50-character text becomes its
            // first 39 characters plus "…". A wrapping label without MaxLines is never cut.
            var length = lines * (int)((label.Width > 0 ? label.Width : Screen.Size.Width) / 8);
            return lines == 0 || text == null || text.Length <= length ? text : text.Substring(0, Math.Max(0, length - 1)) + "…";
        }

        static string Name(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return Short(uri.Uri);
                case FontImageSource font: return font.Glyph;
                case null: return "(none)";
                default: return "(" + source.GetType().Name + ")";
            }
        }

        /// <summary>An address of the backend as ~/path, others as they are.</summary>
        static string Short(object address) => address?.ToString().Replace(ContextHelper.BASE_URL, "~/");

        /// <summary>The text of an HTML document, its first lines.</summary>
        static string Html(string html)
        {
            var text = Regex.Replace(html ?? "", "<(script|style)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            // A web view on a phone renders the page and runs its scripts. Here scripts and styles
            // are removed, line-ending tags become newlines, the other tags are dropped and
            // entities are decoded, leaving plain text. For example, "<p>Hi</p><script>x</script>"
            // reads as "Hi".
            text = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(text, "<br ?/?>|</(p|div|li|tr|h[1-6]|title)>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", ""));
            var lines = text.Split('\n').Select(l => Regex.Replace(l, "\\s+", " ").Trim()).Where(l => l.Length > 0).ToList();
            if (lines.Count == 0)
            {
                // A page without text, such as a player, is shown by the addresses it embeds.
                lines = Regex.Matches(html ?? "", "src=\"([^\"]*)\"").Select(m => "embeds " + m.Groups[1].Value).ToList();
            }
            // At most eight non-empty lines are kept, joined by " / ". A longer text ends with " /
            // …" to show that more lines exist.
            return string.Join(" / ", lines.Take(8)) + (lines.Count > 8 ? " / …" : "");
        }
    }
}
