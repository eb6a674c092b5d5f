/*
 * Runs a frequency-list direction-finding measurement on the device and feeds its data to
 * RealtimeUI. Start creates a list task over the long-lived connection and adds each _itemList
 * entry as a scan point. It then registers a presenter filter on the data source and, when audio
 * is on, either enables TCP audio or takes over local playback, before starting the service-call
 * task. OnStart maps the squelch selection, and OnStop unlocks settings and releases audio. The UI
 * is driven throughout by named DataPresenter.Notify messages, and incoming audio enters the same
 * data source.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;

using TrueCredit.Client.Framework;

namespace DFScan
{
    public class RealtimeModule : RealtimeModuleBase, IAudioDataReceiver
    {
        /// <summary>
        /// Starts empty. Whatever the list holds when Start runs becomes the device's scan table,
        /// in list order.
        /// </summary>
        public IList<DFScanItem> _itemList;
        private const string NewTable = "DF:LIST:NEWTable";
        private const string AddPoint = "DF:LIST:ADDPoint";
        public bool SaveAudio { get; set; }

        public RealtimeModule(MeasurerLaunchContext launchContex)
            : base(launchContex)
        {
            Content = new RealtimeUI(this);

            DataPresenter = Content as IDataPresenter;

            _itemList = new List<DFScanItem>();

            QueryCommandHeader = "DF:LIST";
            StartMeasureCommandHeader = "DF:LIST:SERVicecall";

            // The one-slot array works as an out parameter: the presenter places its toolbar in
            // obj[0].
            object[] obj = new object[1];
            DataPresenter.Notify("GetToolbar", obj);
            AdditionalToolBar = obj[0];
        }

        protected override void OnClosed()
        {
            DataPresenter.Notify("Closed");
        }

        protected override void OnClosing(CancelEventArgs e)
        {
        }

        protected override void OnInitialize()
        {
            AudioManager.MakeInputParams(InputParams, "音频选项", true);
            InputParams.AddItem(new PropertyItemBoolean("ShowExternalMap", "在地图显示", "附加参数",
                "是否在地图工具中显示额外的测向信息，使用该功能需要打开常用工具选项卡中的地图工具。", false));

            // The squelch default of -10 matches the value OnStart uses for the automatic setting.
            InputParams.SetValue("squelch", -10);

            DataPresenter.Notify("SetInputParams", InputParams);
        }

        protected override void OnLoaded()
        {
            DataPresenter.Notify("Loaded", DeviceInfo.IDString);
            DataPresenter.Notify("SetInputParams", InputParams);
        }

        public override bool Start(StartAction action)
        {
            fireStartingEvent();
            try
            {
                if (String.IsNullOrEmpty(StartMeasureCommandHeader))
                {
                    throw new ArgumentNullException("内部错误：实时测量模块必须设置 StartMeasureCommandHeader 属性");
                }

                MeasureTask = new MeasureTaskServiceCall(base.DeviceInfo.IPAddress, base.DeviceInfo.IPPort, dataIncoming, taskCompleted);

                // 新建频率表
                var mr = DeviceInfo.LongLivedConnect.SingleCallMeasureResult(NewTable);
                // The task id returned by NewTable is embedded in every later ADDPoint command and
                // in the start command. For example, id 7 gives "DF:LIST:ADDPoint taskid=7,…".
                MeasureTask.ScpiTaskID = mr.Get<string>("taskid");

                // 循环读取频率表添加频率点进行扫描
                foreach (var scanpoint in _itemList)
                {
                    string command = AddPoint + " taskid=" + MeasureTask.ScpiTaskID + "," + scanpoint.ParamsProperty.MakeScpiString("测量参数");

                    // A rejected point is only logged, and the loop goes on, so the scan runs
                    // without it.
                    if (!DeviceInfo.LongLivedConnect.SingleCallOK(command))
                    {
                        LogHelper.Error("频率表测向扫描添加新的频率出现异常" + scanpoint.Frequency.ToString());
                    }
                }

                // The presenter filter is registered right after the reset and ahead of any audio
                // filter.
                DataSource.Reset();
                DataSource.RegisterFilter(new DefaultDataFilter(DataPresenter));

                bool playAudio = InputParams.GetValue<bool>("playaudio");
                SaveAudio = InputParams.GetValue<bool>("saveaudiodata");
                
                if (playAudio) {
                    string audioformat = InputParams.GetValue<string>("audioformat");
                    DeviceInfo.AudioManager.ChangeAudioFormat(audioformat);

                    //获取测向仪设置的音频参数
                    string[] info = DeviceInfo.LongLivedConnect.SingleCallString("AUDio:FORMat?").Split(',');
                    // The indices expect a reply of the form "PCM,channels,rate,bits". For
                    // example, "PCM,2,44100,16" sets channels 2, rate 44100 and bits 16. Any other
                    // shape leaves the current values in place.
                    string audioFromat = info[0];
                    if (audioFromat == "PCM" && info.Length == 4) {
                        audioBit = Convert.ToInt32(info[3]);
                        audioRate = Convert.ToInt32(info[2]);
                        audioChannels = Convert.ToInt32(info[1]);
                    }

                    // When a tcpaudio parameter exists, audio is routed through it and local
                    // playback is not taken over.
                    if(InputParams.Contains("tcpaudio")){
                        InputParams.SetValue("tcpaudio", true);
                    }
                    else {
                        if (DeviceInfo.AudioManager.IsBusy) {
                            var res = TrueCredit.Client.Framework.LogHelper.ShowMessageBox("其他模块正在采集并播放音频，继续启动将会中断它，请确认是否继续？", "操作确认", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (res != MessageBoxResult.Yes) {
                                // Declining returns false after fireStartingEvent has already been
                                // raised, and fireStartedEvent is not raised.
                                return false;
                            }
                        }
                        
                        DeviceInfo.AudioManager.Takeover(this, audioFromat, false);

                        DataSource.RegisterFilter(new PlayAudioFilter(audioFromat, "audiodata", audioRate, audioBit, audioChannels));
                    }
                }
                else {
                    if(InputParams.Contains("tcpaudio")){
                        InputParams.SetValue("tcpaudio", false);
                    }
                }

                // Save and statistics settings stay read-only while measuring, and OnStop unlocks
                // them.
                InputParams.SetCategoryReadonly("保存&统计", true);

                bool boolMap = InputParams.GetValue<bool>("ShowExternalMap");

                DataPresenter.Notify("ShowExternalMap", boolMap);

                // The map module is opened here only when it is not already available and the map
                // option is on. OnPropertyItemValueChanged repeats this check when the option
                // changes.
                if (!FrameworkCore.IsMapModuleAvailable())
                {
                    if (boolMap)
                    {
                        IModuleDescriptor desc = ModuleManager.GetModuleDescriptorByName("地图");
                        LaunchContext mapLaunchContext = new LaunchContext();
                        mapLaunchContext.Launcher = ModuleLauncher.FromMainMenu;
                        FrameworkCore.MainWindowGui.CreateModuleGui(desc, mapLaunchContext, true, false);
                    }
                }

                //开始任务
                MeasureTask.Start(StartMeasureCommandHeader + " taskid=" + MeasureTask.ScpiTaskID);
                DataSource.Start(this);
                DataPresenter.Notify("Start");
            }
            catch (Exception e)
            {
                // Any exception during setup is logged with the module title and reported as a
                // failed start.
                LogHelper.Error(Title + " 启动测量任务失败：" + e.Message, e);
                return false;
            }

            fireStartedEvent();
            return true;
        }

        protected override bool OnStart(StartAction action)
        {
            // The automatic choice maps to -10. Any other selection is copied as is into squelch.
            if (InputParams.GetValue<string>("squelchstr") == "自动") {

                InputParams.SetValue("squelch", -10);
            }
            else {
                InputParams.SetValue("squelch", InputParams.GetValue("squelchstr"));
            }
            
            return true;
        }

        protected override bool OnStop(StopReason reason)
        {
            InputParams.SetCategoryReadonly("保存&统计", false);

            // Audio is released only if playaudio is set at stop time, because the parameter is
            // read again here.
            if (InputParams.GetValue<bool>("playaudio")) {
                DeviceInfo.AudioManager.Release(this, reason);
            }

            return true;
        }

        protected override void OnPropertyItemValueChanged(object sender, PropertyItemValueChangedEventArgs e)
        {
            if (e.ItemName == "ShowExternalMap")
            {
                bool boolMap = InputParams.GetValue<bool>("ShowExternalMap");

                DataPresenter.Notify("ShowExternalMap", boolMap);

                if (!FrameworkCore.IsMapModuleAvailable())
                {
                    if (boolMap)
                    {
                        IModuleDescriptor desc = ModuleManager.GetModuleDescriptorByName("地图");
                        LaunchContext mapLaunchContext = new LaunchContext();
                        mapLaunchContext.Launcher = ModuleLauncher.FromMainMenu;
                        FrameworkCore.MainWindowGui.CreateModuleGui(desc, mapLaunchContext, true, false);
                    }
                }
            }
        }

        #region 音频相关功能 IAudioDataReceiver implements

        /// <summary>
        /// These are defaults that the AUDio:FORMat? reply in Start can overwrite, and they feed
        /// PlayAudioFilter.
        /// </summary>
        public int audioBit = 16;
        public int audioRate = 44100;
        public int audioChannels = 2;

        public void AudioDataIncoming(object audioData)
        {
            // Audio enters the same DataSource as measurement data, where the registered filters
            // handle it.
            base.DataSource.ReceiveData(audioData);
        }

        public void AudioDataInterrupted()
        {
            LogHelper.Warn(Title + "：音频播放被其他测量任务中断。");
        }

        #endregion //IAudioDataReceiver implements
    }
}
