/*
 * Builds the menu's user block and logout button, handing their taps back to the given MasterPage.
 */
using Xamarin.Forms;

namespace ZendaRix
{
    /// <summary>
    /// Blocs du menu : utilisateur connecté et déconnexion.
    /// </summary>
    public class LayoutCustom
    {
        /// <summary>
        /// The heading shows the contact when LoginPage.isUserContact is set, and otherwise the
        /// civility followed by the name; Trim drops the leading space left when the civility is
        /// empty.
        /// </summary>
        public static View GetLayoutUser(UserObject user, MasterPage master)
        {
            var layout = new StackLayout { Spacing = 0, Padding = new Thickness(10, 15, 10, 8) };

            layout.Children.Add(new Label
            {
                Text = LoginPage.isUserContact ? user.Contact : (user.Civilite + " " + user.Nom_Prenom).Trim(),
                TextColor = Color.White,
                FontSize = 16,
                FontAttributes = FontAttributes.Bold
            });
            layout.Children.Add(new Label
            {
                Text = "Mes informations",
                TextColor = Color.White,
                FontSize = 12,
                TextDecorations = TextDecorations.Underline
            });

            // The tap recognizer sits on the whole stack, so tapping either label opens the user's
            // informations.
            layout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => master.OpenInformations())
            });

            return layout;
        }

        public static View GetLayoutLogout(MasterPage master)
        {
            var button = new Button
            {
                Text = "Déconnexion",
                TextColor = Color.White,
                BackgroundColor = ColorAppli.Color1,
                CornerRadius = 8,
                Margin = new Thickness(10, 5, 10, 10)
            };
            // The button only forwards to MasterPage.Logout, which does the actual logout.
            button.Clicked += (sender, e) => master.Logout();

            return button;
        }
    }
}
