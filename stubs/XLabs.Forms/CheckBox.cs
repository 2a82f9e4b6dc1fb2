// Stands in for XLabs.Forms.Controls.CheckBox of the XLabs.Forms package. The user's tap sets
// Checked (the launcher and tests set it).
using System;
using Xamarin.Forms;

namespace XLabs.Forms.Controls
{
    public class CheckBox : View
    {
        public static readonly BindableProperty CheckedProperty =
            BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay, propertyChanged: OnCheckedChanged);

        /// <summary>Raised with the new value whenever Checked changes.</summary>
        public event EventHandler<EventArgs<bool>> CheckedChanged;

        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set { SetValue(CheckedProperty, value); }
        }

        static void OnCheckedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkBox = (CheckBox)bindable;
            checkBox.CheckedChanged?.Invoke(checkBox, new EventArgs<bool>((bool)newValue));
        }
    }
}
