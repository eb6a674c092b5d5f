/*
 * Declares the DFScan measure module. The constructor fills its descriptor with display name,
 * function key, version, icon and entry type, and CreateRibbonPageItem builds a ribbon check item
 * grouped under that name. MeasureModuleProcess acts only while the task is idle: it sets the
 * property table's MeasureMode to ScanDF and starts the local or TCP audio listener, or both, as
 * the playaudio and tcpaudio options ask. The public fields hold the item list and the audio
 * settings for other code to set and read.
 */
using System.Collections.Generic;
using TrueCredit.Client.Framework;

namespace DFScan
{
    public class GCDFScan: BlankMeasureModule
    {
        public List<DFScanItem> _itemList;
        public int audioRate;
        public int audioChannels;
        public int audioBit;
        public bool SaveAudio;
        #region Construct
        public GCDFScan()
        {
            _descriptor = new ModuleDescriptor();
            _module = this;
            _descriptor.Name = "频率表测向";
            _descriptor.FunctionKey = "DFScan";
            _descriptor.VersionString = "V4.2019.12.1";
            _descriptor.Icon = "DFScan.ico";
            _descriptor.EntryAssemblyType = typeof(RealtimeModule);
           
        }

        public override DevExpress.Xpf.Bars.BarCheckItem CreateRibbonPageItem()
        {
            DevExpress.Xpf.Bars.BarCheckItem item = new DevExpress.Xpf.Bars.BarCheckItem();
            item.Content = this.Descriptor.Name + ".频率表";
            item.Glyph = this.LoadModuleIcon("DFScan.ico");
            item.GroupIndex = 0x21;
            item.GroupName = this.Descriptor.Name;
            return item;
        }

        public override void MeasureModuleProcess(object param)
        {
            // Only an idle task is configured; calls made while a measurement runs change nothing.
            if (this.Status == MeasureTaskStatus.Idle)
            {
                _propertyTable.SetValue("MeasureMode", "ScanDF");
                if (_propertyTable.GetValue<bool>("playaudio"))
                {
                    // The listener is registered under the property table's Tag as text, so Tag
                    // must be set before this runs, and playback starts afterwards.
                    FrameworkCore.DeviceMeasureController.AudioServiceManager.AddListener(_propertyTable.Tag.ToString());
                    FrameworkCore.DeviceMeasureController.AudioServiceManager.Play();
                }

                if (_propertyTable.GetValue<bool>("tcpaudio"))
                {
                    FrameworkCore.DeviceMeasureController.TcpAudioServiceManager.AddListener();
                    FrameworkCore.DeviceMeasureController.TcpAudioServiceManager.Commint();
                }
            }
        }
        #endregion
    }
}
