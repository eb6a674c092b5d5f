using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Xml.Linq;
using System.ComponentModel;
using TrueCredit.Client.Controls;
using TrueCredit.Client.Framework;
using System.IO;

using System.Net.NetworkInformation;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq.Expressions;

namespace DFScan
{
    public partial class DFScanItem : INotifyPropertyChanged
    {
        public static T DeepCopy<T>(T obj)
        {
            object retval;
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, obj);
                ms.Seek(0, SeekOrigin.Begin);
                retval = bf.Deserialize(ms);
                ms.Close();
            }

            return (T)retval;
        }

        public DFScanItem(PropertyTable pt = null)
        {
            if (pt != null)
            {
                this.ParamsProperty = new PropertyTable();
                foreach (PropertyItem item in pt.Items)
                {
                    this.ParamsProperty.AddItem(DeepCopy<PropertyItem>(item));
                }
                return;
            }
            else
            {
                this.ParamsProperty = new PropertyTable();

                string cfg = "dfantenna=有源,polarize=垂直极化,frequency=95.5,bandwidth=200," + "demodulation=FM,squelch=0,attenuation=自动," + "dfmode=常发信号,rfworkmode=常规模式,threshold=0,spectrum=True,dwelltime=2,holdtime=1";
                string[] ps = cfg.Split(',');
                foreach (string oneParam in ps)
                {
                    string[] kvp = oneParam.Split('=');
                    PropertyItem newParam = new PropertyItem();
                    newParam.Name = kvp[0];
                    newParam.Value = kvp[1];
                    newParam.Description = kvp[0];
                    newParam.Type = PropertyItemType.EditBox;
                    newParam.ValueTypeName = "String";
                    newParam.Category = "测量参数";
                    this.ParamsProperty.AddItem(newParam);
                }
               
            }
        }
        #region INotifyPropertyChanged
        /// <summary>
        /// 数据改变事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 属性改变
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyname"></param>
        public void OnPropertyChanged<T>(Expression<Func<T>> propertyname)
        {
            if (this.PropertyChanged != null)
            {
                MemberExpression memberExpression = propertyname.Body as MemberExpression;
                if (memberExpression != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(memberExpression.Member.Name));
                }

            }

        }
        #endregion
        #region Private Members
        private int _index;
        private double _frequency;
        private float _bandWidth;
        private float _att;
        private float _level;
        private float _azimuth;
        private float _quality;

        private PropertyTable _paramsProperty;
        #endregion //Private Members

        #region Public Properties
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                this._index = value;
                OnPropertyChanged(() => this.Index);
            }
        }

        public double Frequency
        {
            get
            {
                return _frequency;
            }
            set
            {
                this._frequency = value;
                OnPropertyChanged(() => this.Frequency);
            }
        }

        public float Bandwidth
        {
            get
            {
                return this._bandWidth;
            }
            set
            {
                this._bandWidth = value;
                OnPropertyChanged(() => this.Bandwidth);
            }
        }

        public float Att
        {
            get
            {
                return this._att;
            }
            set
            {
                this._att = value;
                OnPropertyChanged(() => this.Att);
            }
        }

        public float Level
        {
            set
            {
                _level = value;
                OnPropertyChanged(() => this.Level);
            }
            get
            {   return _level; }
        }

        public float Azimuth
        {
            set
            {
             _azimuth = value;
             OnPropertyChanged(() => this.Azimuth);
            }
            get
            {   return  _azimuth;  }
        }

        public float Quality
        {
            get
            {
                return this._quality;
            }
            set
            {
                this._quality = value;
                OnPropertyChanged(() => this.Quality);
            }
        }

        public PropertyTable ParamsProperty
        {
            get
            {
                return this._paramsProperty;
            }
            set
            {
                this._paramsProperty = value;
                this.OnPropertyChanged(() => this.ParamsProperty);
            }
        }
        #endregion //Public Properties

        #region for user
        public XElement SerializeMscanItem()
        {
            XElement item = new XElement("DFScan",
            new XAttribute("Frequency", Frequency),
            new XAttribute("Params", ParamsProperty.MakeScpiString("测量参数")));
            return item;
        }

        public void RestoreMscanItemParams(string inputParams)
        {
            KeyValueString s = new KeyValueString(inputParams);
            foreach (var item in s.Items)
            {
                PropertyItem i = this.ParamsProperty.GetItemByName(item.Key);
                string newValueString = item.Value;
                if (!string.IsNullOrEmpty(newValueString) && i != null)
                {
                    object oldValue = i.Value;
                    if (i.Value is string)
                    {
                        i.Value = newValueString;
                    }
                    else if (i.Value is float)
                    {
                        i.Value = Convert.ToSingle(newValueString);
                    }
                    else if (i.Value is double)
                    {
                        i.Value = Convert.ToDouble(newValueString);
                    }
                    else if (i.Value is short)
                    {
                        i.Value = Convert.ToInt16(newValueString);
                    }
                    else if (i.Value is int)
                    {
                        i.Value = Convert.ToInt32(newValueString);
                    }
                    else if (i.Value is bool)
                    {
                        i.Value = Convert.ToBoolean(newValueString);
                    }
                }
            }
        }
        #endregion
    }   
}
