/*
 * Fills a tree view one level at a time. When a node that announces children but has none loaded
 * is opened, the command finds the page behind that node, fetches the page's children and adds one
 * node for each child that passes the filter. With a user, the filter checks intranet permission
 * and the display flags, and the permitted-pages list is used; without a user, only
 * ShowInApplication counts and the notification-pages list is used.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Syncfusion.TreeView.Engine;
using Xamarin.Forms;

namespace ZendaRix.Object
{
    /// <summary>
    /// Chargement des pages filles d'un noeud à son ouverture : pour le menu (pages permises à l'utilisateur)
    /// ou, sans utilisateur, pour le popup de choix de page des notifications.
    /// </summary>
    public class LoadOnDemandModel
    {
        /// <summary>
        /// A null user selects the notification-popup mode. Only the constructor sets it, so an
        /// instance never changes mode.
        /// </summary>
        private readonly UserObject user;
        private readonly NavSitefinityJson navSitefinityJson = new NavSitefinityJson();

        public ICommand TreeViewOnDemandCommand { get; }

        public LoadOnDemandModel(UserObject user) : this()
        {
            this.user = user;
        }

        public LoadOnDemandModel()
        {
            TreeViewOnDemandCommand = new Command(ExecuteOnDemandLoading, CanExecuteOnDemandLoading);
        }

        /// <summary>
        /// This is read again on each access. New child nodes are added to this same shared list,
        /// so that opening them later can find their page.
        /// </summary>
        private List<TreeViewUrl> TreeViewUrls => user != null ? TreeViewUrl.listTreeViewUrls : TreeViewUrl.listTreeViewUrlsForPagesNotifs;

        private bool CanExecuteOnDemandLoading(object obj)
        {
            var node = (TreeViewNode)obj;
            // True only while no children are loaded. If every child was filtered out, ChildNodes
            // stays empty and the node can load again on the next expansion.
            return node.HasChildNodes && node.ChildNodes.Count == 0 && TreeViewUrl.GetPageObjectWithTreeViewNode(TreeViewUrls, node) != null;
        }

        private void ExecuteOnDemandLoading(object obj)
        {
            var node = (TreeViewNode)obj;
            var page = TreeViewUrl.GetPageObjectWithTreeViewNode(TreeViewUrls, node);

            // Assumes the CanExecute check has passed. If no page matches the node, page is null
            // and reading page.Id throws.
            foreach (PageObject child in navSitefinityJson.GetChildPages(page.Id))
            {
                TreeViewNode childNode;
                if (user != null)
                {
                    // User mode: a child is skipped unless it is permitted for the user's type and
                    // extranet profile and is shown both in navigation and in the application.
                    if (!child.HasIntranetPermission(user.GetUserType(), user.GetProfileExtranet()) || !child.ShowInNavigation || !child.ShowInApplication)
                        continue;
                    // Titles are upper-cased here. Only visible, published grandchildren make the
                    // node expandable.
                    childNode = new TreeViewNode { Content = child.Title.ToUpper(), HasChildNodes = child.HasVisibleAndPublishedChildren };
                }
                else
                {
                    if (!child.ShowInApplication)
                        continue;
                    // Popup mode keeps the title as it is, and any child at all makes the node
                    // expandable.
                    childNode = new TreeViewNode { Content = child.Title, HasChildNodes = child.HasChildren };
                }

                node.ChildNodes.Add(childNode);
                // Registers the child's page so that its own expansion can find it in
                // TreeViewUrls.
                TreeViewUrls.Add(new TreeViewUrl(childNode, child));
            }

            // Opens the node straight away, without the expander animation, once its children are
            // in place.
            node.ShowExpanderAnimation = false;
            node.IsExpanded = true;
        }
    }
}
