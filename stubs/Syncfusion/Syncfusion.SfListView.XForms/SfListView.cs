// Stand-in for Syncfusion.ListView.XForms.SfListView (Syncfusion.SfListView.XForms): items with templates, a filtered
// DataSource and tap selection.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum SelectionMode { None, Single, SingleDeselect, Multiple }

    public enum TouchGesture { Tap, DoubleTap, Hold }

    public class SfListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView),
                propertyChanged: (b, o, n) => ((SfListView)b).DataSource = n == null ? null : new DataSource.DataSource((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView));
        public static readonly BindableProperty SelectedItemTemplateProperty =
            BindableProperty.Create(nameof(SelectedItemTemplate), typeof(DataTemplate), typeof(SfListView));
        public static readonly BindableProperty SelectionModeProperty =
            BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single);
        public static readonly BindableProperty SelectionGestureProperty =
            BindableProperty.Create(nameof(SelectionGesture), typeof(TouchGesture), typeof(SfListView), TouchGesture.Tap);
        public static readonly BindableProperty ItemSizeProperty =
            BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(SfListView), 40d);
        public static readonly BindableProperty ItemSpacingProperty =
            BindableProperty.Create(nameof(ItemSpacing), typeof(Thickness), typeof(SfListView), default(Thickness));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public DataTemplate SelectedItemTemplate
        {
            get => (DataTemplate)GetValue(SelectedItemTemplateProperty);
            set => SetValue(SelectedItemTemplateProperty, value);
        }

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public TouchGesture SelectionGesture
        {
            get => (TouchGesture)GetValue(SelectionGestureProperty);
            set => SetValue(SelectionGestureProperty, value);
        }

        public double ItemSize
        {
            get => (double)GetValue(ItemSizeProperty);
            set => SetValue(ItemSizeProperty, value);
        }

        public Thickness ItemSpacing
        {
            get => (Thickness)GetValue(ItemSpacingProperty);
            set => SetValue(ItemSpacingProperty, value);
        }

        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        // Null until ItemsSource is set.
        public DataSource.DataSource DataSource { get; private set; }

        // Raised on user selection only (TapItem), not on programmatic changes.
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;

        public void SelectAll()
        {
            if (SelectionMode != SelectionMode.Multiple)
                return;
            var items = DataSource != null ? DataSource.DisplayItems : ItemsSource?.Cast<object>().ToList();
            foreach (var item in items ?? Enumerable.Empty<object>())
                if (!SelectedItems.Contains(item))
                    SelectedItems.Add(item);
        }

        // Device input: the user taps a row showing this item.
        public void TapItem(object item)
        {
            // SelectionGesture is ignored here, so every TapItem selects; Syncfusion's list
            // selects only on the gesture it names, so a single tap does not select under
            // DoubleTap or Hold.
            if (SelectionMode == SelectionMode.None)
                return;
            bool selected = SelectedItems.Contains(item);
            if (selected && SelectionMode == SelectionMode.Single)
                return;
            if (selected)
            {
                SelectedItems.Remove(item);
            }
            else
            {
                if (SelectionMode != SelectionMode.Multiple)
                    SelectedItems.Clear();
                SelectedItems.Add(item);
            }
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs());
        }
    }

    /// <summary>
    /// This carries no data, unlike Syncfusion's args, whose AddedItems and RemovedItems list the
    /// change; handlers must compare SelectedItems themselves.
    /// </summary>
    public class ItemSelectionChangedEventArgs : EventArgs
    {
    }
}
