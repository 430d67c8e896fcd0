// Stand-in for Syncfusion.TreeView.Engine (Syncfusion.SfTreeView.XForms): the nodes of an unbound tree view.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Syncfusion.TreeView.Engine
{
    public class TreeViewNode : INotifyPropertyChanged
    {
        object content;
        bool isExpanded;
        bool hasChildNodes;
        bool showExpanderAnimation;

        public TreeViewNode()
        {
            ChildNodes = new TreeViewNodeCollection();
        }

        public object Content
        {
            get => content;
            set => Set(ref content, value);
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set => Set(ref isExpanded, value);
        }

        public bool HasChildNodes
        {
            get => hasChildNodes || ChildNodes.Count > 0;
            set => Set(ref hasChildNodes, value);
        }

        public bool ShowExpanderAnimation
        {
            get => showExpanderAnimation;
            set => Set(ref showExpanderAnimation, value);
        }

        public TreeViewNodeCollection ChildNodes { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public class TreeViewNodeCollection : ObservableCollection<TreeViewNode>
    {
        internal TreeViewNodeCollection() { }
    }
}
