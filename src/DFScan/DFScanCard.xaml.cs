using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using TrueCredit.Client.Controls;
using TrueCredit.Client.Framework;

namespace DFScan
{
	/// <summary>
	/// Interaction logic for DFScanCard.xaml
	/// </summary>
    public partial class DFScanCard : DFScanBase, IDisposable
	{
        private bool _disposed = false;        

        #region Constructors
        public DFScanCard(double frequency, float bandwith, DFScanItem item)
		{
			this.InitializeComponent();
            this._closeBtn = this._btnClose;
            this._headerInfo = this._freqBandwithInfo;
            this.DFScanItem = item;
            this.Frequency = frequency;
            this.Bandwidth = bandwith;

            this._spectrumChart.AmplitudeAxisRange = new AxisRange<double>(-20, 65);
		}
        #endregion //Constructors

        #region Public Methods
        public override void Start()
        {
            this.Running = true;
            this._spectrumChart.Start();
        }

        public override void Stop()
        {
            this.Running = false;
            this._spectrumChart.Stop();
        }

        public override void ReDraw()
        {
            this._spectrumChart.Redraw();
        }

        public override void SetSpectrumData(float[] spectrum, bool overflow, double frequency, double _prevFrequency)
        {
            this.Spectrum = spectrum;
            this.Overflow = overflow;
            this.PrevFrequency = _prevFrequency;

            if (!this._spectrumControlInitialized)
            {
                this._azimuthGauge.ShowAngle = true;
                this._spectrumChart.AmplitudeAxisUnit = FrameworkCore.MeasurementUnit;

                int numSamples = ParamTags.GetSpectrumPoints(Bandwidth);
                this._spectrumChart.FrequencySpan = new FrequencySpan(this.Frequency, this.Bandwidth, numSamples);
                this._spectrumControlInitialized = true;
            }

            if (frequency != _prevFrequency)
            {
                this._lbProbabilityAzimuth.Content = frequency.ToString("F2") + "MHz";
                int dwelltime = DFScanItem.ParamsProperty.GetValue<int>("dwelltime");
                this._azimuthGauge.Reset();
                this._azimuthGauge.DiskSpan = new int[] { dwelltime, 1 };

            }
            this._spectrumChart.SetData(spectrum, overflow);
            this.MaxBeraing = _azimuthGauge.MaxBeraing;
            this.LastUpdate = DateTime.Now;
        }

        public override void SetOtherInfo(MeasureResult mr, bool shwoAsDBM)
        {
            Result = mr;
            ShwoAsDBM = shwoAsDBM;

            string messageInfo = string.Empty;

            float bearing = -1;
            float quality = 0;
            float level = 0;
            float att = 0;
            float compass = -1;

            if (mr.ContainsKey("att"))
            {
                att = mr.Get<Single>("att");
                DFScanItem.Att =att;
            }

            if (mr.ContainsKey("level"))
            {
                level = mr.Get<Single>("level");
                if (shwoAsDBM)
                    level = ValueConvertHelper.dBuV_dBm(level);

                this._pgLevel.Value = level;
                this._lbLevel.Text = level.ToString("f2") + _unit;
                DFScanItem.Level = level;
                _slLevel.Value = DFScanItem.ParamsProperty.GetValue<double>("threshold");

                messageInfo += "  电平:" + level.ToString();
            }

            if (mr.ContainsKey("compass"))
            {
                compass = mr.Get<Single>("compass");
            }
            if (mr.ContainsKey("azimuth"))
            {
                var orginalBearing = mr.Get<Single>("azimuth");
                if (orginalBearing == -1)
                {
                    if (compass == -1)
                    {
                        bearing = orginalBearing;
                        this._lbAzimuth.Content = "实时:NA\r\n电平小于门限";
                    }
                    else
                    {
                        bearing = (compass + orginalBearing) % 360;
                        this._lbAzimuth.Content = "罗盘:" + compass.ToString("f2") + "°\r\n电平小于门限";
                    }

                    this._azimuthGauge.SetData(new float[] { -1 });
                    this._pgLevel.Foreground = new SolidColorBrush(Colors.LightPink);
                    this._pgQuality.Foreground = new SolidColorBrush(Colors.LightPink);
                }
                else
                {
                    if (compass == -1)
                    {
                        bearing = orginalBearing;
                        this._lbAzimuth.Content = "实时:\r\n" + bearing.ToString("f2") + "°";
                    }
                    else
                    {
                        bearing = (compass + orginalBearing) % 360;
                        this._lbAzimuth.Content = "罗盘:" + compass.ToString("f2") + "°\r\n实时:"
                            + orginalBearing.ToString("f2") + "°\r\n真北:" + bearing.ToString("f2") + "°";
                    }

                    this._azimuthGauge.SetData(new float[] { bearing });
                    this.DFScanItem.Azimuth = _azimuthGauge.MaxBeraing;
                    this._pgLevel.Foreground = new SolidColorBrush(Colors.LimeGreen);
                    this._pgQuality.Foreground = new SolidColorBrush(Colors.LimeGreen);
                }
            }

            if (mr.ContainsKey("quality"))
            {
                quality = mr.Get<Single>("quality");
                this._pgQuality.Value = quality;
                this._lbQuality.Text = quality.ToString("f2") + "%";

                messageInfo += "  质量:" + quality.ToString("f2") + "%";
                DFScanItem.Quality = quality;
            }

            if (mr.ContainsKey("att"))
            {
                messageInfo += "  衰减:" + mr.Get<Single>("att");
            }

            this._messageInfo.Text = string.Format("{0}", messageInfo);
            this._infoList.Text = messageInfo;
        }

        public override void LoadSettings(string value)
        {
            this._spectrumChart.LoadSettings(value, null);
        }

        public override string SaveSettings()
        {
            return this._spectrumChart.SaveSettings(null);
        }
        /// <summary>
        /// 移除设置
        /// </summary>
        /// <param name="name"></param>
        public override void RemoveSettings(string name)
        {
            XmlPropertyBag.RemoveNode(name);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~DFScanCard()
        {
            this.Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                this._spectrumChart = null;

                this._disposed = true;
            }
        }
        private void _btnClose_Click(object sender, MouseButtonEventArgs e)
        {
            onCardClose(DFScanItem);
        }

        public override void Checked()
        {
            this._border.BorderBrush = new SolidColorBrush(Color.FromRgb(0x6a, 0xd8, 0xff));
            this._border.BorderThickness = new Thickness(3);
        }

        public override void UnChecked()
        {
            this._border.BorderBrush = Brushes.Black;
            this._border.BorderThickness = new Thickness(1);
        }

        #endregion //Public Methods
	}
}
