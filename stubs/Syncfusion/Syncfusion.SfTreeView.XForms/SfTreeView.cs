// Stand-in for Syncfusion.XForms.TreeView (Syncfusion.SfTreeView.XForms): an unbound tree of nodes; a tap runs TapCommand,
// expanding a node without children runs LoadOnDemandCommand.
using System.Windows.Input;
using Syncfusion.TreeView.Engine;
using Xamarin.Forms;

namespace Syncfusion.XForms.TreeView
{
    public enum ExpandActionTarget { Expander, Node }

    public class SfTreeView : View
    {
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfTreeView));
        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(SfTreeView));
        public static readonly BindableProperty LoadOnDemandCommandProperty =
            BindableProperty.Create(nameof(LoadOnDemandCommand), typeof(ICommand), typeof(SfTreeView));
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfTreeView));
        public static readonly BindableProperty ExpandActionTargetProperty =
            BindableProperty.Create(nameof(ExpandActionTarget), typeof(ExpandActionTarget), typeof(SfTreeView), ExpandActionTarget.Expander);

        public TreeViewNodeCollection Nodes { get; } = new TreeViewNodeCollection();

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        public ICommand LoadOnDemandCommand
        {
            get => (ICommand)GetValue(LoadOnDemandCommandProperty);
            set => SetValue(LoadOnDemandCommandProperty, value);
        }

        // The selected node (unbound mode).
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public ExpandActionTarget ExpandActionTarget
        {
            get => (ExpandActionTarget)GetValue(ExpandActionTargetProperty);
            set => SetValue(ExpandActionTargetProperty, value);
        }

        public double ExpanderWidth { get; set; }

        public bool IsAnimationEnabled { get; set; }

        public Color SelectionBackgroundColor { get; set; }

        public Color SelectionForegroundColor { get; set; }

        // Device input: the user taps a node. It is selected, with ExpandActionTarget.Node a node that has children is
        // expanded or collapsed, then TapCommand runs.
        public void TapNode(TreeViewNode node)
        {
            SelectedItem = node;
            if (ExpandActionTarget == ExpandActionTarget.Node && node.HasChildNodes)
            {
                if (node.IsExpanded)
                    node.IsExpanded = false;
                else
                    ExpandNode(node);
            }
            var args = new ItemTappedEventArgs { Node = node };
            if (TapCommand != null && TapCommand.CanExecute(args))
                TapCommand.Execute(args);
        }

        // Device input: the user expands a node. A node marked HasChildNodes without ChildNodes asks LoadOnDemandCommand
        // for them; the command adds them and expands the node.
        public void ExpandNode(TreeViewNode node)
        {
            if (node.ChildNodes.Count == 0 && node.HasChildNodes && LoadOnDemandCommand != null)
            {
                if (LoadOnDemandCommand.CanExecute(node))
                    LoadOnDemandCommand.Execute(node);
                if (node.ChildNodes.Count > 0)
                    node.IsExpanded = true;
            }
            else
            {
                node.IsExpanded = true;
            }
        }
    }

    public class ItemTappedEventArgs
    {
        public TreeViewNode Node { get; internal set; }
    }
}
