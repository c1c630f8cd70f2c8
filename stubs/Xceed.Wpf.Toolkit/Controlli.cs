// Stand-in for the Xceed WPF toolkit: IntegerUpDown, DecimalUpDown, TimeSpanUpDown and MaskedTextBox,
// each a TextBox. The up-downs keep Text and Value in step, clamp to Minimum/Maximum and spin by
// Increment on the Up/Down keys; MaskedTextBox limits typing to its Mask.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Xceed.Wpf.Toolkit.Primitives;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public enum SpinDirection { Increase, Decrease }

    public class SpinEventArgs : RoutedEventArgs
    {
        public SpinDirection Direction { get; private set; }

        public SpinEventArgs(SpinDirection direction)
        {
            Direction = direction;
        }
    }

    public class IntegerUpDown : UpDownBase<int>
    {
        public IntegerUpDown() { Increment = 1; }
        protected override int Somma(int a, int b) { return a + b; }
        protected override int Differenza(int a, int b) { return a - b; }
        protected override bool Leggi(string text, out int value) { return int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value); }
    }

    public class DecimalUpDown : UpDownBase<decimal>
    {
        public DecimalUpDown() { Increment = 1; }
        protected override decimal Somma(decimal a, decimal b) { return a + b; }
        protected override decimal Differenza(decimal a, decimal b) { return a - b; }
        protected override bool Leggi(string text, out decimal value) { return decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value); }
    }

    public class TimeSpanUpDown : UpDownBase<TimeSpan>
    {
        public TimeSpanUpDown() { Increment = TimeSpan.FromMinutes(1); }
        protected override TimeSpan Somma(TimeSpan a, TimeSpan b) { return a + b; }
        protected override TimeSpan Differenza(TimeSpan a, TimeSpan b) { return a - b; }
        protected override bool Leggi(string text, out TimeSpan value) { return TimeSpan.TryParse(text, CultureInfo.CurrentCulture, out value); }
    }

    /// <summary>
    /// In the mask '0' takes one digit and any other character stands as it is; an empty place
    /// shows '_'. Typing overwrites the place under the caret and skips the fixed characters.
    /// </summary>
    public class MaskedTextBox : TextBox
    {
        private string _mask = "";

        public string Mask
        {
            get { return _mask; }
            set
            {
                _mask = value ?? "";
                if (Text == "")
                    Text = _mask.Replace('0', '_');
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = true;
            if (_mask == "")
            {
                base.OnPreviewTextInput(e);
                return;
            }
            char[] testo = Text.PadRight(_mask.Length, '_').Substring(0, _mask.Length).ToCharArray();
            int pos = CaretIndex;
            foreach (char c in e.Text)
            {
                // Only '0' is an input place here, and every other mask character stays as fixed
                // text; Xceed's MaskedTextBox also treats characters such as '9', '#', 'L' and 'A'
                // as input places.
                while (pos < _mask.Length && _mask[pos] != '0')
                    pos++;
                if (pos >= _mask.Length || !char.IsDigit(c))
                    break;
                testo[pos++] = c;
            }
            Text = new string(testo);
            CaretIndex = pos;
        }
    }
}

namespace Xceed.Wpf.Toolkit.Primitives
{
    /// <summary>
    /// Derives from TextBox here, whereas Xceed's UpDownBase is a templated Control with spin
    /// buttons and mouse-wheel spinning; in this stub only the Up and Down keys spin.
    /// </summary>
    public abstract class UpDownBase<T> : TextBox where T : struct, IComparable<T>
    {
        private T? _value;
        private T? _minimum;
        private T? _maximum;

        public T? Increment { get; set; }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged;
        public event EventHandler<SpinEventArgs> Spinned;

        protected abstract T Somma(T a, T b);
        protected abstract T Differenza(T a, T b);
        protected abstract bool Leggi(string text, out T value);

        public T? Minimum
        {
            get { return _minimum; }
            set { _minimum = value; Value = _value; }
        }

        public T? Maximum
        {
            get { return _maximum; }
            set { _maximum = value; Value = _value; }
        }

        /// <summary>
        /// Clamped to Minimum and Maximum; null is an empty box.
        /// </summary>
        public T? Value
        {
            get { return _value; }
            set
            {
                T? nuovo = Limita(value);
                if (Nullable.Equals(nuovo, _value))
                {
                    ScriviTesto();
                    return;
                }
                T? vecchio = _value;
                _value = nuovo;
                ScriviTesto();
                ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<object>(vecchio, nuovo));
            }
        }

        private T? Limita(T? value)
        {
            if (value == null)
                return null;
            T v = value.Value;
            if (_minimum != null && v.CompareTo(_minimum.Value) < 0)
                v = _minimum.Value;
            if (_maximum != null && v.CompareTo(_maximum.Value) > 0)
                v = _maximum.Value;
            return v;
        }

        private void ScriviTesto()
        {
            string testo = _value == null ? "" : _value.Value.ToString();
            if (Text != testo)
                Text = testo;
        }

        /// <summary>
        /// Typed text that parses becomes the value; an empty box is null, and anything else
        /// leaves the value as it was.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            T letto;
            if (Text == "")
                Value = null;
            else if (Leggi(Text, out letto) && !Nullable.Equals(Limita(letto), _value))
                Value = letto;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            ScriviTesto();
            base.OnLostFocus(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if ((e.Key == Key.Up || e.Key == Key.Down) && Increment != null)
            {
                SpinDirection verso = e.Key == Key.Up ? SpinDirection.Increase : SpinDirection.Decrease;
                Spinned?.Invoke(this, new SpinEventArgs(verso));
                T attuale = _value ?? _minimum ?? default(T);
                Value = verso == SpinDirection.Increase ? Somma(attuale, Increment.Value) : Differenza(attuale, Increment.Value);
                e.Handled = true;
                return;
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
