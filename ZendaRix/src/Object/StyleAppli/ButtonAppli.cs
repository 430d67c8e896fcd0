/*
 * Styles a button as the app's main button by overwriting four properties of the given instance:
 * the Color1 background, white bold text and 8-unit corners.
 */
using Xamarin.Forms;

namespace ZendaRix.Object.StyleAppli
{
    public class ButtonAppli
    {
        /** Bouton principal de l'application */
        public static void SetUpButton1(Button button)
        {
            button.BackgroundColor = ColorAppli.Color1;
            button.TextColor = Color.White;
            button.FontAttributes = FontAttributes.Bold;
            button.CornerRadius = 8;
        }
    }
}
