// Stand-in for Syncfusion.XForms.ComboBox.SfComboBox (Syncfusion.SfComboBox.XForms): a drop-down list; a change of
// SelectedIndex raises SelectionChanged from the UI queue, as the native control reports it once it is shown.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public enum SuggestionMode { StartsWith, Contains }

    public class SfComboBox : View
    {
        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfComboBox));
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfComboBox), -1,
                propertyChanged: (b, o, n) => ((SfComboBox)b).OnSelectedIndexChanged());
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfComboBox), string.Empty);

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        /// <summary>
        /// This is read-only here and follows SelectedIndex only, while Syncfusion's SelectedItem
        /// is a settable bindable property that can also choose the item.
        /// </summary>
        public object SelectedItem { get; private set; }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool IsEditableMode { get; set; }

        public bool AllowFiltering { get; set; }

        public SuggestionMode SuggestionMode { get; set; }

        public bool ShowBorder { get; set; } = true;

        public bool ShowClearButton { get; set; } = true;

        public double TextSize { get; set; } = 14;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        void OnSelectedIndexChanged()
        {
            var items = DataSource?.Cast<object>().ToList();
            SelectedItem = items != null && SelectedIndex >= 0 && SelectedIndex < items.Count ? items[SelectedIndex] : null;
            Text = SelectedItem?.ToString() ?? string.Empty;
            Device.BeginInvokeOnMainThread(() => SelectionChanged?.Invoke(this, new SelectionChangedEventArgs()));
        }
    }

    /// <summary>
    /// This carries no data, unlike Syncfusion's args, whose Value gives the selection; handlers
    /// must read SelectedItem or SelectedIndex.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs
    {
    }
}
