// Plain stand-in for the DevExpress WPF bar controls (DevExpress.Xpf.Bars) that DFScan uses:
// a toolbar, buttons, edit items and a check item, built on the plain WPF controls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using DevExpress.Xpf.Editors.Settings;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/bars", "DevExpress.Xpf.Bars")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors.Settings")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/layoutcontrol", "DevExpress.Xpf.LayoutControl")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/windowsui", "DevExpress.Xpf.WindowsUI")]

namespace DevExpress.Xpf.Bars
{
    public class ToolBarControl : ToolBar
    {
        public bool AllowQuickCustomization { get; set; }
    }

    public class ItemClickEventArgs : EventArgs
    {
    }

    public class BarButtonItem : Button
    {
        public event EventHandler<ItemClickEventArgs> ItemClick;

        protected override void OnClick()
        {
            base.OnClick();
            ItemClick?.Invoke(this, new ItemClickEventArgs());
        }
    }

    public class BarCheckItem : ToggleButton
    {
        public ImageSource Glyph { get; set; }
        public int GroupIndex { get; set; }
        public string GroupName { get; set; }
    }

    /// <summary>A caption followed by the editor that its EditSettings make, showing and setting EditValue.</summary>
    public class BarEditItem : ContentControl
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            "EditValue", typeof(object), typeof(BarEditItem), new PropertyMetadata(null,
                (d, e) => ((BarEditItem)d).OnEditValueChanged(e.NewValue)));

        public static readonly RoutedEvent EditValueChangedEvent = EventManager.RegisterRoutedEvent(
            "EditValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BarEditItem));

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        public event RoutedEventHandler EditValueChanged
        {
            add { AddHandler(EditValueChangedEvent, value); }
            remove { RemoveHandler(EditValueChangedEvent, value); }
        }

        public BaseEditSettings EditSettings { get; set; }

        public double EditWidth { get; set; } = double.NaN;

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            var editor = EditSettings.CreateEditor(this);
            editor.Width = EditWidth;
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(new TextBlock { Text = Convert.ToString(Content), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 4, 0) });
            panel.Children.Add(editor);
            Content = panel;
        }

        private void OnEditValueChanged(object value)
        {
            EditSettings?.ShowValue(value);
            RaiseEvent(new RoutedEventArgs(EditValueChangedEvent));
        }
    }
}
