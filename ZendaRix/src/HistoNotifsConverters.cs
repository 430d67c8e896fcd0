using System;
using System.Globalization;
using Xamarin.Forms;
using ZendaRix.Object.Notification;

namespace ZendaRix
{
    /** Bouton "lu" actif pour une notification non lue (valeur : IsLu) */
    public class EnableLu : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /** Bouton "aller à la page" actif si la notification a un nom et une URL de page (valeur : HistoNotif) */
    public class EnableGo : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var notif = (HistoNotif)value;
            return !string.IsNullOrEmpty(notif.PageName) && !string.IsNullOrEmpty(notif.PageUrl);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /** Date d'une notification, ex. "05/03/2024 à 14h07" (valeur : DateTime) */
    public class ConvertDate : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((DateTime)value).ToString("dd/MM/yyyy à HH'h'mm");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /** Couleur d'un bouton : couleur de l'application s'il est actif, gris sinon (valeur : bool) */
    public class Color1 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? ColorAppli.Color1 : Color.FromHex("#E0E0E0");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
