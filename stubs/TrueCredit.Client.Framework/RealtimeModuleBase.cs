// Plain stand-in for the host framework's base of real-time measure modules: what the host does
// with a module (initialise, loaded, start, stop, close) and the hooks it calls on the way.
using System.ComponentModel;

namespace TrueCredit.Client.Framework
{
    public interface IDataPresenter
    {
        void Notify(string notifyTag, object param = null);

        bool ShowData(object data);
    }

    public abstract class RealtimeModuleBase : IModule
    {
        protected RealtimeModuleBase(MeasurerLaunchContext launchContext)
        {
            DeviceInfo = launchContext.DeviceInfo;
            DataSource = new DataSource();
            InputParams = new PropertyTable();
            InputParams.PropertyItemValueChanged += (sender, e) => OnPropertyItemValueChanged(sender, e);
        }

        public IModuleDescriptor Descriptor { get; set; }
        public object Content { get; protected set; }
        public object AdditionalToolBar { get; protected set; }
        public IDataPresenter DataPresenter { get; protected set; }
        public string QueryCommandHeader { get; protected set; }
        public string StartMeasureCommandHeader { get; protected set; }
        public PropertyTable InputParams { get; private set; }
        public DeviceInfo DeviceInfo { get; private set; }
        public DataSource DataSource { get; private set; }
        public MeasureTaskServiceCall MeasureTask { get; protected set; }
        public MeasureTaskStatus Status { get; private set; }

        public string Title
        {
            get { return Descriptor.Name; }
        }

        /// <summary>Fills InputParams with what the receiver takes for QueryCommandHeader.</summary>
        public void Initialize()
        {
            foreach (PropertyItem item in DeviceInfo.LongLivedConnect.QueryParams(QueryCommandHeader))
            {
                InputParams.AddItem(item);
            }
            OnInitialize();
        }

        public void NotifyLoaded()
        {
            OnLoaded();
        }

        public bool StartMeasure(StartAction action)
        {
            return Status == MeasureTaskStatus.Idle && OnStart(action) && Start(action);
        }

        public void StopMeasure(StopReason reason)
        {
            if (Status != MeasureTaskStatus.Measuring)
            {
                return;
            }
            MeasureTask.Stop();
            OnStop(reason);
            DataPresenter.Notify("Stop");
            Status = MeasureTaskStatus.Idle;
        }

        public void Close()
        {
            StopMeasure(StopReason.User);
            OnClosing(new CancelEventArgs());
            OnClosed();
        }

        public abstract bool Start(StartAction action);

        protected void fireStartingEvent()
        {
            LogHelper.Info(Title + " 正在启动。");
        }

        protected void fireStartedEvent()
        {
            Status = MeasureTaskStatus.Measuring;
        }

        protected void dataIncoming(object data)
        {
            DataSource.ReceiveData(data);
        }

        protected void taskCompleted()
        {
            LogHelper.Info(Title + " 测量任务结束。");
        }

        protected abstract void OnInitialize();

        protected abstract void OnLoaded();

        protected abstract bool OnStart(StartAction action);

        protected abstract bool OnStop(StopReason reason);

        protected abstract void OnClosing(CancelEventArgs e);

        protected abstract void OnClosed();

        protected abstract void OnPropertyItemValueChanged(object sender, PropertyItemValueChangedEventArgs e);
    }
}
