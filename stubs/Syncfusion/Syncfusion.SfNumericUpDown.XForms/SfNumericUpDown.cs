// Stand-in for Syncfusion.SfNumericUpDown.XForms.SfNumericUpDown (Syncfusion.SfNumericUpDown.XForms): a number field with
// spin buttons; Value is kept between Minimum and Maximum.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfNumericUpDown.XForms
{
    /// <summary>
    /// A number field whose Value is kept as a double, clamped between Minimum and Maximum and
    /// rounded to MaximumDecimalDigits. It is changed by typing or by Spin, and nothing is drawn.
    /// </summary>
    public enum SpinButtonAlignment { Right, Left, Both }

    public class SfNumericUpDown : View
    {
        /// <summary>
        /// The coercion turns any value into a double, with null as 0, then clamps and rounds it
        /// using the Minimum, Maximum and MaximumDecimalDigits in force at that moment. For
        /// example, with 0 to 10 and 2 digits, 3.14159 is stored as 3.14 and 12 is stored as 10.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(SfNumericUpDown), 0d,
                coerceValue: (b, v) => ((SfNumericUpDown)b).Clamp(Convert.ToDouble(v ?? 0d, CultureInfo.InvariantCulture)));
        public static readonly BindableProperty StepValueProperty =
            BindableProperty.Create(nameof(StepValue), typeof(double), typeof(SfNumericUpDown), 1d);
        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(nameof(Minimum), typeof(double), typeof(SfNumericUpDown), double.MinValue);
        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(nameof(Maximum), typeof(double), typeof(SfNumericUpDown), double.MaxValue);
        public static readonly BindableProperty MaximumDecimalDigitsProperty =
            BindableProperty.Create(nameof(MaximumDecimalDigits), typeof(int), typeof(SfNumericUpDown), 2);
        public static readonly BindableProperty IsEditableProperty =
            BindableProperty.Create(nameof(IsEditable), typeof(bool), typeof(SfNumericUpDown), true);
        public static readonly BindableProperty SpinButtonAlignmentProperty =
            BindableProperty.Create(nameof(SpinButtonAlignment), typeof(SpinButtonAlignment), typeof(SfNumericUpDown), SpinButtonAlignment.Right);
        public static readonly BindableProperty TextAlignmentProperty =
            BindableProperty.Create(nameof(TextAlignment), typeof(TextAlignment), typeof(SfNumericUpDown), TextAlignment.End);
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfNumericUpDown), Color.Default);
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfNumericUpDown), Color.Default);
        public static readonly BindableProperty UpDownButtonColorProperty =
            BindableProperty.Create(nameof(UpDownButtonColor), typeof(Color), typeof(SfNumericUpDown), Color.Default);

        // Device input: the screen types a number into the field (Value = number) where IsEditable.
        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double StepValue
        {
            get => (double)GetValue(StepValueProperty);
            set => SetValue(StepValueProperty, value);
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public int MaximumDecimalDigits
        {
            get => (int)GetValue(MaximumDecimalDigitsProperty);
            set => SetValue(MaximumDecimalDigitsProperty, value);
        }

        public bool IsEditable
        {
            get => (bool)GetValue(IsEditableProperty);
            set => SetValue(IsEditableProperty, value);
        }

        public SpinButtonAlignment SpinButtonAlignment
        {
            get => (SpinButtonAlignment)GetValue(SpinButtonAlignmentProperty);
            set => SetValue(SpinButtonAlignmentProperty, value);
        }

        public TextAlignment TextAlignment
        {
            get => (TextAlignment)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Color UpDownButtonColor
        {
            get => (Color)GetValue(UpDownButtonColorProperty);
            set => SetValue(UpDownButtonColorProperty, value);
        }

        // Device input: a spin button is touched (up: +1, down: -1), one StepValue within Minimum and Maximum.
        public void Spin(int direction)
        {
            // For example, with Value 9.6, StepValue 1 and Maximum 10, Spin(1) gives 10.6, which
            // the coercion stores as 10.
            Value = Convert.ToDouble(Value, CultureInfo.InvariantCulture) + direction * StepValue;
        }

        object Clamp(double value)
        {
            return Math.Round(Math.Min(Maximum, Math.Max(Minimum, value)), MaximumDecimalDigits);
        }
    }
}
