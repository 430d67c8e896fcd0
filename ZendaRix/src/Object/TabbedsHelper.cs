/*
 * Builds a horizontal tab bar: a home tab first, then one tab for each entry of App.TabbedUrls,
 * each shown as an icon above a small label. Tapping a tab opens the main page at that tab's index
 * and then refreshes the master menu's selection, using the tab title as the key.
 */
using Xamarin.Forms;

namespace ZendaRix.Object
{
    /// <summary>
    /// Barre d'onglets (accueil puis App.TabbedUrls) des pages ouvertes par-dessus les onglets.
    /// </summary>
    public class TabbedsHelper
    {
        public static StackLayout GetTabbedsLayout()
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = ColorAppli.BackgroundColorTabbedNav,
                Spacing = 0
            };

            layout.Children.Add(GetTabbed("ACCUEIL", "nav_home", 0));
            // Onglet i de la liste = page i + 1 de la page à onglets (0 = accueil)
            for (int i = 0; i < App.TabbedUrls.Count; i++)
            {
                // Passing i + 1 as an argument gives each tab's command its own index. For
                // example, three entries in App.TabbedUrls make four tabs, with indexes 0 to 3.
                layout.Children.Add(GetTabbed(App.TabbedUrls[i].Title, App.TabbedUrls[i].IconImageSource, i + 1));
            }

            return layout;
        }

        private static View GetTabbed(string title, string icon, int tabbedIndex)
        {
            // FillAndExpand lets the tabs share the bar's spare width.
            var tabbed = new StackLayout { Spacing = 0, Padding = 4, HorizontalOptions = LayoutOptions.FillAndExpand };
            tabbed.Children.Add(new Image { Source = icon, HeightRequest = 24 });
            tabbed.Children.Add(new Label { Text = title, FontSize = 10, TextColor = Color.Black, HorizontalTextAlignment = TextAlignment.Center });
            tabbed.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The page is opened first, then the menu selection is matched by the same
                    // title that the label shows.
                    MainPage.OpenMainPage(tabbedIndex);
                    MasterPage.RefreshSelectedItemInMaster(title);
                })
            });
            return tabbed;
        }
    }
}
