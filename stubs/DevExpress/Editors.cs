// Plain stand-in for the DevExpress WPF editor settings (DevExpress.Xpf.Editors.Settings):
// each makes the plain WPF editor that a BarEditItem shows, and sets the item's EditValue from it.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Editors.Settings
{
    public abstract class BaseEditSettings
    {
        internal abstract FrameworkElement CreateEditor(BarEditItem owner);

        internal abstract void ShowValue(object value);
    }

    public class CheckEditSettings : BaseEditSettings
    {
        private CheckBox _box;

        internal override FrameworkElement CreateEditor(BarEditItem owner)
        {
            _box = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
            _box.Click += (s, e) => owner.EditValue = _box.IsChecked == true;
            ShowValue(owner.EditValue);
            return _box;
        }

        internal override void ShowValue(object value)
        {
            if (_box != null)
            {
                _box.IsChecked = Convert.ToBoolean(value);
            }
        }
    }

    public class ComboBoxEditSettings : BaseEditSettings
    {
        private ComboBox _box;
        private BarEditItem _owner;
        private IEnumerable _itemsSource;

        public bool IsTextEditable { get; set; }

        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                _itemsSource = value;
                if (_box != null)
                {
                    _box.ItemsSource = value;
                    ShowValue(_owner.EditValue);
                }
            }
        }

        internal override FrameworkElement CreateEditor(BarEditItem owner)
        {
            _owner = owner;
            _box = new ComboBox { IsEditable = IsTextEditable, ItemsSource = _itemsSource };
            _box.SelectionChanged += (s, e) =>
            {
                if (_box.SelectedItem != null)
                {
                    owner.EditValue = _box.SelectedItem;
                }
            };
            ShowValue(owner.EditValue);
            return _box;
        }

        internal override void ShowValue(object value)
        {
            if (_box != null)
            {
                _box.SelectedItem = value;
            }
        }
    }
}
