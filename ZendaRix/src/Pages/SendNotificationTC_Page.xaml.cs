/*
 * Lets a user write a push notification (title, content and an optional target page) and send it
 * either to all users or to users picked from a list. Two check boxes act as an exclusive pair
 * that chooses the mode. In "all" mode the send button posts at once. In per-user mode the first
 * click turns the page into a second view with a searchable multi-select list, and the next click
 * sends to the selected user ids. isFirstPage records which view is showing, and the static
 * selectUrlPage/selectNomPage hold the chosen target page that goes into every request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TreeView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZendaRix.Object;
using ZendaRix.Object.Notifications;
using ZendaRix.ViewModel;
using Syncfusion.TreeView.Engine;
using Syncfusion.XForms.TextInputLayout;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.DataSource.Extensions;
using Color = Xamarin.Forms.Color;

namespace ZendaRix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendNotificationTC_Page : ContentPage
    {
        /// <summary>
        /// Static, so the value is shared by every instance of the page. Null means no target page,
        /// and the request then carries empty strings for the page name and URL.
        /// </summary>
        public static string selectUrlPage;
        public static string selectNomPage;
        /// <summary>
        /// Replaced by a new tree each time the page-selection button is clicked.
        /// </summary>
        private SfTreeView treeViewPages;

        /// <summary>
        /// True while the compose view is showing. ChangePage keeps it in step with the visible
        /// controls, and the send button reads it to choose between switching views and sending.
        /// </summary>
        bool isFirstPage = true;
        /// <summary>
        /// Makes the list setup run once. Without it, ListView_ItemChanged would be subscribed
        /// again on each visit, and the template would be rebuilt.
        /// </summary>
        bool isFirstLoadListView = true;

        public SendNotificationTC_Page(string title = null, string iconImageSource = null)
        {
            InitializeComponent();

            // Cleared so that a new page never sends a target page chosen on an earlier instance.
            selectUrlPage = null;
            selectNomPage = null;
            // Default caption shown until a page is picked in the popup.
            lblDisplaySelectPage.Text = "Accueil";

            if (!String.IsNullOrEmpty(title))
                Title = title;
            if (!String.IsNullOrEmpty(iconImageSource))
                IconImageSource = iconImageSource;

            busyIndicator.TextColor = ColorAppli.Color1;

            // The second view is left through the retour button, which calls ChangePage(true),
            // rather than through navigation.
            NavigationPage.SetHasBackButton(this, false);

            SfEditTitle.FocusedColor = ColorAppli.Color1;
            SfEditContent.FocusedColor = ColorAppli.Color1;

            buttonSendNotification.BackgroundColor = ColorAppli.Color1;

            buttonSelect.BackgroundColor = ColorAppli.Color1;
            btnSelectPage.BackgroundColor = ColorAppli.Color1;

            // The popup header is built through a template when the popup renders it.
            popupSelectPage.PopupView.HeaderTemplate = new DataTemplate(() =>
            {
                var label = new Label
                {
                    Text = "SELECTION DE PAGE",
                    FontAttributes = FontAttributes.Bold,
                    BackgroundColor = ColorAppli.Color1,
                    FontSize = 16,
                    TextColor = Color.White,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                };

                return label;

            });

            searchBar.TextChanged += OnFilterTextChanged;

            // Hides the second-view controls so the page opens in the compose view, matching
            // isFirstPage = true.
            titlePage2.IsVisible = false;
            searchBar.IsVisible = false;
            listView.IsVisible = false;
            buttonSelect.IsVisible = false;
            footerList.IsVisible = false;

            // The values are set before the StateChanged handlers are attached, so these
            // assignments do not run the exclusion logic.
            checkAll.IsChecked = false;
            checkId.IsChecked = true;

            checkAll.StateChanged += CheckAll_StateChanged;
            checkId.StateChanged += CheckId_StateChanged;


            busyIndicator.IsBusy = false;
            contentPage.IsVisible = true;
        }



        /// <summary>
        /// Installs the filter predicate and re-applies it on every keystroke. It is skipped while
        /// the list has no DataSource, which is the case before the list is first filled.
        /// </summary>
        private void OnFilterTextChanged(object sender, TextChangedEventArgs e)
        {
            searchBar = sender as SearchBar;
            if (listView.DataSource != null)
            {
                listView.DataSource.Filter = FilterContacts;
                listView.DataSource.RefreshFilter();
            }
        }

        /// <summary>
        /// Returns true to keep an item. A null text keeps everything. Otherwise the match is a
        /// case-insensitive substring test on UserName, or on UserCode when it is not empty. For
        /// example, "dup" keeps "Dupont" and also code "DUP01".
        /// </summary>
        private bool FilterContacts(object obj)
        {
            if (searchBar == null || searchBar.Text == null)
                return true;

            UserInfo items = obj as UserInfo;
            if (items.UserName.ToLower().Contains(searchBar.Text.ToLower())
                || (!string.IsNullOrEmpty(items.UserCode) && items.UserCode.ToLower().Contains(searchBar.Text.ToLower())))
                return true;
            else
                return false;

        }


        /// <summary>
        /// Both fields must be filled. An empty string left after the user clears a field is
        /// missing too.
        /// </summary>
        async void OnSendNotificationButtonClicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(editTitle.Text) || string.IsNullOrEmpty(editContent.Text))
            {
                await DisplayAlert("Erreur de saisie", "Champ(s) Manquant(s)", "Ok");
                return;
            }

            // "All" mode sends in one click, with no recipient list.
            if (checkAll.IsChecked.Value == true)
            {
                // A fresh GUID string serves as the notification id on each send.
                var guid = Guid.NewGuid();
                var idMessage = guid.ToString();

                try
                {
                    // Recipients and topic are both the literal "all". If the call throws, the
                    // message and stack trace are shown and the method returns before the success
                    // alert.
                    NotificationManager.SendNotificationV2(new NotificationManager.NotificationPOST
                    {
                        idNotif = idMessage,
                        title = editTitle.Text,
                        content = editContent.Text,
                        histoDestinataires = "all",
                        histoExpediteur = LoginPage.userLogin.Nom_Prenom,
                        histoProvenance = "Application Mobile",
                        histoSociete = PCLAppConfig.ConfigurationManager.AppSettings["AppName"],
                        topic = "all",
                        pageName = selectNomPage != null ? selectNomPage : string.Empty,
                        pageUrl = selectUrlPage != null ? selectUrlPage : string.Empty
                    });
                }
                catch (Exception e2)
                {
                    await DisplayAlert("Erreur SendNotificationV2", e2.Message + " " + e2.StackTrace, "Ok");
                    return;
                }



                await DisplayAlert("Notification", "Notification envoyée à tous les utilisateurs", "Ok");
            }

            else if (checkId.IsChecked.Value == true)
            {
                // First click in per-user mode: configure the list if needed, then switch to the
                // selection view without sending.
                if (isFirstPage)
                {
                    if (isFirstLoadListView)
                    {
                        UserInfoRepository userInfoRepository = new UserInfoRepository();

                        listView.ItemSize = 65;
                        listView.ItemSpacing = new Thickness(6);
                        // Keeps the select-all icon and the counter label in step with each
                        // selection change.
                        listView.SelectionChanged += ListView_ItemChanged;
                        listView.ItemsSource = userInfoRepository.UserInfo;
                        listView.ItemTemplate = new DataTemplate(() =>
                        {
                            #region userInfo

                            var label_userName = new Label
                            {
                                FontSize = 16,
                                Margin = new Thickness(0, 13, 0, 0)
                            };

                            label_userName.SetBinding(Label.TextProperty, new Binding("UserName"));

                            // The converters receive the whole list view as the binding source
                            // (Path "."). The boolean argument is the only thing that tells the
                            // name label from the code label.
                            label_userName.SetBinding(Label.TextColorProperty, new Binding
                            {
                                Source = listView,
                                Path = ".",
                                Converter = new TextColorConverter(true)
                            });

                            var label_userCode = new Label
                            {
                                FontSize = 12,
                                Margin = new Thickness(0, 0, 0, 13)
                            };
                            label_userCode.SetBinding(Label.TextProperty, new Binding("UserCode"));

                            label_userCode.SetBinding(Label.TextColorProperty, new Binding
                            {
                                Source = listView,
                                Path = ".",
                                Converter = new TextColorConverter(false)
                            });

                            var stackLayout = new StackLayout
                            {
                                Spacing = 0,
                                Children = { label_userName, label_userCode }
                            };

                            var image_select = new Image
                            {
                                Margin = new Thickness(7, 6, 6, 6),
                                Source = "avatar_bleu"
                            };
                            // This binding replaces the initial "avatar_bleu" source with whatever
                            // the converter returns.
                            image_select.SetBinding(Image.SourceProperty, new Binding
                            {
                                Source = listView,
                                Path = ".",
                                Converter = new SelectedImageConverter()
                            });

                            // Both the margin and the background of the row are computed by
                            // converters from the list view.
                            var Mygrid = new Grid();
                            Mygrid.SetBinding(View.MarginProperty, new Binding()
                            {
                                Source = listView,
                                Path = ".",
                                Converter = new IndexToMarginConverter()
                            });

                            Mygrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                            Mygrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                            Mygrid.Children.Add(image_select, 0, 0);
                            Mygrid.Children.Add(stackLayout, 1, 0);

                            Mygrid.SetBinding(VisualElement.BackgroundColorProperty, new Binding
                            {
                                Source = listView,
                                Path = ".",
                                Converter = new IndexToColorConverter()
                            });

                            // The gray BoxView sits under Mygrid, so any margin on Mygrid leaves
                            // gray showing around the row.
                            var viewParent = new Grid();

                            viewParent.Children.Add(new BoxView
                            {
                                BackgroundColor = Color.FromHex("E3E3E3"),
                            });

                            viewParent.Children.Add(Mygrid);

                            return viewParent;

                            #endregion
                        });

                        // Selected rows use the same template, so their look changes only through
                        // the converters.
                        listView.SelectedItemTemplate = listView.ItemTemplate;
                        isFirstLoadListView = false;
                    }

                    // Shows the list view and sets the button text to "ENVOYER".
                    ChangePage(false);
                }
                else
                {
                    // Second click: at least one user must be selected before anything is sent.
                    if (listView.SelectedItems.Count >= 1)
                    {
                        string tmpList = "";
                        List<string> listNotif = new List<string>();

                        // Builds a display list of names and a list of ids. For example, ids "12"
                        // and "34" give the topic and recipients "12,34", and the alert lists " -
                        // Name1\n - Name2".
                        foreach (var item in listView.SelectedItems)
                        {
                            UserInfo model = (UserInfo)item;
                            tmpList += " - " + model.UserName + "\n";

                            listNotif.Add(model.UserId);
                        }

                        var guid = Guid.NewGuid();
                        var idMessage = guid.ToString();

                        try
                        {
                            NotificationManager.SendNotificationV2(new NotificationManager.NotificationPOST
                            {
                                idNotif = idMessage,
                                title = editTitle.Text,
                                content = editContent.Text,
                                histoDestinataires = string.Join(",", listNotif),
                                histoExpediteur = LoginPage.userLogin.Nom_Prenom,
                                histoProvenance = "Application Mobile",
                                histoSociete = PCLAppConfig.ConfigurationManager.AppSettings["AppName"],
                                topic = string.Join(",", listNotif),
                                pageName = selectNomPage != null ? selectNomPage : string.Empty,
                                pageUrl = selectUrlPage != null ? selectUrlPage : string.Empty
                            });
                        }
                        catch (Exception e2)
                        {
                            await DisplayAlert("Erreur SendNotificationV2", e2.Message + " " + e2.StackTrace, "Ok");
                            return;
                        }
                        await DisplayAlert("Notification", "Notification envoyée à :\n" + tmpList, "Ok");
                    }
                    else
                    {
                        // The user stays on the selection view to pick someone.
                        await DisplayAlert("Aucune sélection", "Vous n'avez pas sélectionner d'utilisateur", "Ok");
                    }
                }
            }
        }

        void OnButtonSelectClicked(object sender, EventArgs e)
        {
            // Compares the selection with LoginPage.usersEnTantQue.Count rather than with the
            // list's own items. When every user is selected it clears the selection, otherwise it
            // selects all. The icon then shows the action the next click will take.
            if (listView.SelectedItems.Count == LoginPage.usersEnTantQue.Count)
            {
                listView.SelectedItems.Clear();
                buttonSelect.Source = "select_all";
            }
            else
            {
                listView.SelectAll();
                buttonSelect.Source = "deselect_all";
            }

            UpdateLabelSelect();
        }

        /// <summary>
        /// Uses the same full-selection test as the select button, so the icon matches what a click
        /// would do.
        /// </summary>
        private void ListView_ItemChanged(object sender, Syncfusion.ListView.XForms.ItemSelectionChangedEventArgs e)
        {
            if (listView.SelectedItems.Count == LoginPage.usersEnTantQue.Count)
                buttonSelect.Source = "deselect_all";

            else
                buttonSelect.Source = "select_all";


            UpdateLabelSelect();
        }

        private void UpdateLabelSelect()
        {
            int number = listView.SelectedItems.Count;
            // Zero and one both take the singular, for example "0 agriculteur sélectionné".
            if (number <= 1)
                labelSelect.Text = number.ToString() + " agriculteur sélectionné";
            else
                labelSelect.Text = number.ToString() + " agriculteurs sélectionnés";
        }

        /// <summary>
        /// Goes back to the compose view. The list selection is left as is, so it is still there if
        /// the user returns.
        /// </summary>
        void OnButtonRetourClicked(object sender, EventArgs e)
        {
            ChangePage(true);
        }

        /// <summary>
        /// "ENVOYER" when one click sends to everyone. "SUIVANT" in per-user mode, because the next
        /// click only opens the list.
        /// </summary>
        private void CliqueCheckBox()
        {
            if (checkAll.IsChecked.Value == true)
            {
                buttonSendNotification.Text = "ENVOYER";
            }
            else if (checkId.IsChecked.Value == true)
            {
                buttonSendNotification.Text = "SUIVANT";
            }
        }

        /// <summary>
        /// The parameter hides the field, hence this.isFirstPage. The two groups of controls always
        /// get opposite visibility.
        /// </summary>
        private void ChangePage(bool isFirstPage)
        {
            this.isFirstPage = isFirstPage;

            SfEditTitle.IsVisible = isFirstPage;
            SfEditContent.IsVisible = isFirstPage;
            layoutSelectPage.IsVisible = isFirstPage;
            checkAll.IsVisible = isFirstPage;
            checkId.IsVisible = isFirstPage;

            titlePage2.IsVisible = !isFirstPage;
            searchBar.IsVisible = !isFirstPage;
            buttonSelect.IsVisible = !isFirstPage;
            footerList.IsVisible = !isFirstPage;
            listView.IsVisible = !isFirstPage;

            // On returning to the compose view, the button text again follows the check boxes. In
            // the list view the next click sends.
            if (isFirstPage)
            {
                CliqueCheckBox();
                return;
            }
            else
                buttonSendNotification.Text = "ENVOYER";

        }

        /// <summary>
        /// Keeps exactly one box checked. Unchecking the only checked box checks it again, and
        /// checking it while the other is checked unchecks the other.
        /// </summary>
        private void CheckAll_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (checkAll.IsChecked.Value == false)
            {
                if (checkId.IsChecked.Value == false)
                    checkAll.IsChecked = true;
            }
            else if (checkId.IsChecked.Value == true)
                checkId.IsChecked = false;

            CliqueCheckBox();
        }

        /// <summary>
        /// Mirror of CheckAll_StateChanged with the roles of the two boxes swapped.
        /// </summary>
        private void CheckId_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (checkId.IsChecked.Value == false)
            {
                if (checkAll.IsChecked.Value == false)
                    checkId.IsChecked = true;
            }
            else if (checkAll.IsChecked.Value == true)
                checkAll.IsChecked = false;

            CliqueCheckBox();
        }



        /// <summary>
        /// Pressing enter on the title moves focus to the content field.
        /// </summary>
        void editTitle_Completed(System.Object sender, System.EventArgs e)
        {
            editContent.Focus();
        }

        /// <summary>
        /// Rebuilds the page tree on every click. The tap command gets the popup and the caption
        /// label, and the load-on-demand command supplies child nodes when a node is expanded.
        /// </summary>
        void btnSelectPage_Clicked(System.Object sender, System.EventArgs e)
        {
            #region treeview

            treeViewPages = new SfTreeView()
            {
                ExpanderWidth = 30,
                Margin = 0,
                IsAnimationEnabled = true,
                ExpandActionTarget = ExpandActionTarget.Node,
                TapCommand = new CommandViewModel(popupSelectPage, lblDisplaySelectPage).TappedCommand,
                LoadOnDemandCommand = new LoadOnDemandModel().TreeViewOnDemandCommand,
                SelectionBackgroundColor = ColorAppli.BackgroundColorNav,
                SelectionForegroundColor = ColorAppli.Color1
            };

            // This static list maps tree nodes to pages. It is cleared first so that it describes
            // only the tree built here.
            TreeViewUrl.listTreeViewUrlsForPagesNotifs.Clear();

            var treeViewNodeAccueil = new TreeViewNode() { Content = "Accueil" };
            treeViewPages.Nodes.Add(treeViewNodeAccueil);

            // The "Accueil" node maps to the base URL from the dynamic configuration.
            TreeViewUrl.listTreeViewUrlsForPagesNotifs.Add(new TreeViewUrl(treeViewNodeAccueil, new PageObject()
            {
                PageUrl = ConfigurationDynamic.AppSettings["Url"],
            }));

            List<PageObject> tmp = new NavSitefinityJson().GetAllPagesWithRootKeyIfDisplay(PCLAppConfig.ConfigurationManager.AppSettings["PageRootKey"], true, false);

            // The alert is not awaited, so the method goes on and shows the popup with only the
            // "Accueil" node.
            if (tmp.Count <= 0)
            {
                DisplayAlert("Erreur", "Une erreur est survenue lors du chargement de la navigation.", "Ok");
            }

            foreach (var v in tmp)
            {
                // Pages not flagged ShowInApplication are skipped. HasChildNodes makes a node
                // expandable, so its children load only on demand.
                if (v.ShowInApplication)
                {
                    TreeViewNode treeViewNode = new TreeViewNode() { Content = v.Title };

                    if (v.HasChildren)
                    {
                        treeViewNode.HasChildNodes = true;
                    }

                    treeViewPages.Nodes.Add(treeViewNode);

                    TreeViewUrl.listTreeViewUrlsForPagesNotifs.Add(new TreeViewUrl(treeViewNode, v));
                }
            }



            // The template returns the same tree instance each time rather than a new one.
            DataTemplate dataTemplate = new DataTemplate(() =>
            {
                return treeViewPages;
            });

            popupSelectPage.PopupView.ContentTemplate = dataTemplate;

            popupSelectPage.Show(false);

            #endregion
        }
        
    }



}
