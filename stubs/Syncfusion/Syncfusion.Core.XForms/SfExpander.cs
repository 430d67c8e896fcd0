// Stand-in for Syncfusion.XForms.Expander.SfExpander (assembly Syncfusion.Expander.XForms, kept here): a header that shows or hides its content when tapped.
using Xamarin.Forms;

namespace Syncfusion.XForms.Expander
{
    public enum IconPosition { Start, End }

    public class SfExpander : StackLayout
    {
        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(SfExpander), false,
                propertyChanged: (b, o, n) => ((SfExpander)b).Arrange());
        /// <summary>
        /// HeaderIconPosition and HeaderBackgroundColor are only stored in this stub; Syncfusion's
        /// expander uses them to place its expand icon and colour the header.
        /// </summary>
        public static readonly BindableProperty HeaderIconPositionProperty =
            BindableProperty.Create(nameof(HeaderIconPosition), typeof(IconPosition), typeof(SfExpander), IconPosition.Start);
        public static readonly BindableProperty HeaderBackgroundColorProperty =
            BindableProperty.Create(nameof(HeaderBackgroundColor), typeof(Color), typeof(SfExpander), Color.Default);

        View header;
        View content;
        readonly TapGestureRecognizer headerTap;

        public SfExpander()
        {
            Spacing = 0;
            headerTap = new TapGestureRecognizer { Command = new Command(() => IsExpanded = !IsExpanded) };
        }

        public View Header
        {
            get => header;
            set
            {
                header?.GestureRecognizers.Remove(headerTap);
                header = value;
                header?.GestureRecognizers.Add(headerTap);
                Arrange();
            }
        }

        public View Content
        {
            get => content;
            set
            {
                content = value;
                Arrange();
            }
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public IconPosition HeaderIconPosition
        {
            get => (IconPosition)GetValue(HeaderIconPositionProperty);
            set => SetValue(HeaderIconPositionProperty, value);
        }

        public Color HeaderBackgroundColor
        {
            get => (Color)GetValue(HeaderBackgroundColorProperty);
            set => SetValue(HeaderBackgroundColorProperty, value);
        }

        void Arrange()
        {
            Children.Clear();
            if (header != null)
                Children.Add(header);
            if (content != null && IsExpanded)
                Children.Add(content);
        }
    }
}
