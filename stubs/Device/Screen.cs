// Stand-in for the phone's display: the visible element tree of the app as numbered text lines (the numbers are what
// `tap N` / `type N` touch), the open alert (modal), the permission dialog, the notification shade and the events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.App;
using Android.OS;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfNumericUpDown.XForms;
using Syncfusion.SfPdfViewer.XForms;
using Syncfusion.TreeView.Engine;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.TextInputLayout;
using Syncfusion.XForms.TreeView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Forms;
using XApplication = Xamarin.Forms.Application;
using XPlatform = Xamarin.Forms.Platform.Android.Platform;

namespace ZendaRixDevice
{
    public partial class Phone
    {
        sealed class Target { public Action Tap; public Action<string> Type; }
        readonly List<Target> targets = new List<Target>();
        readonly List<FormsWebView> browsers = new List<FormsWebView>();
        readonly List<ZXingScannerView> scanners = new List<ZXingScannerView>();
        readonly List<SfPopupLayout> popups = new List<SfPopupLayout>();
        readonly List<string> shownEvents = new List<string>();
        SfComboBox openCombo;
        string comboFilter;
        int vibrationsSeen;
        ShareFileRequest shareSeen;
        StringBuilder text;
        bool modal;

        string Render()
        {
            targets.Clear(); browsers.Clear(); scanners.Clear(); popups.Clear();
            text = new StringBuilder();
            modal = XPlatform.Alerts.Count > 0;
            var main = XApplication.Current?.MainPage;
            if (PhoneOS.CurrentActivity == null || main == null)
                Line("(écran d'accueil du téléphone : l'application n'est pas ouverte)", 0);
            else
            {
                var pages = XPlatform.ShownPages();
                var page = pages.LastOrDefault(p => p is ContentPage) ?? pages.Last();
                Line("== " + PhoneOS.AppLabel + " : " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " « " + page.Title + " »") + " ==", 0);
                RenderPage(main, pages);
                foreach (var modalPage in main.Navigation.ModalStack) RenderPage(modalPage, pages);
            }
            if (modal)
            {
                modal = false;
                var alert = XPlatform.Alerts[XPlatform.Alerts.Count - 1];
                Line("-- alerte : " + alert.Title + " --", 0);
                if (!string.IsNullOrEmpty(alert.Message)) foreach (var l in alert.Message.Split('\n')) Line(l, 1);
                if (alert.Accept != null) Line(Num(() => XPlatform.AnswerAlert(true)) + alert.Accept, 1);
                if (alert.Cancel != null) Line(Num(() => XPlatform.AnswerAlert(false)) + alert.Cancel, 1);
            }
            if (PhoneOS.PermissionRequest is { } request)
                Line("-- demande d'autorisation : " + string.Join(", ", request.Permissions) + " (grant NOM : autoriser, back : refuser) --", 0);
            var shade = NotificationManager.Instance.Shade;
            if (shade.Count > 0)
            {
                Line("-- notifications --", 0);
                foreach (var (_, n) in shade) Line("• " + n.Title + " : " + n.Text, 1);
            }
            CollectEvents();
            if (shownEvents.Count > 0)
            {
                Line("-- événements --", 0);
                foreach (var e in shownEvents) Line(e, 1);
            }
            if (busy) Line("(le téléphone est encore occupé)", 0);
            return text.ToString().TrimEnd('\n');
        }

        void CollectEvents()
        {
            var events = PhoneOS.TakeReports();
            for (; vibrationsSeen < Vibration.Vibrations.Count; vibrationsSeen++)
                events.Add("Vibration : " + Vibration.Vibrations[vibrationsSeen].TotalSeconds.ToString(CultureInfo.InvariantCulture) + " s");
            if (Share.LastRequest != null && Share.LastRequest != shareSeen)
            {
                shareSeen = Share.LastRequest;
                events.Add("Partage : « " + shareSeen.Title + " » " + shareSeen.File?.FullPath);
            }
            shownEvents.AddRange(events);
        }

        void Line(string line, int depth) => text.Append(' ', depth * 2).AppendLine(line);

        /// <summary>A touchable element's number ("" while an alert covers the screen).</summary>
        string Num(Action tap, Action<string> type = null)
        {
            if (modal) return "";
            targets.Add(new Target { Tap = tap, Type = type });
            return "[" + targets.Count + "] ";
        }

        void RenderPage(Page page, List<Page> shown)
        {
            switch (page)
            {
                case FlyoutPage flyout:
                    if (flyout.IsPresented)
                    {
                        Line("-- menu ouvert (back : fermer) --", 0);
                        RenderPage(flyout.Flyout, shown);
                    }
                    else
                    {
                        Line(Num(() => flyout.IsPresented = true) + "☰ menu", 0);
                        RenderPage(flyout.Detail, shown);
                    }
                    break;
                case NavigationPage navigation:
                    var top = navigation.CurrentPage;
                    if (top != null && NavigationPage.GetHasNavigationBar(top))
                    {
                        var tools = shown.Where(p => !(p.Parent is FlyoutPage f && f.Flyout == p)).SelectMany(p => p.ToolbarItems).Distinct()
                            .Select(t => Num(() => ((IMenuItemController)t).Activate()) + "outil « " + t.Text + " »" + (t.IconImageSource != null ? " [" + Source(t.IconImageSource) + "]" : ""));
                        Line("barre : « " + top.Title + " »  " + string.Join("  ", tools), 0);
                    }
                    RenderPage(top, shown);
                    break;
                case TabbedPage tabbed:
                    Line("onglets : " + string.Join("  ", tabbed.Children.Select(c =>
                        Num(() => tabbed.CurrentPage = c) + (c == tabbed.CurrentPage ? "*" + c.Title + "*" : c.Title))), 0);
                    RenderPage(tabbed.CurrentPage, shown);
                    break;
                case ContentPage content:
                    RenderView(content.Content, 0);
                    break;
                case null: break;
                default:
                    Line("(page " + page.GetType().Name + ")", 0);
                    break;
            }
        }

        void RenderView(View view, int depth)
        {
            if (view == null || !view.IsVisible) return;
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            Action tapped = taps.Count == 0 ? null : () => { foreach (var g in taps) g.SendTapped(view); };
            string Tappable() => tapped != null ? Num(tapped) : "";
            string Off(VisualElement e) => e.IsEnabled ? "" : " (inactif)";
            switch (view)
            {
                case Label label:
                    Line(Tappable() + LabelText(label), depth);
                    return;
                case Button button:
                    Line(Num(button.SendClicked) + "bouton « " + (button.Text ?? Source(button.ImageSource)) + " »" + Off(button), depth);
                    return;
                case ImageButton imageButton:
                    Line(Num(imageButton.SendClicked) + "bouton-image « " + Source(imageButton.Source) + " »" + Off(imageButton), depth);
                    return;
                case SfButton sfButton:
                    Line(Num(sfButton.SendClicked) + "bouton « " + sfButton.Text + " »" + Off(sfButton), depth);
                    return;
                case Entry entry:
                    // Typing sets the whole text in one step and raises Completed right away. On a
                    // real phone the text arrives key by key, and Completed fires only when the
                    // user presses the keyboard's return key.
                    Line(Num(null, s => { entry.Text = s; entry.SendCompleted(); }) + "saisie" + Hint(entry) + " : "
                         + (entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('•', entry.Text.Length) : entry.Text), depth);
                    return;
                case Editor editor:
                    // The text is replaced, and no Completed event is raised here. A real Editor
                    // raises Completed when editing ends.
                    Line(Num(null, s => editor.Text = s) + "texte" + Hint(editor) + " : " + editor.Text, depth);
                    return;
                case SearchBar search:
                    // Setting the text and pressing the search button happen together here. On a
                    // real SearchBar the user types first and only later presses the search key.
                    Line(Num(null, s => { search.Text = s; search.OnSearchButtonPressed(); }) + "recherche" + Hint(search) + " : " + search.Text, depth);
                    return;
                case Switch toggle:
                    Line(Num(() => toggle.IsToggled = !toggle.IsToggled) + "interrupteur : " + (toggle.IsToggled ? "oui" : "non"), depth);
                    return;
                case CheckBox check:
                    Line(Num(() => check.IsChecked = !check.IsChecked) + (check.IsChecked ? "[x]" : "[ ]"), depth);
                    return;
                case SfCheckBox sfCheck:
                    Line(Num(() => sfCheck.IsChecked = sfCheck.IsChecked != true) + (sfCheck.IsChecked == true ? "[x] " : "[ ] ") + sfCheck.Text, depth);
                    return;
                case SfComboBox combo:
                    RenderCombo(combo, depth);
                    return;
                case SfNumericUpDown number:
                    Line((number.IsEditable ? Num(null, s => number.Value = double.Parse(s.Replace(',', '.'), CultureInfo.InvariantCulture)) : "")
                         + "nombre : " + Convert.ToString(number.Value, CultureInfo.InvariantCulture)
                         + "  " + Num(() => number.Spin(-1)) + "« − »  " + Num(() => number.Spin(1)) + "« + »", depth);
                    return;
                case SfBusyIndicator busyIndicator:
                    if (busyIndicator.IsBusy) Line("(chargement" + (string.IsNullOrEmpty(busyIndicator.Title) ? "" : " : " + busyIndicator.Title) + ")", depth);
                    return;
                case ActivityIndicator activity:
                    if (activity.IsRunning) Line("(chargement)", depth);
                    return;
                case WebView web:
                    RenderWeb(web, depth);
                    return;
                case RefreshView refresh:
                    // A tap stands in for the pull-down gesture by setting IsRefreshing to true
                    // directly. The real RefreshView starts refreshing from a swipe on its
                    // content.
                    Line(Num(() => refresh.IsRefreshing = true) + (refresh.IsRefreshing ? "(actualisation…)" : "(tirer pour actualiser)"), depth);
                    RenderView(refresh.Content, depth);
                    return;
                case ListView list:
                    RenderList(list, depth);
                    return;
                case SfListView sfList:
                    RenderSfList(sfList, depth);
                    return;
                case SfTreeView tree:
                    foreach (var node in tree.Nodes) RenderNode(tree, node, depth);
                    return;
                case ZXingScannerView scanner:
                    scanners.Add(scanner);
                    Line("(caméra" + (scanner.IsScanning ? " : scan en cours" : "") + ")", depth);
                    return;
                case SfPdfViewer pdf:
                    Line("PDF : " + pdf.PageCount + " page(s)" + (pdf.PrintedDocumentName != null ? " (imprimé : " + pdf.PrintedDocumentName + ")" : ""), depth);
                    foreach (var t in pdf.Texts) Line("| " + t, depth + 1);
                    return;
                case SfPopupLayout popup:
                    if (!popup.IsOpen) return;
                    popups.Add(popup);
                    Line("-- fenêtre" + (string.IsNullOrEmpty(popup.PopupView.HeaderTitle) ? "" : " « " + popup.PopupView.HeaderTitle + " »") + " (back : fermer) --", depth);
                    foreach (var child in XPlatform.Children(popup.PopupView).OfType<View>()) RenderView(child, depth + 1);
                    return;
                case SfTextInputLayout input:
                    RenderView(input.InputView, depth);
                    return;
                case Image image:
                    if (tapped != null) Line(Num(tapped) + "image « " + Source(image.Source) + " »", depth);
                    return;
                case BoxView _:
                case Xamarin.Forms.Shapes.Shape _:
                case ZXingDefaultOverlay _:
                    return;
            }
            if (tapped != null && !HasTargets(view))
            {
                var summary = string.Join(" ", Texts(view));
                Line(Num(tapped) + "« " + (summary.Length > 0 ? summary : view.GetType().Name) + " »", depth);
                return;
            }
            if (tapped != null) Line(Num(tapped) + "(zone touchable)", depth);
            foreach (var child in XPlatform.Children(view).OfType<View>()) RenderView(child, depth);
        }

        void RenderCombo(SfComboBox combo, int depth)
        {
            var items = combo.DataSource?.Cast<object>().ToList() ?? new List<object>();
            bool open = openCombo == combo;
            Line(Num(() => { openCombo = open ? null : combo; comboFilter = null; }, s => { openCombo = combo; comboFilter = s; combo.Text = s; })
                 + "liste : " + (combo.SelectedItem ?? combo.Text) + (open ? " ▴" : " ▾"), depth);
            if (!open) return;
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i]?.ToString() ?? "";
                if (comboFilter != null && (combo.SuggestionMode == SuggestionMode.StartsWith
                        ? !item.StartsWith(comboFilter, StringComparison.OrdinalIgnoreCase)
                        : item.IndexOf(comboFilter, StringComparison.OrdinalIgnoreCase) < 0)) continue;
                int index = i;
                Line(Num(() => { combo.SelectedIndex = index; openCombo = null; comboFilter = null; }) + (index == combo.SelectedIndex ? "* " : "") + item, depth + 1);
            }
        }

        void RenderWeb(WebView web, int depth)
        {
            var browser = (XPlatform.GetRenderer(web) as WebViewRenderer)?.Control;
            if (browser == null)
            {
                Line("page web : " + (web.Source as UrlWebViewSource)?.Url + " (pas encore affichée)", depth);
                return;
            }
            browsers.Add(browser);
            Line("page web : " + (browser.Url ?? "(vide)") + (browser.IsLoading ? " (chargement…)" : ""), depth);
            if (browser.Error != null) Line("erreur : " + browser.Error, depth + 1);
            if (!string.IsNullOrEmpty(browser.Title)) Line("titre : " + browser.Title, depth + 1);
            // Only the first 40 text lines of the page are shown here, while a real WebView
            // displays the whole page.
            foreach (var line in browser.TextLines.Take(40)) Line("| " + line, depth + 1);
            foreach (var (href, label) in browser.Links) Line(Num(() => browser.FollowLink(href)) + "lien « " + label + " » → " + href, depth + 1);
        }

        void RenderList(ListView list, int depth)
        {
            var cells = list.TemplatedItems;
            for (int i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                int index = i;
                var row = Num(() => list.NotifyRowTapped(index, cell));
                switch (cell)
                {
                    case ViewCell viewCell:
                        Line(row + "ligne :", depth);
                        RenderView(viewCell.View, depth + 1);
                        break;
                    case TextCell textCell:
                        Line(row + textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : " — " + textCell.Detail), depth);
                        break;
                    default:
                        Line(row + cell.BindingContext, depth);
                        break;
                }
            }
        }

        void RenderSfList(SfListView list, int depth)
        {
            IEnumerable<object> items = list.DataSource?.DisplayItems ?? list.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>();
            foreach (var item in items.ToList())
            {
                bool selected = list.SelectedItems.Contains(item);
                var template = selected ? list.SelectedItemTemplate ?? list.ItemTemplate : list.ItemTemplate;
                var summary = template == null ? item?.ToString() : string.Join(" ", Texts(Instantiate(template, item, list)));
                Line(Num(() => list.TapItem(item)) + (selected ? "[x] " : "[ ] ") + summary, depth);
            }
        }

        void RenderNode(SfTreeView tree, TreeViewNode node, int depth)
        {
            var label = tree.ItemTemplate == null ? null : string.Join(" ", Texts(Instantiate(tree.ItemTemplate, node, tree)));
            if (string.IsNullOrEmpty(label)) label = node.Content?.ToString();
            var line = Num(() => tree.TapNode(node)) + label + (tree.SelectedItem == node ? " *" : "");
            if (node.HasChildNodes)
                line += "  " + Num(() => { if (node.IsExpanded) node.IsExpanded = false; else tree.ExpandNode(node); }) + (node.IsExpanded ? "▾" : "▸");
            Line(line, depth);
            if (node.IsExpanded) foreach (var child in node.ChildNodes) RenderNode(tree, child, depth + 1);
        }

        static View Instantiate(DataTemplate template, object item, BindableObject container)
        {
            if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, container);
            var content = template.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View;
            if (view != null) view.BindingContext = item;
            return view;
        }

        static bool HasTargets(Element element)
            => XPlatform.Children(element).OfType<View>().Any(v => v.IsVisible && (v is Button || v is ImageButton || v is SfButton || v is InputView
                || v is SearchBar || v is Switch || v is CheckBox || v is SfCheckBox || v is SfComboBox || v is WebView || v is ListView || v is SfListView
                || v is SfTreeView || v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() || HasTargets(v)));

        static IEnumerable<string> Texts(Element element)
        {
            if (element is View view && !view.IsVisible) yield break;
            var own = element switch { Label l => LabelText(l), Button b => b.Text, SfButton s => s.Text, _ => null };
            if (!string.IsNullOrEmpty(own)) yield return own;
            if (element == null) yield break;
            foreach (var child in XPlatform.Children(element))
                foreach (var t in Texts(child)) yield return t;
        }

        static string LabelText(Label label) => label.Text ?? (label.FormattedText == null ? "" : string.Concat(label.FormattedText.Spans.Select(s => s.Text)));

        static string Hint(Element input)
        {
            var hint = (input.Parent as SfTextInputLayout)?.Hint ?? (input as InputView)?.Placeholder ?? (input as SearchBar)?.Placeholder;
            return string.IsNullOrEmpty(hint) ? "" : " « " + hint + " »";
        }

        static string Source(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.ToString(),
            null => "",
            _ => source.GetType().Name,
        };
    }
}
