using System;
using System.Security.AccessControl;

using System.Windows;
using System.Windows.Controls;
using TrueCredit.Client.Framework;
using TrueCredit.Client.Controls;

namespace DFScan
{
    public abstract class DFScanBase : UserControl
    {
        protected bool _spectrumControlInitialized;
        protected Image _closeBtn;//关闭按钮
        protected TextBlock _headerInfo;

        #region Properties
        private bool _active;
        /// <summary>
        /// 活动状态
        /// </summary>
        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
                _closeBtn.Visibility = value ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
        }

        private double _frequency;

        public double Frequency
        {
            get
            {
                return _frequency;
            }
            set
            {
                _frequency = value;
                DFScanItem.Frequency = value;
                this._headerInfo.Text = String.Format("{0}MHz@{1}kHz", Frequency, Bandwidth);
            }
        }

        private float _bandwith;

        public float Bandwidth
        {
            get
            {
                return _bandwith;
            }
            set
            {
                _bandwith = value;
                DFScanItem.Bandwidth = value;
                this._headerInfo.Text = String.Format("{0}MHz@{1}kHz", Frequency, Bandwidth);
            }
        }

        /// <summary>
        /// 扫描运行状态
        /// </summary>
        public bool Running { get; set; }

        /// <summary>
        /// 最大概率方位
        /// </summary>
        public double MaxBeraing { get; set; }

        /// <summary>
        /// 频谱数据
        /// </summary>
        public float[] Spectrum { get; set; }

        /// <summary>
        /// 溢出数据
        /// </summary>
        public bool Overflow { get; set; }

        public double PrevFrequency { get; set; }
        
        public MeasureResult Result { get; set; }
        
        public bool ShwoAsDBM{ get; set; }
        
        public string Status{ get; set; }

        /// <summary>
        /// 更新间隙
        /// </summary>
        public DateTime LastUpdate;

        public DFScanItem DFScanItem;
        #endregion //Proeprties

        #region Internal Events
        public event EventHandler<CardClose> OnCardClose;
        protected void onCardClose(DFScanItem item)
        {
            if (OnCardClose != null)
                OnCardClose(this, new CardClose(item));
        }
        #endregion //Internal Events

        #region Public Methods
        /// <summary>
        /// 开始测量
        /// </summary>
        public abstract void Start();
        /// <summary>
        /// 停止测量
        /// </summary>
        public abstract void Stop();
        /// <summary>
        /// 重绘
        /// </summary>
        public abstract void ReDraw();
        /// <summary>
        /// 设置频谱数据
        /// </summary>
        /// <param name="spectrum"></param>
        /// <param name="overflow"></param>
        /// <param name="frequency"></param>
        /// <param name="_prevFrequency"></param>
        public abstract void SetSpectrumData(float[] spectrum, bool overflow, double frequency, double _prevFrequency);

        protected string _unit = FrameworkCore.MeasurementUnit.ToString();//单位
        /// <summary>
        /// 设置其他信息
        /// </summary>
        /// <param name="mr"></param>
        /// <param name="shwoAsDBM"></param>
        public abstract void SetOtherInfo(MeasureResult mr, bool shwoAsDBM);
        /// <summary>
        /// 加载设置
        /// </summary>
        public abstract void LoadSettings(string value);
        /// <summary>
        /// 保存设置
        /// </summary>
        /// <returns></returns>
        public abstract string SaveSettings();

        public abstract void RemoveSettings(string name);

        public bool ShowExternalMap { get; set; }

        public abstract void Checked();

        public abstract void UnChecked();

        /// <summary>
        /// 设置静态数据
        /// </summary>
        /// <param name="spectrum"></param>
        /// <param name="overflow"></param>
        /// <param name="mr"></param>
        /// <param name="shwoAsDBM"></param>
        /// <param name="sts"></param>
        public void SetStaticData(float[] spectrum, bool overflow, MeasureResult mr, bool shwoAsDBM, string sts)
        {
            if (spectrum == null || mr == null)
                return;

            SetSpectrumData(spectrum, overflow, Frequency, PrevFrequency);
            SetOtherInfo(mr, shwoAsDBM);

            ReDraw();
        }

        #endregion
    }

    public class CardClose : EventArgs
    {
        public DFScanItem Item { get; set; }

        public CardClose(DFScanItem ite)
        {
            Item = ite;
        }
    }
}
