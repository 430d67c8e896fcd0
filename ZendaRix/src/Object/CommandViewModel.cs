/*
 * Each constructor picks one mode. Menu mode keeps the MasterPage and opens the tapped page; popup
 * mode keeps the popup and its label and records the chosen page. Only the fields of the chosen
 * mode are set, and the command calls only the method that uses them.
 */
using System;
using System.Windows.Input;
using PCLAppConfig;
using Syncfusion.TreeView.Engine;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using ZendaRix.Pages;

namespace ZendaRix.Object
{
    /// <summary>
    /// Appui sur un noeud de l'arbre des pages : ouverture de la page (menu) ou choix de la page (popup des notifications).
    /// </summary>
    public class CommandViewModel
    {
        private readonly MasterPage masterPage;
        private readonly SfPopupLayout popupLayout;
        private readonly Label labelPage;

        public ICommand TappedCommand { get; }

        public CommandViewModel(MasterPage masterPage)
        {
            this.masterPage = masterPage;
            // The command parameter must be Syncfusion's ItemTappedEventArgs, since any other type
            // throws on the cast.
            TappedCommand = new Command(obj => OpenPage(((Syncfusion.XForms.TreeView.ItemTappedEventArgs)obj).Node));
        }

        public CommandViewModel(SfPopupLayout popupLayout, Label labelPage)
        {
            this.popupLayout = popupLayout;
            this.labelPage = labelPage;
            TappedCommand = new Command(obj => SelectPage(((Syncfusion.XForms.TreeView.ItemTappedEventArgs)obj).Node));
        }

        /// <summary>
        /// A node found in the URL tree opens a web page and becomes the active page; only when
        /// there is no URL are the fixed names checked for native pages. The flyout closes only
        /// after a page was opened.
        /// </summary>
        private void OpenPage(TreeViewNode node)
        {
            var name = node.Content.ToString();
            var url = TreeViewUrl.GetUrlWithTreeViewNode(TreeViewUrl.listTreeViewUrls, node);

            if (url != null)
            {
                MasterPage.activePageName = name;
                MainPage.OpenOtherPage(new WebViewPage(true, url, false, true, null, null, true), name);
            }
            else if (name == "DEV MENU")
            {
                MainPage.OpenOtherPage(new DevMenuPage(), name);
            }
            else if (name == "PDF")
            {
                // Keeps only the scheme, host and port of the configured Url, dropping its path
                // and query, before the PDF handler path is appended.
                var urlSite = new Uri(ConfigurationManager.AppSettings["Url"]).GetLeftPart(UriPartial.Authority);
                MainPage.OpenSpecificPage(new PdfPage(urlSite + "/OpenExtranetPDF.aspx?DocumentFileName=releve.pdf"), "LECTEUR DE PDF");
            }
            else if (name == "NOTIFICATIONS DALVORIO")
            {
                MainPage.OpenOtherPage(new SendNotificationPage(), name);
            }
            else
            {
                return; // noeud sans page (DEVELOPPEMENT)
            }

            (masterPage.Parent as FlyoutPage).IsPresented = false;
        }

        private void SelectPage(TreeViewNode node)
        {
            // L'appui qui vient d'ouvrir un noeud laisse choisir une page fille ; un nouvel appui le referme et le choisit
            if (node.HasChildNodes && node.IsExpanded)
                return;

            // These statics carry the choice to SendNotificationTC_Page, and the label shows it
            // before the popup closes.
            SendNotificationTC_Page.selectUrlPage = TreeViewUrl.GetUrlWithTreeViewNode(TreeViewUrl.listTreeViewUrlsForPagesNotifs, node);
            SendNotificationTC_Page.selectNomPage = node.Content.ToString();
            labelPage.Text = SendNotificationTC_Page.selectNomPage;
            popupLayout.Dismiss();
        }
    }
}
