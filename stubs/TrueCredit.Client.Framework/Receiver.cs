// Plain in-process stand-in for the direction-finding receiver (a device) that the host framework
// talks to over SCPI, and for the framework's connections to it. One receiver stands at each address.
// Its audio is PCM, a tone for each frequency; with the audio format set to MP3 it hands no audio,
// as no MP3 encoder is to be had here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace TrueCredit.Client.Framework
{
    public class Receiver
    {
        private static readonly Dictionary<string, Receiver> _receivers = new Dictionary<string, Receiver>();

        private readonly Dictionary<string, List<KeyValueString>> _tasks = new Dictionary<string, List<KeyValueString>>();
        private int _lastTaskId;
        private string _audioFormat = "PCM";

        /// <summary>The module that holds this receiver's audio, if any (AudioManager.Takeover until Release).</summary>
        internal IAudioDataReceiver AudioHolder { get; set; }

        public static Receiver At(string ipAddress, int port)
        {
            lock (_receivers)
            {
                string address = ipAddress + ":" + port;
                if (!_receivers.ContainsKey(address))
                {
                    _receivers[address] = new Receiver();
                }
                return _receivers[address];
            }
        }

        /// <summary>Answers one SCPI command: a header, then its name=value arguments after a space.</summary>
        public string Call(string command)
        {
            lock (_tasks)
            {
                int space = command.IndexOf(' ');
                string header = (space < 0 ? command : command.Substring(0, space)).ToUpperInvariant();
                string arguments = space < 0 ? string.Empty : command.Substring(space + 1);
                switch (header)
                {
                    case "*IDN?":
                        return "DF receiver stand-in";
                    case "DF:LIST:NEWTABLE":
                        string taskId = (++_lastTaskId).ToString(CultureInfo.InvariantCulture);
                        _tasks[taskId] = new List<KeyValueString>();
                        return "taskid=" + taskId;
                    case "DF:LIST:ADDPOINT":
                        var point = new KeyValueString(arguments);
                        _tasks[Value(point, "taskid")].Add(point);
                        return "OK";
                    case "AUDIO:FORMAT":
                        _audioFormat = arguments.Trim();
                        return "OK";
                    case "AUDIO:FORMAT?":
                        return _audioFormat == "PCM" ? "PCM,2,44100,16" : _audioFormat;
                    default:
                        return "ERROR";
                }
            }
        }

        public List<KeyValueString> Points(string taskId)
        {
            lock (_tasks)
            {
                return _tasks[taskId].ToList();
            }
        }

        /// <summary>The parameters that a measure of the given query header takes, with their defaults.</summary>
        public IEnumerable<PropertyItem> Parameters(string queryHeader)
        {
            if (queryHeader.ToUpperInvariant() != "DF:LIST")
            {
                yield break;
            }
            object[] defaults =
            {
                "dfantenna", "有源", "polarize", "垂直极化", "frequency", 95.5, "bandwidth", 200f, "demodulation", "FM",
                "squelch", 0, "squelchstr", "自动", "attenuation", "自动", "dfmode", "常发信号", "rfworkmode", "常规模式",
                "threshold", 0, "spectrum", true, "dwelltime", 2, "holdtime", 1,
            };
            for (int i = 0; i < defaults.Length; i += 2)
            {
                yield return new PropertyItem
                {
                    Name = (string)defaults[i],
                    Value = defaults[i + 1],
                    Description = (string)defaults[i],
                    Type = defaults[i + 1] is bool ? PropertyItemType.CheckBox : PropertyItemType.EditBox,
                    ValueTypeName = defaults[i + 1].GetType().Name,
                    Category = "测量参数",
                };
            }
        }

        internal static string Value(KeyValueString values, string key)
        {
            return values.Items.First(i => i.Key == key).Value;
        }
    }

    /// <summary>The framework's lasting connection to a receiver, for single calls.</summary>
    public class LongLivedConnect
    {
        private readonly Receiver _receiver;

        public LongLivedConnect(string ipAddress, int port)
        {
            _receiver = Receiver.At(ipAddress, port);
        }

        internal Receiver Receiver
        {
            get { return _receiver; }
        }

        public string SingleCallString(string command)
        {
            return _receiver.Call(command);
        }

        public IEnumerable<PropertyItem> QueryParams(string queryHeader)
        {
            return _receiver.Parameters(queryHeader);
        }

        public bool SingleCallOK(string command)
        {
            return _receiver.Call(command) == "OK";
        }

        public MeasureResult SingleCallMeasureResult(string command)
        {
            var result = new MeasureResult();
            foreach (var item in new KeyValueString(_receiver.Call(command)).Items)
            {
                result.Set(item.Key, item.Value);
            }
            return result;
        }
    }

    /// <summary>
    /// A measure task on a receiver: once started, it dwells on each point of its table in turn,
    /// handing a measure result to dataIncoming every 100 ms, and the audio of those 100 ms to the
    /// module that holds the receiver's audio, until it is stopped.
    /// </summary>
    public class MeasureTaskServiceCall
    {
        private readonly Receiver _receiver;
        private readonly Action<object> _dataIncoming;
        private readonly Action _taskCompleted;
        private readonly Random _random = new Random();
        private Thread _thread;
        private volatile bool _stopping;
        private long _audioFrame;

        public MeasureTaskServiceCall(string ipAddress, int port, Action<object> dataIncoming, Action taskCompleted)
        {
            _receiver = Receiver.At(ipAddress, port);
            _dataIncoming = dataIncoming;
            _taskCompleted = taskCompleted;
        }

        public string ScpiTaskID { get; set; }

        public void Start(string command)
        {
            var arguments = new KeyValueString(command.Substring(command.IndexOf(' ') + 1));
            List<KeyValueString> points = _receiver.Points(Receiver.Value(arguments, "taskid"));
            _thread = new Thread(() => Run(points)) { IsBackground = true };
            _thread.Start();
        }

        public void Stop()
        {
            _stopping = true;
            _thread?.Join();
        }

        private void Run(List<KeyValueString> points)
        {
            while (!_stopping && points.Count > 0)
            {
                foreach (KeyValueString point in points)
                {
                    DateTime leave = DateTime.Now.AddSeconds(Number(point, "dwelltime"));
                    while (!_stopping && DateTime.Now < leave)
                    {
                        _dataIncoming(Measure(point));
                        HandAudio(Number(point, "frequency"));
                        Thread.Sleep(100);
                    }
                }
            }
            _taskCompleted();
        }

        /// <summary>A signal at the point's frequency, whose bearing follows from the frequency.</summary>
        private MeasureResult Measure(KeyValueString point)
        {
            double frequency = Number(point, "frequency");
            float bandwidth = (float)Number(point, "bandwidth");
            float level = 20 + (float)(_random.NextDouble() * 30);
            var result = new MeasureResult();
            result.Set("frequency", frequency);
            result.Set("level", level);
            result.Set("azimuth", level < Number(point, "threshold") ? -1f : (float)((frequency * 37 + _random.NextDouble() * 4) % 360));
            result.Set("quality", 60 + (float)(_random.NextDouble() * 40));
            result.Set("att", 0f);

            int count = ParamTags.GetSpectrumPoints(bandwidth);
            byte[] spectrum = new byte[count * 4];
            for (int i = 0; i < count; i++)
            {
                float distance = Math.Abs(i - count / 2) / (float)count;
                byte[] one = BitConverter.GetBytes(distance < 0.05f ? level : (float)(_random.NextDouble() * 8));
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(one);
                }
                Array.Copy(one, 0, spectrum, i * 4, 4);
            }
            result.Set("spectrum", spectrum);
            return result;
        }

        /// <summary>
        /// 100 ms of PCM at the format that AUDio:FORMat? answers, for the module that holds the audio:
        /// a tone of ten hertz for each megahertz of the frequency. Nothing while the format is not PCM.
        /// </summary>
        private void HandAudio(double frequency)
        {
            IAudioDataReceiver holder = _receiver.AudioHolder;
            string[] format = _receiver.Call("AUDio:FORMat?").Split(',');
            if (holder == null || format[0] != "PCM")
            {
                return;
            }
            int channels = int.Parse(format[1]), rate = int.Parse(format[2]), bytes = int.Parse(format[3]) / 8;
            byte[] audio = new byte[rate / 10 * channels * bytes];
            for (int frame = 0; frame < rate / 10; frame++, _audioFrame++)
            {
                long sample = (long)(Math.Sin(2 * Math.PI * frequency * 10 * _audioFrame / rate) * (1L << (bytes * 8 - 3)));
                if (bytes == 1)
                {
                    sample += 128; // 8-bit PCM is unsigned
                }
                for (int b = 0; b < channels * bytes; b++)
                {
                    audio[frame * channels * bytes + b] = (byte)(sample >> (8 * (b % bytes)));
                }
            }
            var result = new MeasureResult();
            result.Set("audiodata", audio);
            holder.AudioDataIncoming(result);
        }

        private static double Number(KeyValueString point, string key)
        {
            return Convert.ToDouble(Receiver.Value(point, key), CultureInfo.InvariantCulture);
        }
    }
}
