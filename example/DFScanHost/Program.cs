// The start: a short host that does the client framework's part for the DFScan module.
using System;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using DFScan;
using TrueCredit.Client.Framework;

namespace DFScanHost
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var app = new Application();
            var descriptor = new ModuleDescriptor();
            var device = new DeviceInfo(ConfigurationManager.AppSettings["ReceiverAddress"],
                int.Parse(ConfigurationManager.AppSettings["ReceiverPort"]));
            IModule module = descriptor.CreateInstance(new MeasurerLaunchContext(MeasurerWorkMode.Realtime, device));
            module.Descriptor = descriptor;
            module.Initialize();

            var start = new Button { Content = "开始", Width = 60 };
            var stop = new Button { Content = "停止", Width = 60 };
            start.Click += (s, e) => module.StartMeasure(StartAction.User);
            stop.Click += (s, e) => module.StopMeasure(StopReason.User);

            // The module's entry on the host's ribbon: checking it runs its measure process.
            var ribbonModule = new GCDFScan();
            var ribbonItem = ribbonModule.CreateRibbonPageItem();
            ribbonItem.Checked += (s, e) => ribbonModule.MeasureModuleProcess(null);

            var bar = new StackPanel { Orientation = Orientation.Horizontal };
            bar.Children.Add(ribbonItem);
            bar.Children.Add(start);
            bar.Children.Add(stop);
            bar.Children.Add((UIElement)module.AdditionalToolBar);
            var root = new DockPanel();
            DockPanel.SetDock(bar, Dock.Top);
            root.Children.Add(bar);
            // The host's parameter panel, at the right: it shows the parameters that the module hands it.
            var paramPanel = new ScrollViewer { Content = FrameworkCore.MainWindowGui.InputParamPanel };
            DockPanel.SetDock(paramPanel, Dock.Right);
            root.Children.Add(paramPanel);
            root.Children.Add((UIElement)module.Content);

            var window = new Window { Title = descriptor.Name, Content = root, Width = 1280, Height = 800 };
            window.Loaded += (s, e) => module.NotifyLoaded();
            window.Closed += (s, e) => module.Close();
            app.Run(window);
        }
    }
}
