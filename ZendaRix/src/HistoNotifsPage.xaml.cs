/*
 * Shows the signed-in user's notification history as a stack of collapsible cards and lets the
 * user mark notifications as read or open their linked page. The constructor reloads the shared
 * HistoNotifsHelper.HistoNotifs list, then builds the count label and the cards from it.
 * RefreshCountNonLu and RefreshItemsSource both read that list. Every handler that changes read
 * state updates the list first and then calls both methods, so the label and cards match it. The
 * cards are rebuilt from scratch each time.
 */
using ZendaRix.Object;
using ZendaRix.Object.Notification;
using ZendaRix.Pages;
using Newtonsoft.Json;
using Syncfusion.XForms.Expander;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace ZendaRix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoNotifsPage : ContentPage
    {
        public HistoNotifsPage()
        {
            InitializeComponent();

            // The page hides the back button. When tab URLs exist, it adds the tab bar at the
            // bottom of the main layout instead.
            NavigationPage.SetHasBackButton(this, false);

            if(App.TabbedUrls.Count > 0)
            {
                StackLayout SlTabbeds = TabbedsHelper.GetTabbedsLayout();
                SlTabbeds.HorizontalOptions = LayoutOptions.FillAndExpand;
                SlTabbeds.VerticalOptions = LayoutOptions.EndAndExpand;

                MainStackLayout.Children.Add(SlTabbeds);
            }

            //Actualisation de liste histo
            HistoNotifsHelper.RefreshHistoNotifs(LoginPage.userLogin.ID);

            if (HistoNotifsHelper.HistoNotifs != null)
            {
                // Flags the notification icon on the main page when at least one loaded
                // notification is unread, and clears it otherwise.
                MainPage.ChangeIconNotif(HistoNotifsHelper.HistoNotifs.Count(p => p.IsLu == false) > 0 ? true : false);
            }

            // The count label must be set before the cards are built. Both read the list reloaded
            // just above.
            RefreshCountNonLu();
            RefreshItemsSource();
        }

        private void CbOnlyLu_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            RefreshItemsSource();
        }

        private void RefreshItemsSource()
        {
            // Rebuilds every card from the shared list, so read-state changes appear without
            // updating individual views.
            IEnumerable<HistoNotif> Notifs = new List<HistoNotif>();

            // IsChecked is nullable. An indeterminate checkbox is treated like an unchecked one
            // and shows the whole list.
            if(CbOnlyLu.IsChecked.HasValue)
            {
                // When the box is checked, only notifications with IsLu false are listed.
                if (CbOnlyLu.IsChecked.Value)
                    Notifs = HistoNotifsHelper.HistoNotifs.Where(hn => hn.IsLu == false);
                else
                    Notifs = HistoNotifsHelper.HistoNotifs;
            }
            else
            {
                Notifs = HistoNotifsHelper.HistoNotifs;
            }

            // Old cards are removed first. Without this, each refresh would append a duplicate
            // set.
            LayoutExpanders.Children.Clear();

            foreach (HistoNotif notif in Notifs)
            {
                Frame frame = new Frame { HasShadow = false, CornerRadius = 6f, Padding = 1, BackgroundColor = Color.FromHex("#DDE2E6") };

                Frame FrameHeader = new Frame { HasShadow = false, CornerRadius = 5f, BackgroundColor = Color.White, Padding = 8 };

                StackLayout LayoutHeader = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 5 };
                StackLayout SlRoundHeader = new StackLayout { WidthRequest = 10, HeightRequest = 10, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(0,0,6,0) };
                // The dot's colour shows read state, with one colour for unread and another for
                // read.
                SlRoundHeader.Children.Add(new Ellipse { Fill = notif.IsLu == false ? Color.FromHex("#D50822") : Color.FromHex("#ACCA72"), HeightRequest = 10, WidthRequest = 10 });

                StackLayout SlTitre = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };
                SlTitre.Children.Add(new Label { Text = notif.Titre, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), FontAttributes = FontAttributes.Bold, TextColor = ColorAppli.Color1 });
                // The date is written as day/month/year, then the hour and minutes in 24-hour form
                // with a literal h between them.
                SlTitre.Children.Add(new Label { Text = notif.ConvertDate.ToString("dd/MM/yyyy à HH'h'mm"), FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = Color.FromHex("#1E2A2B") });

                LayoutHeader.Children.Add(SlRoundHeader);
                LayoutHeader.Children.Add(SlTitre);

                StackLayout LayoutContent = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };

                StackLayout SlLine = new StackLayout { BackgroundColor = Color.FromHex("#DDE2E6"), HeightRequest = 1, Margin = new Thickness(0, 6, 0, 6) };

                StackLayout SlContent = new StackLayout { Orientation = StackOrientation.Horizontal };
                SlContent.Children.Add(new Label { Text = notif.Contenu, TextColor = Color.FromHex("#1E2A2B"), FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });

                StackLayout stackLayoutBtns = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.EndAndExpand, WidthRequest = 45, Spacing = 0 };

                // CommandParameter carries the notification to BtnLu_Clicked. The button is
                // disabled and greyed once the notification is read.
                ImageButton btnLu = new ImageButton { CommandParameter = notif, IsEnabled = notif.IsLu == false, BackgroundColor = notif.IsLu == false ? ColorAppli.Color1 : Color.FromHex("#E0E0E0"), Source = notif.IsLu == false ? "notif_non_lu" : "notif_lu_gris", Margin = new Thickness(10, 0, 0, 10), Padding = 5, CornerRadius = 2, WidthRequest = 35, HeightRequest = 35 };
                btnLu.Clicked += BtnLu_Clicked;

                // The link button is enabled only when both PageName and PageUrl are non-empty,
                // because BtnGo_Clicked uses both.
                bool enableGo = !string.IsNullOrEmpty(notif.PageName) && !string.IsNullOrEmpty(notif.PageUrl);
                ImageButton btnGo = new ImageButton { CommandParameter = notif, IsEnabled = enableGo, BackgroundColor = enableGo ? ColorAppli.Color1 : Color.FromHex("#E0E0E0"), Source = enableGo ? "lien_notif" : "lien_notif_gris", Margin = new Thickness(10, 0, 0, 0), Padding = 5 , CornerRadius =2, WidthRequest = 35, HeightRequest = 35 };
                btnGo.Clicked += BtnGo_Clicked;

                stackLayoutBtns.Children.Add(btnLu);
                stackLayoutBtns.Children.Add(btnGo);

                SlContent.Children.Add(stackLayoutBtns);

                LayoutContent.Children.Add(SlLine);
                LayoutContent.Children.Add(SlContent);

                // Each expander gets a fresh GUID as its ClassId, so no two cards share one, even
                // across rebuilds.
                SfExpander sfExpander = new SfExpander { ClassId = System.Guid.NewGuid().ToString(), BackgroundColor = Color.White, Header = LayoutHeader, Content = LayoutContent, HeaderIconPosition = IconPosition.End, HeaderBackgroundColor = Color.White };

                FrameHeader.Content = sfExpander;

                frame.Content = FrameHeader;

                LayoutExpanders.Children.Add(frame);
            }
        }

        private void SlLuAll_Tapped(object sender, EventArgs e)
        {
            // This is a lazy query. Count() and the foreach each run the filter over the list
            // again.
            IEnumerable<HistoNotif> Notifs = HistoNotifsHelper.HistoNotifs.Where(hn => hn.IsLu == false);

            // When nothing is unread, nothing is persisted and the view is left as it is.
            if(Notifs.Count() > 0)
            {
                foreach (HistoNotif notif in Notifs)
                {
                    // The in-memory flag is set before ChangeHistoNotifToLu is called with the
                    // same object.
                    notif.IsLu = true;

                    HistoNotifsHelper.ChangeHistoNotifToLu(notif);
                }

                RefreshCountNonLu();

                RefreshItemsSource();
            }
        }

        private void BtnLu_Clicked(object sender, EventArgs e)
        {
            ImageButton imageButton = (ImageButton)sender;

            HistoNotif notif = (HistoNotif)imageButton.CommandParameter;

            // The list entry is looked up by Id rather than by reference. First throws if no entry
            // has that Id.
            HistoNotifsHelper.HistoNotifs.First(hn => hn.Id == notif.Id).IsLu = true;

            HistoNotifsHelper.ChangeHistoNotifToLu(notif);

            // The label is recounted and the cards rebuilt, so this card's button becomes disabled
            // and its dot changes colour.
            RefreshCountNonLu();

            RefreshItemsSource();
        }

        private void BtnGo_Clicked(object sender, EventArgs e)
        {
            ImageButton imageButton = (ImageButton)sender;

            HistoNotif notif = (HistoNotif)imageButton.CommandParameter;

            // The active page name is set before the page opens, so it already names the
            // notification's page.
            MasterPage.activePageName = notif.PageName;

            MainPage.OpenOtherPage(new WebViewPage(true, notif.PageUrl, false, true, null, null, true), notif.PageName);
        }

        private void RefreshCountNonLu()
        {
            // The unread count drives a three-way label. For example, 0 gives the "Aucune" text, 1
            // gives the singular text, and 3 gives "3 notifications non lus".
            int cpt = HistoNotifsHelper.HistoNotifs.Count(p => p.IsLu == false);

            if(cpt == 0)
            {
                LblCountNonLu.Text = "Aucune notification non lu";

                // The main page's notification icon is cleared only here, when no unread
                // notifications remain. The other branches leave the icon unchanged.
                MainPage.ChangeIconNotif(false);
            }
            else if(cpt == 1)
            {
                LblCountNonLu.Text = "1 notification non lu";
            }
            else
            {
                LblCountNonLu.Text = $"{cpt} notifications non lus";
            }
        }
    }
}
