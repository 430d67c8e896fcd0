// Stand-in for Syncfusion.XForms.Buttons.SfCheckBox (Syncfusion.Buttons.XForms): IsChecked raises StateChanged when it changes.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    /// <summary>
    /// IsChecked is bound as a nullable bool, but StateChanged carries an empty
    /// StateChangedEventArgs, so handlers must read the box's own IsChecked.
    /// </summary>
    public class SfCheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(SfCheckBox), false,
                propertyChanged: (b, o, n) => ((SfCheckBox)b).StateChanged?.Invoke(b, new StateChangedEventArgs()));
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfCheckBox));
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfCheckBox), Color.Default);
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfCheckBox), 14d);
        public static readonly BindableProperty ControlSizeProperty =
            BindableProperty.Create(nameof(ControlSize), typeof(double), typeof(SfCheckBox), 20d);

        public bool? IsChecked
        {
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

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

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public double ControlSize
        {
            get => (double)GetValue(ControlSizeProperty);
            set => SetValue(ControlSizeProperty, value);
        }

        public event EventHandler<StateChangedEventArgs> StateChanged;
    }

    /// <summary>
    /// This carries nothing, unlike Syncfusion's StateChangedEventArgs, whose IsChecked gives the
    /// new state.
    /// </summary>
    public class StateChangedEventArgs : EventArgs { }
}
