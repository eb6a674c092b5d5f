// Plain stand-in for the DevExpress WPF editor settings (DevExpress.Xpf.Editors.Settings):
// each makes the plain WPF editor that a BarEditItem shows.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Editors.Settings
{
    public abstract class BaseEditSettings
    {
        internal abstract FrameworkElement CreateEditor(BarEditItem owner);
    }

    public class CheckEditSettings : BaseEditSettings
    {
        internal override FrameworkElement CreateEditor(BarEditItem owner)
        {
            var box = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
            box.SetBinding(ToggleButton.IsCheckedProperty, owner.EditValueBinding());
            return box;
        }
    }

    public class ComboBoxEditSettings : BaseEditSettings
    {
        private ComboBox _box;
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
                }
            }
        }

        internal override FrameworkElement CreateEditor(BarEditItem owner)
        {
            _box = new ComboBox { IsEditable = IsTextEditable, ItemsSource = _itemsSource };
            _box.SetBinding(Selector.SelectedItemProperty, owner.EditValueBinding());
            return _box;
        }
    }
}
