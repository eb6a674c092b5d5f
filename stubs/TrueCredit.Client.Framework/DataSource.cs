// Plain stand-in for the host framework's data source: the data of a running module passes
// through its filters, in the order they were registered.
using System.Collections.Generic;
using System.Windows.Threading;

namespace TrueCredit.Client.Framework
{
    public interface IDataFilter
    {
        /// <summary>Returns the data for the next filter, or null to hold it back.</summary>
        object Filter(object data);
    }

    public class DataSource
    {
        private readonly List<IDataFilter> _filters = new List<IDataFilter>();
        private bool _started;

        public void Reset()
        {
            _filters.Clear();
            _started = false;
        }

        public void RegisterFilter(IDataFilter filter)
        {
            _filters.Add(filter);
        }

        public void Start(IModule module)
        {
            _started = true;
        }

        public void ReceiveData(object data)
        {
            if (!_started)
            {
                return;
            }
            foreach (IDataFilter filter in _filters.ToArray())
            {
                data = filter.Filter(data);
                if (data == null)
                {
                    return;
                }
            }
        }
    }

    /// <summary>Hands each item to the presenter's ShowData on the thread that made this filter.</summary>
    public class DefaultDataFilter : IDataFilter
    {
        private readonly IDataPresenter _presenter;
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        public DefaultDataFilter(IDataPresenter presenter)
        {
            _presenter = presenter;
        }

        public object Filter(object data)
        {
            _dispatcher.BeginInvoke(new System.Action(() => _presenter.ShowData(data)));
            return data;
        }
    }

    /// <summary>Stands in for playing the audio kept under a key: sound output (a device) is not rebuilt.</summary>
    public class PlayAudioFilter : IDataFilter
    {
        public PlayAudioFilter(string format, string key, int rate, int bits, int channels)
        {
        }

        public object Filter(object data)
        {
            return data;
        }
    }
}
