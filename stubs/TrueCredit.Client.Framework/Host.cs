// Plain stand-in for the host framework's shared services: the main window, the map module,
// the log, the data folders and the chart settings file. The host program itself is not rebuilt.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using DevExpress.Xpf.Bars;

namespace TrueCredit.Client.Framework
{
    public interface IMapModule
    {
        void SetMeasureResule(MeasureResult result);
    }

    public static class FrameworkCore
    {
        public enum AmplitudeUnit
        {
            dBuV,
            dBm,
        }

        public static AmplitudeUnit MeasurementUnit { get; set; }

        public static IMapModule MapModule { get; set; }

        public static MainWindowGui MainWindowGui { get; } = new MainWindowGui();

        public static DeviceMeasureController DeviceMeasureController { get; } = new DeviceMeasureController();

        public static bool IsMapModuleAvailable()
        {
            return MapModule != null;
        }
    }

    /// <summary>Stands in for the host's main window: its parameter panel, and opening the map tool.</summary>
    public class MainWindowGui
    {
        /// <summary>The parameter panel, which the host docks beside the module.</summary>
        public StackPanel InputParamPanel { get; } = new StackPanel { Width = 240 };

        /// <summary>
        /// Shows the table's visible items, each as its description and a text box with its value; an edit,
        /// on Enter or on leaving the box, is set with SetValue as the type of the item's value, or refused.
        /// </summary>
        public void SetInputParamPanel(PropertyTable table, string schemeName)
        {
            InputParamPanel.Children.Clear();
            foreach (PropertyItem item in table.Items.Where(i => i.Visible))
            {
                Func<string> shown = () => Convert.ToString(item.Value, CultureInfo.InvariantCulture);
                var box = new TextBox { Text = shown(), IsReadOnly = item.Readonly };
                Action commit = () =>
                {
                    try
                    {
                        if (!item.Readonly && box.Text != shown())
                        {
                            table.SetValue(item.Name, Convert.ChangeType(box.Text, item.Value.GetType(), CultureInfo.InvariantCulture));
                        }
                    }
                    catch (Exception e) when (e is FormatException || e is OverflowException)
                    {
                    }
                    box.Text = shown();
                };
                box.KeyUp += (s, e) => { if (e.Key == Key.Enter) commit(); };
                box.LostFocus += (s, e) => commit();
                InputParamPanel.Children.Add(new TextBlock { Text = item.Description, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) });
                InputParamPanel.Children.Add(box);
            }
        }

        /// <summary>Opens the map tool; the stand-in host opens no other module.</summary>
        public void CreateModuleGui(IModuleDescriptor descriptor, LaunchContext launchContext, bool activate, bool floating)
        {
            if (descriptor == MapModule.Descriptor)
            {
                FrameworkCore.MapModule = new MapModule();
                LogHelper.Info("地图已打开。");
                return;
            }
            LogHelper.Warn("此宿主不能打开其他模块。");
        }
    }

    /// <summary>Stands in for the host's audio services, which play the receiver's audio (a device).</summary>
    public class DeviceMeasureController
    {
        public AudioServiceManager AudioServiceManager { get; } = new AudioServiceManager();

        public TcpAudioServiceManager TcpAudioServiceManager { get; } = new TcpAudioServiceManager();
    }

    public class AudioServiceManager
    {
        public void AddListener(string listener)
        {
        }

        public void Play()
        {
        }
    }

    public class TcpAudioServiceManager
    {
        public void AddListener()
        {
        }

        public void Commint()
        {
        }
    }

    /// <summary>Stands in for the host's parameter cache: the stand-in host keeps none.</summary>
    public static class InputParamsCache
    {
        public static void RemoveParams(string key)
        {
        }
    }

    public static class LogHelper
    {
        public static void Info(string message, bool showInStatusBar = false, bool popup = false)
        {
            Trace.TraceInformation(message);
        }

        public static void Warn(string message)
        {
            Trace.TraceWarning(message);
        }

        public static void Error(string message, Exception e = null)
        {
            Trace.TraceError(e == null ? message : message + Environment.NewLine + e);
        }

        public static MessageBoxResult ShowMessageBox(string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return MessageBox.Show(text, caption, button, image);
        }
    }

    /// <summary>The host's data folders, below the program's folder; each is made when asked for.</summary>
    public static class FilePathNames
    {
        public static string AudioDataDirectory
        {
            get { return Folder("AudioData"); }
        }

        public static string MScanFilePath
        {
            get { return Folder("MScan"); }
        }

        private static string Folder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name)).FullName;
        }
    }

    /// <summary>Chart settings, kept by key in an XML file beside the program.</summary>
    public static class XmlPropertyBag
    {
        private static readonly string FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ChartSettings.xml");

        public static string GetChartProperty(string key)
        {
            XElement node = Node(Load(), key);
            return node == null ? null : node.Value;
        }

        public static void SetChartProperty(string value, string key)
        {
            XElement root = Load();
            Node(root, key)?.Remove();
            root.Add(new XElement("Chart", new XAttribute("Key", key), value));
            root.Save(FileName);
        }

        public static void RemoveNode(string key)
        {
            XElement root = Load();
            Node(root, key)?.Remove();
            root.Save(FileName);
        }

        private static XElement Load()
        {
            return File.Exists(FileName) ? XElement.Load(FileName) : new XElement("Charts");
        }

        private static XElement Node(XElement root, string key)
        {
            return root.Elements("Chart").FirstOrDefault(e => (string)e.Attribute("Key") == key);
        }
    }

    /// <summary>
    /// The base of a module's entry on the host's ribbon. Its table holds what the host keeps for a
    /// measure: the measure mode and whether audio is played here or sent over TCP; its Tag names the
    /// audio listener.
    /// </summary>
    public abstract class BlankMeasureModule
    {
        protected AbstractModuleDescriptor _descriptor;
        protected BlankMeasureModule _module;
        protected PropertyTable _propertyTable = new PropertyTable();

        protected BlankMeasureModule()
        {
            _propertyTable.AddItem(new PropertyItem { Name = "MeasureMode", Value = string.Empty, Description = "测量模式", ValueTypeName = "String", Category = "测量" });
            _propertyTable.AddItem(new PropertyItemBoolean("playaudio", "播放音频", "音频选项", "是否播放音频。", false));
            _propertyTable.AddItem(new PropertyItemBoolean("tcpaudio", "TCP音频", "音频选项", "是否通过 TCP 发送音频。", false));
            _propertyTable.Tag = GetType().Name;
        }

        public AbstractModuleDescriptor Descriptor
        {
            get { return _descriptor; }
        }

        public MeasureTaskStatus Status { get; protected set; }

        /// <summary>The named icon, built as a resource of the module's assembly.</summary>
        public ImageSource LoadModuleIcon(string name)
        {
            string assembly = _descriptor.EntryAssemblyType.Assembly.GetName().Name;
            return new BitmapImage(new Uri("pack://application:,,,/" + assembly + ";component/" + name));
        }

        public abstract BarCheckItem CreateRibbonPageItem();

        public abstract void MeasureModuleProcess(object param);
    }
}
