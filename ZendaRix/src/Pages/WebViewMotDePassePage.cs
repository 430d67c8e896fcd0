/*
 * Shows a titled web page with a Retour button below it. Both that button and the system back
 * button replace the current page with a new login page, instead of going back through a stack.
 */
using Xamarin.Forms;
using ZendaRix.Object;

namespace ZendaRix.Pages
{
    /// <summary>
    /// Page web ouverte depuis la connexion (mot de passe oublié, présentation, contact), avec retour à la connexion.
    /// </summary>
    public class WebViewMotDePassePage : ContentPage
    {
        public WebViewMotDePassePage(string title, string url)
        {
            Title = title;
            BackgroundColor = Color.White;

            var buttonRetour = new Button
            {
                Text = "Retour",
                TextColor = Color.White,
                BackgroundColor = ColorAppli.Color1,
                CornerRadius = 3,
                Margin = new Thickness(10, 3, 10, 3)
            };
            buttonRetour.Clicked += (sender, e) => RetourLogin();

            Content = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    new Label
                    {
                        // The title appears in this bar label as well as in the page's Title.
                        Text = title,
                        TextColor = ColorAppli.BarTextColor,
                        BackgroundColor = ColorAppli.BarBackgroundColor,
                        FontSize = 18,
                        FontAttributes = FontAttributes.Bold,
                        Padding = new Thickness(10)
                    },
                    new CustomWebView { Source = url, VerticalOptions = LayoutOptions.FillAndExpand },
                    buttonRetour
                }
            };
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the default back behaviour does not
        /// also run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            RetourLogin();
            return true;
        }

        private static void RetourLogin()
        {
            // A new LoginPage is built on every call, so no earlier login page instance is reused.
            MainPage.OpenPageWithoutNav(new LoginPage());
        }
    }
}
