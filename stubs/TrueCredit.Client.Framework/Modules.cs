// Plain stand-in for the host framework's module types: descriptors, launch contexts, and the
// module interface through which the host initialises, starts, stops and closes a module.
using System;
using System.Globalization;
using System.Windows.Media;

namespace TrueCredit.Client.Framework
{
    public enum ModuleType
    {
        RealTime,
    }

    public enum ModuleLauncher
    {
        FromMainMenu,
    }

    public enum MeasurerWorkMode
    {
        LocalSingle,
        Realtime,
    }

    public enum MeasureTaskStatus
    {
        Idle,
        Measuring,
    }

    public enum StartAction
    {
        User,
    }

    public enum StopReason
    {
        User,
    }

    public interface IModuleDescriptor
    {
        string Name { get; }

        string FunctionKey { get; }
    }

    public abstract class AbstractModuleDescriptor : IModuleDescriptor
    {
        public ModuleType ModuleType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public ImageSource ImageSource { get; set; }
        public string FunctionKey { get; set; }
        public string SubjectionKey { get; set; }
        public int MaxInstanceCount { get; set; }
        public int OrderIndex { get; set; }
        public string VersionString { get; set; }
        public string Icon { get; set; }
        public Type EntryAssemblyType { get; set; }

        public abstract IModule CreateInstance(LaunchContext launchContext);
    }

    /// <summary>What the host does with a module it created.</summary>
    public interface IModule
    {
        IModuleDescriptor Descriptor { get; set; }

        object Content { get; }

        object AdditionalToolBar { get; }

        void Initialize();

        void NotifyLoaded();

        bool StartMeasure(StartAction action);

        void StopMeasure(StopReason reason);

        void Close();
    }

    public class LaunchContext
    {
        public ModuleLauncher Launcher { get; set; }
    }

    public class MeasurerLaunchContext : LaunchContext
    {
        public MeasurerLaunchContext(MeasurerWorkMode workMode, DeviceInfo deviceInfo)
        {
            WorkMode = workMode;
            DeviceInfo = deviceInfo;
        }

        public MeasurerWorkMode WorkMode { get; private set; }

        public DeviceInfo DeviceInfo { get; private set; }
    }

    /// <summary>The receiver that a module measures with, at the address that the host was given.</summary>
    public class DeviceInfo
    {
        public DeviceInfo(string ipAddress, int ipPort)
        {
            IPAddress = ipAddress;
            IPPort = ipPort;
            LongLivedConnect = new LongLivedConnect(ipAddress, ipPort);
            AudioManager = new AudioManager(LongLivedConnect);
            IDString = LongLivedConnect.SingleCallString("*IDN?");
        }

        public string IPAddress { get; private set; }
        public int IPPort { get; private set; }
        public string IDString { get; private set; }
        public LongLivedConnect LongLivedConnect { get; private set; }
        public AudioManager AudioManager { get; private set; }
    }

    public static class ModuleManager
    {
        /// <summary>The stand-in host holds one other module, the map tool ("地图").</summary>
        public static IModuleDescriptor GetModuleDescriptorByName(string name)
        {
            return name == MapModule.Descriptor.Name ? MapModule.Descriptor : null;
        }
    }

    /// <summary>
    /// Stands in for the host's map tool (a map renderer is not rebuilt): it writes to the log the
    /// bearing that a module hands it with each measure result.
    /// </summary>
    public class MapModule : IMapModule
    {
        public static readonly IModuleDescriptor Descriptor = new MapModuleDescriptor();

        public void SetMeasureResule(MeasureResult result)
        {
            LogHelper.Info(string.Format(CultureInfo.InvariantCulture, "地图：{0}（{1}）{2}MHz@{3}kHz 最大概率方位 {4}°",
                result.Get<string>("ShowExternalMapModuleName"), result.Get<string>("idstring"),
                result.Get<double>("frequency"), result.Get<float>("bandwidth"), result.Get<double>("maxbearing")));
        }

        private class MapModuleDescriptor : IModuleDescriptor
        {
            public string Name
            {
                get { return "地图"; }
            }

            public string FunctionKey
            {
                get { return "Map"; }
            }
        }
    }
}
