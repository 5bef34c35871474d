// The screen as text: the top page (a popup above its page, a dialog above everything), then a numbered line
// for each thing a person sees or touches, in the order of the visual tree; hidden things are left out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Input;
using Plugin.Media;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms;

namespace AndroidHost
{
    internal sealed class ScreenLine
    {
        public string Text;
        public Action Tap;
        public Action<string> Type;
    }

    public sealed partial class Device
    {
        private readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        private readonly List<ZXingScannerView> _scanners = new List<ZXingScannerView>();
        private readonly ConditionalWeakTable<VisualElement, string> _rendered = new ConditionalWeakTable<VisualElement, string>();
        private VisualElement _focused;
        private List<ScreenLine> _lines;
        private StringBuilder _text;
        private Tuple<string, IList<string>, Action<int>> _choice;

        private string Render()
        {
            _lines = new List<ScreenLine>();
            _text = new StringBuilder();
            _scanners.Clear();
            var popups = PopupNavigation.Instance.PopupStack;
            var chain = new List<Page>();
            if (popups.Count > 0)
            {
                chain.Add(popups[popups.Count - 1]);
            }
            else
            {
                AddShown(Root(), chain);
            }

            var page = chain.LastOrDefault();
            if (page == null)
            {
                return "(no page)";
            }

            var hasBar = chain.Any(p => p is NavigationPage) && NavigationPage.GetHasNavigationBar(page);
            var title = string.IsNullOrEmpty(page.Title) && hasBar ? TextOf(NavigationPage.GetTitleView(page)) : page.Title;
            // An open menu is shown under the name of its flyout page.
            var shown = chain.Count > 1 && chain[chain.Count - 2] is FlyoutPage flyout && flyout.Flyout == page ? flyout : page;
            _text.AppendLine($"[{shown.GetType().Name}] {title}".TrimEnd());
            if (!RenderDialog())
            {
                RenderPage(page, chain, hasBar);
            }

            if (MediaHost.IsWaiting)
            {
                _text.AppendLine(_photoSource + ": waiting for a photo");
            }

            if (_askedPath != null)
            {
                _text.AppendLine($"files: waiting for a file ({_askedTitle})");
            }

            lock (_output)
            {
                _output.ForEach(line => _text.AppendLine("device: " + line));
            }

            return _text.ToString().TrimEnd();
        }

        private bool RenderDialog()
        {
            var dialog = PendingDialog();
            if (dialog is AlertArguments alert)
            {
                _text.AppendLine("alert: " + alert.Title);
                if (!string.IsNullOrEmpty(alert.Message))
                {
                    _text.AppendLine("  " + alert.Message);
                }

                if (alert.Accept != null)
                {
                    Add(0, "choice", alert.Accept, () => alert.SetResult(true));
                }

                Add(0, "choice", alert.Cancel, () => alert.SetResult(false));
            }
            else if (dialog is ActionSheetArguments sheet)
            {
                _text.AppendLine("sheet: " + sheet.Title);
                foreach (var button in (sheet.Destruction == null ? sheet.Buttons : new[] { sheet.Destruction }.Concat(sheet.Buttons)).Append(sheet.Cancel).Where(b => b != null))
                {
                    Add(0, "choice", button, () => sheet.SetResult(button));
                }
            }
            else if (_choice != null)
            {
                var choice = _choice;
                _text.AppendLine("choose: " + choice.Item1);
                for (var i = 0; i < choice.Item2.Count; i++)
                {
                    var index = i;
                    Add(0, "choice", choice.Item2[i], () =>
                    {
                        _choice = null;
                        choice.Item3(index);
                    });
                }
            }

            return dialog != null || _choice != null;
        }

        private void RenderPage(Page page, List<Page> chain, bool hasBar)
        {
            var flyout = chain.OfType<FlyoutPage>().LastOrDefault();
            var navigation = chain.OfType<NavigationPage>().LastOrDefault();
            if (flyout != null && !flyout.IsPresented && hasBar && navigation?.Navigation.NavigationStack.Count < 2)
            {
                Add(0, "menu", flyout.Flyout?.Title ?? string.Empty, () => flyout.IsPresented = true);
            }

            if (hasBar)
            {
                foreach (var item in chain.SelectMany(p => p.ToolbarItems).OrderBy(i => i.Priority))
                {
                    Add(0, "toolbar", NonEmpty(item.Text) ?? ImageName(item.IconImageSource), item.IsEnabled ? () => ((IMenuItemController)item).Activate() : (Action)null);
                }
            }

            Walk(page, 0, false);
            if (SnackBarHost.Current is var bar && bar != null)
            {
                _text.AppendLine("snackbar: " + bar.MessageOptions?.Message);
                foreach (var action in bar.Actions ?? Enumerable.Empty<Xamarin.CommunityToolkit.UI.Views.Options.SnackBarActionOptions>())
                {
                    Add(0, "action", action.Text, () => SnackBarHost.Dismiss(action));
                }
            }
        }

        private static void AddShown(Page page, List<Page> chain)
        {
            if (page == null)
            {
                return;
            }

            chain.Add(page);
            if (page is FlyoutPage flyout)
            {
                AddShown(flyout.IsPresented ? flyout.Flyout : flyout.Detail, chain);
            }
            else if (page is IPageContainer<Page> container)
            {
                AddShown(container.CurrentPage, chain);
            }
        }

        // The top modal page, else the main page.
        private static Page Root()
        {
            var modals = Application.Current?.MainPage?.Navigation.ModalStack;
            return modals?.Count > 0 ? modals[modals.Count - 1] : Application.Current?.MainPage;
        }

        private static FlyoutPage FindPresentedFlyout()
        {
            var chain = new List<Page>();
            AddShown(Root(), chain);
            return chain.OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented);
        }

        // muted: inside a tappable view or a list item, whose line already carries the texts and images.
        private void Walk(Element element, int depth, bool muted)
        {
            if (IsHidden(element))
            {
                return;
            }

            if (element is VisualElement shown)
            {
                _rendered.GetValue(shown, v =>
                {
                    v.FocusChangeRequested += OnFocusChangeRequested;
                    if (v is IScrollViewController scrollView)
                    {
                        // A scroll asked for ends at once.
                        scrollView.ScrollToRequested += (sender, args) => scrollView.SendScrollFinished();
                    }

                    return string.Empty;
                });
            }

            var view = element as View;
            var taps = view?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (taps?.Count > 0 && !(view is Button || view is ImageButton))
            {
                var tapName = TextOf(view) ?? taps.Select(t => CommandName(t.Command, t)).FirstOrDefault(n => n != null) ?? ImageName(SourceOf(view) ?? FirstImage(view));
                Add(depth, "tap", tapName ?? string.Empty, Enabled(view, () => taps.ForEach(t => t.SendTapped(view))));
                WalkChildren(element, depth + 1, true);
                return;
            }

            switch (element)
            {
                case Label label:
                    // A tappable span (a link within a text) is a line of its own; a text of such spans alone is shown as them.
                    var spans = muted ? new List<Span>() : label.FormattedText?.Spans.Where(s => s.GestureRecognizers.Any()).ToList() ?? new List<Span>();
                    if (!muted && LabelText(label).Length > 0 && (spans.Count == 0 || label.FormattedText.Spans.Except(spans).Any(s => !string.IsNullOrWhiteSpace(s.Text))))
                    {
                        Add(depth, "label", IconName(label.Text) ?? LabelText(label));
                    }

                    foreach (var span in spans)
                    {
                        Add(depth, "tap", span.Text, () => span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(t => t.SendTapped(label)));
                    }

                    return;
                case Xamarin.Forms.GoogleMaps.Map map:
                    Add(depth, "map", map.VisibleRegion == null ? string.Empty : "centre " + Position(map.VisibleRegion.Center));
                    foreach (var pin in map.Pins.ToList())
                    {
                        Add(depth + 1, "pin", NonEmpty(pin.Label) ?? Position(pin.Position), () => map.SendPinClicked(pin));
                    }

                    return;
                case Button button:
                    var text = IconName(button.Text) == null ? NonEmpty(button.Text) : null;
                    Add(depth, "button", text ?? CommandName(button.Command, button) ?? IconName(button.Text) ?? ImageName(button.ImageSource), Enabled(button, button.SendClicked));
                    return;
                case ImageButton imageButton:
                    Add(depth, "button", CommandName(imageButton.Command, imageButton) ?? ImageName(imageButton.Source), Enabled(imageButton, imageButton.SendClicked));
                    return;
                case Entry entry:
                    // Typing sets the whole text at once and then raises Completed, as if the
                    // keyboard's done key had been pressed. The Android renderer instead changes
                    // Text with each key and raises Completed only on that key.
                    AddTyped(depth, "entry", entry.Placeholder, entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text, entry, text =>
                    {
                        entry.Text = text;
                        entry.SendCompleted();
                    });
                    return;
                case Editor editor:
                    AddTyped(depth, "editor", editor.Placeholder, editor.Text, editor, text =>
                    {
                        editor.Text = text;
                        editor.SendCompleted();
                    });
                    return;
                case SearchBar searchBar:
                    // The text is set and the search is raised in one step. On Android,
                    // OnSearchButtonPressed runs only when the person presses the keyboard's
                    // search key.
                    AddTyped(depth, "search", searchBar.Placeholder, searchBar.Text, searchBar, text =>
                    {
                        searchBar.Text = text;
                        searchBar.OnSearchButtonPressed();
                    });
                    return;
                case DatePicker datePicker:
                    // No date dialog opens here, unlike on Android. The typed text is read with
                    // DateTime.Parse in the invariant culture and becomes the Date. Text that does
                    // not parse throws instead of being refused by the dialog.
                    AddTyped(depth, "date", null, datePicker.Date.ToString("yyyy-MM-dd"), datePicker, text => datePicker.Date = DateTime.Parse(text, CultureInfo.InvariantCulture));
                    return;
                case TimePicker timePicker:
                    // No time dialog opens here, unlike on Android. The typed text is read with
                    // TimeSpan.Parse in the invariant culture.
                    AddTyped(depth, "time", null, timePicker.Time.ToString(@"hh\:mm"), timePicker, text => timePicker.Time = TimeSpan.Parse(text, CultureInfo.InvariantCulture));
                    return;
                case Switch toggle:
                    Add(depth, "switch", toggle.IsToggled ? "on" : "off", Enabled(toggle, () => toggle.IsToggled = !toggle.IsToggled));
                    return;
                case CheckBox checkBox:
                    Add(depth, "checkbox", checkBox.IsChecked ? "[x]" : "[ ]", Enabled(checkBox, () => checkBox.IsChecked = !checkBox.IsChecked));
                    return;
                case RadioButton radio:
                    Add(depth, "radio", (radio.IsChecked ? "(x) " : "( ) ") + (radio.Content is View content ? TextOf(content) : radio.Content?.ToString()), Enabled(radio, () => radio.IsChecked = true));
                    return;
                case Picker picker:
                    var items = picker.Items.ToList();
                    // Tapping a picker opens a plain numbered choice list on the next screen, not
                    // Android's picker dialog. A choice sets SelectedIndex, and back closes the
                    // list without changing it.
                    Add(depth, "picker", $"{picker.Title}: {(picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? items[picker.SelectedIndex] : string.Empty)}".Trim(),
                        Enabled(picker, () => _choice = Tuple.Create(picker.Title, (IList<string>)items, (Action<int>)(i => picker.SelectedIndex = i))));
                    return;
                case RefreshView refresh when refresh.Command != null:
                    // Pulling the list down, as the renderer does (the view model's binding stays).
                    Add(depth, "refresh", refresh.IsRefreshing ? "refreshing" : null, Enabled(refresh, () => ((IElementController)refresh).SetValueFromRenderer(RefreshView.IsRefreshingProperty, true)));
                    WalkChildren(refresh, depth, muted);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        Add(depth, "busy", string.Empty);
                    }

                    return;
                case ListView listView:
                    WalkListView(listView, depth);
                    return;
                case ItemsView itemsView:
                    WalkItemsView(itemsView, depth);
                    return;
                case TableView tableView:
                    foreach (var cell in tableView.Root.SelectMany(section => section).OfType<ViewCell>())
                    {
                        Walk(cell.View, depth, muted);
                    }

                    return;
                case SignaturePadView pad:
                    // Nothing is drawn with a finger, as it is on Android. The typed text is read
                    // as space-separated "x,y" pairs with invariant numbers, and all of them are
                    // added as a single stroke.
                    Add(depth, "signature", pad.IsBlank ? "blank" : pad.Strokes.Count() + (pad.Strokes.Count() == 1 ? " stroke" : " strokes"), null, points => pad.AddStroke(points.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                        .Select(p => p.Split(',')).Select(p => new Point(double.Parse(p[0], CultureInfo.InvariantCulture), double.Parse(p[1], CultureInfo.InvariantCulture))).ToList()));
                    return;
                case ZXingScannerView scanner:
                    _scanners.Add(scanner);
                    Add(depth, "scanner", scanner.IsScanning ? "scanning" : "paused");
                    return;
            }

            if (!muted && SourceOf(view) is ImageSource source && ImageName(source) is string name)
            {
                Add(depth, "image", name);
            }

            WalkChildren(element, depth, muted);
        }

        // As a renderer does: a view shown that asks for the focus gets it, and the view that had it loses it.
        private void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs args)
        {
            if (args.Focus && _focused != sender)
            {
                Unfocus();
            }

            ((IElementController)sender).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, args.Focus);
            _focused = args.Focus ? (VisualElement)sender : null;
            args.Result = true;
        }

        // A person's tap or typing takes the focus from the view that had it.
        private void Unfocus()
        {
            var focused = _focused;
            _focused = null;
            ((IElementController)focused)?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        private void WalkChildren(Element element, int depth, bool muted)
        {
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Walk(child, depth, muted);
            }
        }

        private void WalkListView(ListView listView, int depth)
        {
            var controller = (IListViewController)listView;
            if (controller.HeaderElement != null)
            {
                Walk(controller.HeaderElement, depth, false);
            }

            ITemplatedItemsList<Cell> all = listView.TemplatedItems;
            var groups = listView.IsGroupingEnabled ? Enumerable.Range(0, all.Count).Select(all.GetGroup).ToList() : new List<ITemplatedItemsList<Cell>> { all };
            for (var g = 0; g < groups.Count; g++)
            {
                if (listView.IsGroupingEnabled)
                {
                    _text.AppendLine(new string(' ', depth * 2) + "group: " + CellText(groups[g].HeaderContent));
                }

                for (var i = 0; i < groups[g].Count; i++)
                {
                    var cell = groups[g][i];
                    var group = g;
                    var index = i;
                    Add(depth, "item", CellText(cell), listView.IsEnabled ? () => listView.NotifyRowTapped(group, index, cell) : (Action)null);
                    if (cell is ViewCell viewCell && viewCell.View != null)
                    {
                        Walk(viewCell.View, depth + 1, true);
                    }
                }
            }

            if (controller.FooterElement != null)
            {
                Walk(controller.FooterElement, depth, false);
            }
        }

        private static string CellText(Cell cell)
            => (cell is TextCell textCell ? string.Join(" | ", new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t))) : TextOf((cell as ViewCell)?.View)) ?? string.Empty;

        private void WalkItemsView(ItemsView itemsView, int depth)
        {
            var structured = itemsView as StructuredItemsView;
            WalkDecoration(itemsView, structured?.Header, structured?.HeaderTemplate, depth);
            var items = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if ((itemsView as GroupableItemsView)?.IsGrouped == true)
            {
                items = items.SelectMany(g => ((IEnumerable)g).Cast<object>()).ToList();
            }

            items.RemoveAll(i => i == null);

            if (items.Count == 0)
            {
                WalkDecoration(itemsView, itemsView.EmptyView, itemsView.EmptyViewTemplate, depth);
            }

            // Unlike the Android CollectionView renderer, which creates views only for the items
            // in sight and recycles them, every item here gets its own view from the template.
            // Each view is kept per item object between screens, so its state lasts until the item
            // leaves the source.
            var old = _itemViews.GetOrCreateValue(itemsView);
            var views = new Dictionary<object, View>();
            foreach (var item in items)
            {
                var template = itemsView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : itemsView.ItemTemplate;
                // A view is made anew when the item had none on the last screen, or when the same
                // item object appears twice in the source. Only the first occurrence reuses the
                // kept view.
                if (!old.TryGetValue(item, out var itemView) || views.ContainsKey(item))
                {
                    itemView = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                    itemView.BindingContext = item;
                    itemView.Parent = itemsView;
                }

                views[item] = itemView;
                var text = TextOf(itemView);
                if (itemsView is CarouselView || (itemsView as SelectableItemsView)?.SelectionMode != SelectionMode.None)
                {
                    Add(depth, "item", text ?? string.Empty, Enabled(itemsView, () => Select(itemsView, item)));
                    Walk(itemView, depth + 1, true);
                }
                else if (Tappables(itemView).ToList() is var tappables && tappables.Count == 1 && TextOf(tappables[0]) == text)
                {
                    // An item whose text all sits in one tappable view is shown as that view.
                    Walk(itemView, depth, true);
                }
                else
                {
                    Add(depth, "item", text ?? string.Empty);
                    Walk(itemView, depth + 1, true);
                }
            }

            // Views of items that are no longer in the source lose their parent, because Android
            // would discard them.
            foreach (var gone in old.Where(o => !views.ContainsKey(o.Key)))
            {
                gone.Value.Parent = null;
            }

            _itemViews.AddOrUpdate(itemsView, views);
            // The renderer raises RemainingItemsThresholdReached only as scrolling nears the end
            // of the list. Here it is a command line, offered whenever the threshold is 0 or more
            // and there are items, however short the list is.
            if (itemsView.RemainingItemsThreshold >= 0 && items.Count > 0)
            {
                // Scrolling down to the last items.
                Add(depth, "scroll", "to the end", Enabled(itemsView, itemsView.SendRemainingItemsThresholdReached));
            }

            WalkDecoration(itemsView, structured?.Footer, structured?.FooterTemplate, depth);
        }

        private void WalkDecoration(ItemsView itemsView, object content, DataTemplate template, int depth)
        {
            var view = content as View ?? template?.CreateContent() as View;
            if (view == null && content is string text)
            {
                Add(depth, "label", text);
                return;
            }

            if (view != null)
            {
                if (!(content is View))
                {
                    view.BindingContext = content;
                }

                view.Parent = view.Parent ?? itemsView;
                Walk(view, depth, false);
            }
        }

        private static void Select(ItemsView itemsView, object item)
        {
            if (itemsView is CarouselView carousel)
            {
                carousel.CurrentItem = item;
            }
            else if (itemsView is SelectableItemsView selectable && selectable.SelectionMode == SelectionMode.Multiple)
            {
                if (!selectable.SelectedItems.Remove(item))
                {
                    selectable.SelectedItems.Add(item);
                }
            }
            else if (itemsView is SelectableItemsView single)
            {
                single.SelectedItem = item;
            }
        }

        private void Add(int depth, string kind, string text, Action tap = null, Action<string> type = null)
        {
            var line = new ScreenLine { Text = string.IsNullOrEmpty(text) ? kind : $"{kind}: {text}", Tap = tap, Type = type };
            _lines.Add(line);
            _text.AppendLine($"{new string(' ', depth * 2)}{_lines.Count,2}. {line.Text}");
        }

        private void AddTyped(int depth, string kind, string placeholder, string text, VisualElement element, Action<string> type)
        {
            var label = string.IsNullOrEmpty(placeholder) ? kind : $"{kind} ({placeholder})";
            Add(depth, label, text ?? string.Empty, null, element.IsEnabled && (element as InputView)?.IsReadOnly != true ? type : null);
        }

        private static Action Enabled(VisualElement element, Action action) => element.IsEnabled ? action : null;

        private static bool IsHidden(Element element) => element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0);

        // The texts of the visible labels in a view, joined in reading order.
        private static string TextOf(object content)
        {
            var texts = new List<string>();
            Collect(content as Element, texts);
            return texts.Count > 0 ? string.Join(" | ", texts) : content is string text ? NonEmpty(text) : null;
        }

        private static void Collect(Element element, List<string> texts)
        {
            if (element == null || IsHidden(element))
            {
                return;
            }

            var text = element is Label label ? LabelText(label) : null;
            if (!string.IsNullOrEmpty(text) && IconName(text) == null)
            {
                texts.Add(text);
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Collect(child, texts);
            }
        }

        private static string LabelText(Label label)
            => string.Join(" / ", ((label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text) ?? string.Empty)
                .Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));

        private static IEnumerable<View> Tappables(Element element)
        {
            if (IsHidden(element))
            {
                return Enumerable.Empty<View>();
            }

            return element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any()
                ? new[] { view }
                : ((IElementController)element).LogicalChildren.SelectMany(Tappables);
        }

        private static ImageSource FirstImage(Element element)
            => element is Image image ? image.Source : ((IElementController)element).LogicalChildren.Select(FirstImage).FirstOrDefault(i => i != null);

        private static ImageSource SourceOf(View view)
            => view?.GetType().GetProperty("Source")?.GetValue(view) as ImageSource;

        private static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return NonEmpty(file.File);
                case UriImageSource uri: return uri.Uri?.Segments.LastOrDefault();
                case FontImageSource font: return IconName(font.Glyph);
                case StreamImageSource _: return "picture";
                default: return null;
            }
        }

        // The name under which the bound view model offers the command (ScanCommand → Scan), or of a command
        // markup extension ({prism:GoBack} → GoBack); else null.
        private static string CommandName(ICommand command, BindableObject owner)
        {
            if (command == null)
            {
                return null;
            }

            var name = owner.BindingContext?.GetType().GetProperties()
                .FirstOrDefault(p => typeof(ICommand).IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0 && ReferenceEquals(p.GetValue(owner.BindingContext), command))?.Name;
            if (name != null)
            {
                return name.EndsWith("Command") && name.Length > 7 ? name.Substring(0, name.Length - 7) : name;
            }

            name = command.GetType().Name;
            return name.EndsWith("Extension") ? name.Substring(0, name.Length - 9) : null;
        }

        // Text drawn with an icon font (private use code points) is named by its code point.
        private static string IconName(string text)
            => !string.IsNullOrEmpty(text) && text.All(c => (c >= '\uE000' && c <= '\uF8FF') || char.IsSurrogate(c)) ? "icon " + char.ConvertToUtf32(text, 0).ToString("X") : null;

        private static string Position(Xamarin.Forms.GoogleMaps.Position position)
            => string.Format(CultureInfo.InvariantCulture, "{0:0.####},{1:0.####}", position.Latitude, position.Longitude);

        private static string NonEmpty(string text) => string.IsNullOrWhiteSpace(text) ? null : text;
    }
}
