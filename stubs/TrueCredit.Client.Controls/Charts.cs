// Plain stand-in for the maker's chart controls (a renderer, not rebuilt): the charts keep what
// the cards set and hand them, and the bearing disk counts the bearings it is given.
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using TrueCredit.Client.Framework;

namespace TrueCredit.Client.Controls
{
    public enum InstantDrawingStyle
    {
        PeakMaxAvgVavg,
    }

    public class AxisRange<T>
    {
        public AxisRange(T minimum, T maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public T Minimum { get; private set; }
        public T Maximum { get; private set; }
    }

    public class FrequencySpan
    {
        public FrequencySpan(double centerFrequency, float bandwidth, int points)
        {
            CenterFrequency = centerFrequency;
            Bandwidth = bandwidth;
            Points = points;
        }

        public double CenterFrequency { get; private set; }
        public float Bandwidth { get; private set; }
        public int Points { get; private set; }
    }

    public class SpectrumChart : Control
    {
        public AxisRange<double> AmplitudeAxisRange { get; set; }
        public FrameworkCore.AmplitudeUnit AmplitudeAxisUnit { get; set; }
        public FrequencySpan FrequencySpan { get; set; }
        public bool ShowWaterfall { get; set; }
        public bool Running { get; private set; }
        public float[] Data { get; private set; }
        public bool Overflow { get; private set; }

        public void Start()
        {
            Running = true;
        }

        public void Stop()
        {
            Running = false;
        }

        public void SetData(float[] data, bool overflow)
        {
            Data = data;
            Overflow = overflow;
        }

        public void Redraw()
        {
            InvalidateVisual();
        }

        /// <summary>The settings that SaveSettings wrote: the amplitude axis range, as "minimum,maximum".</summary>
        public void LoadSettings(string settings, string name = null)
        {
            if (!string.IsNullOrEmpty(settings))
            {
                double[] range = settings.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                AmplitudeAxisRange = new AxisRange<double>(range[0], range[1]);
            }
        }

        public string SaveSettings(string name = null)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", AmplitudeAxisRange.Minimum, AmplitudeAxisRange.Maximum);
        }
    }

    public class GeneralSpectrum : SpectrumChart
    {
        public InstantDrawingStyle InstantDrawingStyle { get; set; }
        public bool SimpleMode { get; set; }
        public bool ShowPeakMaker { get; set; }
        public bool AutoScaleYAxis { get; set; }
        public bool AllowZoom { get; set; }
    }

    /// <summary>A disk of bearings: it counts, in whole degrees, the bearings it is given since Reset.</summary>
    public class DiskChart : Control
    {
        private readonly int[] _counts = new int[360];

        public bool ShowAngle { get; set; }
        public int[] DiskSpan { get; set; }
        public double RelTimeAngleFontSize { get; set; }

        /// <summary>The bearing seen most often since Reset, or -1 when none was seen.</summary>
        public float MaxBeraing
        {
            get
            {
                int most = Array.IndexOf(_counts, _counts.Max());
                return _counts[most] == 0 ? -1 : most;
            }
        }

        public void Reset()
        {
            Array.Clear(_counts, 0, _counts.Length);
        }

        public void SetData(float[] bearings)
        {
            foreach (float bearing in bearings.Where(b => b >= 0))
            {
                _counts[(int)bearing % 360]++;
            }
            InvalidateVisual();
        }
    }
}
