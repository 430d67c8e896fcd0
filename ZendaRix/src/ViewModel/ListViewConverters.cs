using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZendaRix.ViewModel
{
    // Converters des lignes de la liste des clients : liés à la liste elle-même (Path "."), ils ne connaissent
    // pas la ligne et donnent l'apparence commune des lignes.

    /** Nom en couleur de l'application, code en gris */
    public class TextColorConverter : IValueConverter
    {
        private readonly bool isUserName;

        public TextColorConverter(bool isUserName)
        {
            this.isUserName = isUserName;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return isUserName ? ColorAppli.Color1 : Color.FromHex("7C7C7C");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /** Avatar d'un client */
    public class SelectedImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ImageSource.FromFile("avatar_bleu");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /** Marge de 1 qui laisse voir le cadre gris de la ligne */
    public class IndexToMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new Thickness(1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /** Fond de la ligne */
    public class IndexToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Color.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
