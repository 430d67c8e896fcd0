/*
 * Links Syncfusion tree-view nodes to the pages they show. Pages or URLs are looked up by node
 * through a linear scan of a shared static list.
 */
using Syncfusion.TreeView.Engine;
using System.Collections.Generic;

namespace ZendaRix
{
    public class TreeViewUrl
    {
        /// <summary>
        /// These lists are shared by all callers. Nodes are matched by reference, and the first
        /// matching entry wins if a node was added twice.
        /// </summary>
        public static List<TreeViewUrl> listTreeViewUrls = new List<TreeViewUrl>();
        public static List<TreeViewUrl> listTreeViewUrlsForPagesNotifs = new List<TreeViewUrl>();

        public TreeViewNode TreeViewNode { get; set; }

        public PageObject Page { get; set; }

        public TreeViewUrl(TreeViewNode treeViewNode, PageObject Page)
        {
            this.TreeViewNode = treeViewNode;
            this.Page = Page;
        }

        public static string GetUrlWithTreeViewNode(List<TreeViewUrl> list, TreeViewNode treeViewNode)
        {
            foreach (TreeViewUrl tvurl in list)
            {
                if (treeViewNode == tvurl.TreeViewNode)
                {
                    // Pages of node type "OuterRedirect" return RedirectUrl instead of PageUrl. A
                    // node that is not in the list yields null.
                    if (tvurl.Page.NodeType == "OuterRedirect")
                        return tvurl.Page.RedirectUrl.ToString();
                    else
                        return tvurl.Page.PageUrl;
                }
            }

            return null;
        }

        public static PageObject GetPageObjectWithTreeViewNode(List<TreeViewUrl> list, TreeViewNode treeViewNode)
        {
            foreach (TreeViewUrl tvurl in list)
            {
                if (treeViewNode == tvurl.TreeViewNode)
                    return tvurl.Page;
            }

            return null;
        }
    }
}
