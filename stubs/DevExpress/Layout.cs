// Plain stand-in for the DevExpress WPF layout controls that RealtimeUI.xaml uses:
// FlowLayoutControl (DevExpress.Xpf.LayoutControl) and FlipView (DevExpress.Xpf.WindowsUI).
using System.Collections;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DevExpress.Xpf.LayoutControl
{
    /// <summary>Lays its children out in a flow, in the direction of Orientation.</summary>
    public class FlowLayoutControl : WrapPanel
    {
        public IEnumerable ItemsSource { get; set; }
    }
}

namespace DevExpress.Xpf.WindowsUI
{
    /// <summary>A selector of pages; it selects only when told to.</summary>
    public class FlipView : Selector
    {
    }
}
