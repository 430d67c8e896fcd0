// Stand-in for Syncfusion.XForms.PopupLayout (Syncfusion.SfPopupLayout.XForms): a popup whose header and content come from
// templates; while IsOpen its PopupView (header, content) is this layout's content.
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    public class SfPopupLayout : ContentView
    {
        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopupLayout), false,
                propertyChanged: (b, o, n) => ((SfPopupLayout)b).OnIsOpenChanged((bool)n));

        public PopupView PopupView { get; set; } = new PopupView();

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        /// <summary>
        /// isFullScreen is ignored in this stub, unlike Syncfusion, which shows the popup full
        /// screen when it is true.
        /// </summary>
        public void Show(bool isFullScreen = false)
        {
            IsOpen = true;
        }

        public void Dismiss()
        {
            IsOpen = false;
        }

        void OnIsOpenChanged(bool open)
        {
            if (open)
                PopupView.Build();
            else
                PopupView.Children.Clear();
            // Here the open popup replaces this layout's content and closing leaves none, unlike
            // Syncfusion, which draws the popup over the content.
            Content = open ? PopupView : null;
        }
    }

    public class PopupView : StackLayout
    {
        public static readonly BindableProperty HeaderTitleProperty =
            BindableProperty.Create(nameof(HeaderTitle), typeof(string), typeof(PopupView));
        public static readonly BindableProperty ShowFooterProperty =
            BindableProperty.Create(nameof(ShowFooter), typeof(bool), typeof(PopupView), true);
        public static readonly BindableProperty ShowCloseButtonProperty =
            BindableProperty.Create(nameof(ShowCloseButton), typeof(bool), typeof(PopupView), true);

        public DataTemplate HeaderTemplate { get; set; }

        public DataTemplate ContentTemplate { get; set; }

        public string HeaderTitle
        {
            get => (string)GetValue(HeaderTitleProperty);
            set => SetValue(HeaderTitleProperty, value);
        }

        public bool ShowFooter
        {
            get => (bool)GetValue(ShowFooterProperty);
            set => SetValue(ShowFooterProperty, value);
        }

        public bool ShowCloseButton
        {
            get => (bool)GetValue(ShowCloseButtonProperty);
            set => SetValue(ShowCloseButtonProperty, value);
        }

        internal void Build()
        {
            Children.Clear();
            Children.Add(HeaderTemplate != null ? (View)HeaderTemplate.CreateContent() : new Label { Text = HeaderTitle });
            if (ContentTemplate != null)
                Children.Add((View)ContentTemplate.CreateContent());
        }
    }
}
