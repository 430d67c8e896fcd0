// Stand-in for Syncfusion.XForms.Buttons.SfButton (Syncfusion.Buttons.XForms): a button with a text and a Clicked event.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    /// <summary>
    /// The button stores its text, text colour and corner radius, and raises Clicked only through
    /// SendClicked, and only while IsEnabled is true.
    /// </summary>
    public class SfButton : View
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfButton));
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfButton), Color.Default);
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(SfButton), default(Thickness));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Thickness CornerRadius
        {
            get => (Thickness)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public event EventHandler Clicked;

        // Device input: the user taps the button.
        public void SendClicked()
        {
            if (IsEnabled)
                Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
