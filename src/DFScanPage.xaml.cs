/*
 * Shows one scanned frequency's direction-finding result as a WPF card, with a spectrum chart and
 * waterfall, an azimuth gauge, and level and quality bars. The constructor fixes the chart's
 * amplitude range. SetSpectrumData configures the chart and gauge once on its first call, then
 * feeds each spectrum frame to the chart. SetOtherInfo turns a MeasureResult into level, azimuth,
 * quality and attenuation readouts and writes them back to the shared DFScanItem. Start and Stop
 * switch Running and the chart together, and Checked and UnChecked swap the border between a
 * highlight and a plain style.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using TrueCredit.Client.Controls;
using TrueCredit.Client.Framework;

namespace DFScan
{
    /// <summary>
    /// DFScanPage.xaml 的交互逻辑
    /// </summary>
    public partial class DFScanPage : DFScanBase, IDisposable
    {
        private bool _disposed;

        public DFScanPage(double frequency, float bandwith, DFScanItem item)
        {
            InitializeComponent();

            _closeBtn = this._btnClose;
            _headerInfo = this._freqBandwithInfo;

            DFScanItem = item;

            this.Frequency = frequency;
            this.Bandwidth = bandwith;
            // The amplitude axis is fixed at -20 to 65 in the chart's unit and is not changed by
            // later data.
            _spectrumChart.AmplitudeAxisRange = new AxisRange<double>(-20, 65);
            _spectrumChart.ShowWaterfall = true;
        }

        public override void Start()
        {
            Running = true;
            _spectrumChart.Start();
        }

        public override void Stop()
        {
            Running = false;
            _spectrumChart.Stop();
        }

        public override void ReDraw()
        {
            _spectrumChart.Redraw();
        }

        public override void SetSpectrumData(float[] spectrum, bool overflow, double frequency, double _prevFrequency)
        {
            Spectrum = spectrum;
            Overflow = overflow;
            PrevFrequency = _prevFrequency;

            // One-time setup on the first frame: the chart's frequency span is built from the
            // Frequency and Bandwidth held at that call, with the point count derived from the
            // bandwidth.
            if (!_spectrumControlInitialized)
            {
                this._azimuthGauge.ShowAngle = true;

                _spectrumChart.AmplitudeAxisUnit = FrameworkCore.MeasurementUnit;
                int spectrumPoints = ParamTags.GetSpectrumPoints(Bandwidth);
                _spectrumChart.FrequencySpan = new FrequencySpan(this.Frequency, this.Bandwidth, spectrumPoints);

                _spectrumControlInitialized = true;
            }

            // This is an exact double comparison. Only a change of frequency relabels the card and
            // resets the gauge, so bearings gathered at the previous frequency are not carried
            // into the new one.
            if (frequency != _prevFrequency)
            {
                // For example, 101.7 gives "101.70MHz".
                _lbProbabilityAzimuth.Content = frequency.ToString("F2") + "MHz";

                var dwelltime = this.DFScanItem.ParamsProperty.GetValue<int>("dwelltime");
                _azimuthGauge.Reset();
                // The disk span is taken from the item's dwelltime parameter each time the
                // frequency changes.
                _azimuthGauge.DiskSpan = new int[] { dwelltime, 1 };
            }

            _spectrumChart.SetData(spectrum, overflow);

            // Copied after the chart update so MaxBeraing reflects the gauge as it stands after
            // this frame.
            MaxBeraing = _azimuthGauge.MaxBeraing;

            LastUpdate = DateTime.Now;
        }

        /// <summary>
        /// Each key in mr is optional, and a missing key leaves that readout as it was. Azimuth and
        /// compass start at -1, which this method treats as "no value".
        /// </summary>
        public override void SetOtherInfo(MeasureResult mr, bool shwoAsDBM)
        {
            this.Result = mr;
            this.ShwoAsDBM = shwoAsDBM;

            string displayTxt = string.Empty;

            float fazimuth = -1;
            float fquality = 0;
            float flevel = 0;
            float fatt = 0;
            float fCompass = -1;

            if (mr.ContainsKey("att"))
            {
                fatt = mr.Get<float>("att");
                DFScanItem.Att = fatt;
            }

            if (mr.ContainsKey("level"))
            {
                flevel = mr.Get<float>("level");

                // The reading arrives in dBuV and is converted only when dBm display is requested.
                // The converted value is the one shown and stored in DFScanItem.Level.
                if (shwoAsDBM)
                {
                    flevel = ValueConvertHelper.dBuV_dBm(flevel);
                }

                _pgLevel.Value = flevel;
                _lbLevel.Text = flevel.ToString("f2") + _unit;
                DFScanItem.Level = flevel;

                // The threshold slider is re-synced from the item's threshold parameter on every
                // level update.
                _slLevel.Value = DFScanItem.ParamsProperty.GetValue<double>("threshold");

                displayTxt += "  电平:" + flevel;
            }

            if (mr.ContainsKey("compass"))
            {
                fCompass = mr.Get<float>("compass");
            }

            if (mr.ContainsKey("azimuth"))
            {
                float fazi = mr.Get<float>("azimuth");

                // An azimuth of -1 is shown as the level being below threshold: the gauge receives
                // -1 and both bars turn pink.
                if (fazi == -1)
                {
                    if (fCompass == -1)
                    {
                        fazimuth = fazi;
                        _lbAzimuth.Content = "实时:NA\r\n电平小于门限";
                    }
                    else
                    {
                        fazimuth = (fCompass + fazi) % 360;
                        _lbAzimuth.Content = "罗盘:" + fCompass.ToString("f2") + "°\r\n电平小于门限";
                    }

                    _azimuthGauge.SetData(new float[] { -1 });

                    _pgLevel.Foreground = new SolidColorBrush(Colors.LightPink);
                    _pgQuality.Foreground = new SolidColorBrush(Colors.LightPink);
                }
                else
                {
                    if (fCompass == -1)
                    {
                        fazimuth = fazi;
                        _lbAzimuth.Content = "实时:" + "\r\n" + fazimuth.ToString("f2") + "°";
                    }
                    else
                    {
                        // The compass heading is added to the relative bearing and wrapped, so
                        // compass 350 and bearing 20 give (350+20)%360 = 10°.
                        fazimuth = (fCompass + fazi) % 360;
                        _lbAzimuth.Content = "罗盘:" + fCompass.ToString("f2") + "°\r\n实时:" + fazi.ToString("f2") + "°\r\n真北:" + fazimuth.ToString("f2") + "°";
                    }

                    _azimuthGauge.SetData(new float[] { fazimuth });
                    // The item stores the gauge's maximum bearing rather than this instant value.
                    DFScanItem.Azimuth = _azimuthGauge.MaxBeraing;

                    _pgLevel.Foreground = new SolidColorBrush(Colors.LimeGreen);
                    _pgQuality.Foreground = new SolidColorBrush(Colors.LimeGreen);
                }
            }

            if (mr.ContainsKey("quality"))
            {
                fquality = mr.Get<float>("quality");

                _pgQuality.Value = fquality;
                _lbQuality.Text = fquality.ToString("f2") + "%";

                displayTxt += "  质量:" + fquality.ToString("f2") + "%";
                DFScanItem.Quality = fquality;
            }

            if (mr.ContainsKey("att"))
            {
                displayTxt += "  衰减:" + mr.Get<float>("att");
            }

            // The summary is built in the order level, quality, attenuation. For example, level
            // 35.5, quality 80 and att 10 give "  电平:35.5  质量:80.00%  衰减:10", and the same text
            // goes to both targets.
            _messageInfo.Text = string.Format("{0}", displayTxt);

            _infoList.Text = displayTxt;
        }

        public override void LoadSettings(string value)
        {
            _spectrumChart.LoadSettings(value);
        }

        public override string SaveSettings()
        {
            return _spectrumChart.SaveSettings();
        }

        public override void RemoveSettings(string name)
        {
            // Unlike load and save, removal works on the XmlPropertyBag node by name and does not
            // go through the chart.
            XmlPropertyBag.RemoveNode(name);
        }

        // Public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already run, so the finalizer is suppressed.
            GC.SuppressFinalize(this);
        }

        // Protected implementation of Dispose pattern.
        ~DFScanPage()
        {
            // The finalizer path runs the same body as Dispose(true), because the bool is not
            // inspected.
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated calls no-ops. The only release step is dropping the chart
            // reference.
            if (!_disposed)
            {
                _spectrumChart = null;

                _disposed = true;
            }
        }

        private void _btnClose_Click(object sender, MouseButtonEventArgs e)
        {
            // Closing passes this card's own item, so the handler knows which scan point to
            // remove.
            onCardClose(DFScanItem);
        }

        public override void Checked()
        {
            // A 3-pixel coloured border marks the selected card, and UnChecked restores a 1-pixel
            // black one.
            this._border.BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(106, 216, 255));
            this._border.BorderThickness = new Thickness(3);
        }

        public override void UnChecked()
        {
            this._border.BorderBrush = System.Windows.Media.Brushes.Black;
            this._border.BorderThickness = new Thickness(1);
        }
    }
}
