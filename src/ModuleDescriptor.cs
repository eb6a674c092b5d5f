/*
 * Registers the frequency-list direction-finding module with the framework. The constructor fills
 * in its catalogue data: real-time type, name, icon, keys and at most 4 instances. CreateInstance
 * builds a RealtimeModule for the LocalSingle and Realtime work modes and returns null for any
 * other mode.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using TrueCredit.Client.Framework;

namespace DFScan {

    public class ModuleDescriptor : AbstractModuleDescriptor {

        public ModuleDescriptor() {

            this.ModuleType = ModuleType.RealTime;
            this.Name = "频率表测向";
            this.Description = "对设定的一组离散频率进行扫描，并实时显示信号的频谱。";
            this.ImageSource = new BitmapImage(new Uri("pack://application:,,,/DFScan;component/DFScan.png", UriKind.RelativeOrAbsolute));
            this.FunctionKey = "ListBearing";
            this.SubjectionKey = "DF";
            this.MaxInstanceCount = 4;
            this.OrderIndex = 1;
        }

        public override IModule CreateInstance(LaunchContext launchContext) {

            var mlc = launchContext as MeasurerLaunchContext;

            // Any launch context that is not a MeasurerLaunchContext throws rather than returning
            // null.
            if(null == mlc) {

                throw new Exception("内部错误：框架传入 LaunchContext 类型不匹配");
            }

            switch(mlc.WorkMode) {

                case MeasurerWorkMode.LocalSingle:

                    return new RealtimeModule(mlc);

                case MeasurerWorkMode.Realtime:

                    return new RealtimeModule(mlc);

                default:

                    return null;
            }
        }
    }
}
