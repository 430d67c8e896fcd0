// Stand-in for Syncfusion.XForms.TextInputLayout (Syncfusion.Core.XForms): a hint and look around one input view (Entry, Editor).
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    public enum ContainerType { Filled, Outlined, None }

    public enum ViewPosition { Inside, Outside }

    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        /// <summary>
        /// Hint, ContainerType, FocusedColor and LeadingViewPosition are only stored here;
        /// Syncfusion's layout draws the floating hint and its container around InputView from
        /// them.
        /// </summary>
        public static readonly BindableProperty HintProperty =
            BindableProperty.Create(nameof(Hint), typeof(string), typeof(SfTextInputLayout));
        public static readonly BindableProperty ContainerTypeProperty =
            BindableProperty.Create(nameof(ContainerType), typeof(ContainerType), typeof(SfTextInputLayout), ContainerType.Filled);
        public static readonly BindableProperty FocusedColorProperty =
            BindableProperty.Create(nameof(FocusedColor), typeof(Color), typeof(SfTextInputLayout), Color.Default);
        public static readonly BindableProperty LeadingViewPositionProperty =
            BindableProperty.Create(nameof(LeadingViewPosition), typeof(ViewPosition), typeof(SfTextInputLayout), ViewPosition.Inside);

        public View InputView
        {
            get => Content;
            set => Content = value;
        }

        public string Hint
        {
            get => (string)GetValue(HintProperty);
            set => SetValue(HintProperty, value);
        }

        public ContainerType ContainerType
        {
            get => (ContainerType)GetValue(ContainerTypeProperty);
            set => SetValue(ContainerTypeProperty, value);
        }

        public Color FocusedColor
        {
            get => (Color)GetValue(FocusedColorProperty);
            set => SetValue(FocusedColorProperty, value);
        }

        public ViewPosition LeadingViewPosition
        {
            get => (ViewPosition)GetValue(LeadingViewPositionProperty);
            set => SetValue(LeadingViewPositionProperty, value);
        }
    }
}
