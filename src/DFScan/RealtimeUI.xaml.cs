/*
 * Hosts the interface for the frequency-list direction-finding scan. Each list entry (DFScanItem)
 * gets three parallel views, a card, a page and an entry, kept in three collections that stay
 * index-aligned with each other and with _itemList. Notify drives the lifecycle: Loaded restores
 * the list from a cache file, SetInputParams takes the base property table, Start and Stop lock or
 * unlock the views and open or close per-entry audio recorders, and Closed writes the cache back.
 * ShowData routes each result to the view whose frequency matches, throttled by Fps, and forwards
 * bearings to the map module.
 */
using DevExpress.Xpf.Editors.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using TrueCredit.Client.Controls;
using TrueCredit.Client.Framework;
using DevExpress.Xpf.LayoutControl;


namespace DFScan
{
    /// <summary>
    /// Interaction logic for RealtimeUI.xaml
    /// </summary>
    public partial class RealtimeUI : UserControl, IDataPresenter
    {
        string _unit = FrameworkCore.MeasurementUnit.ToString();
        Stopwatch _mapWatch = new Stopwatch();
        /// <summary>
        /// Device id string received with Loaded; it is copied into map results as idstring.
        /// </summary>
        private string _deviceIDStr = string.Empty;

        PropertyTable _pt;
        private bool _showExternalMap = false;
        /// <summary>
        /// True when the global measurement unit is dBm at Loaded time; passed to the active view
        /// with each result's other info.
        /// </summary>
        private bool _shwoAsDBM = false;
        /// <summary>
        /// Frequency of the most recent result. Start resets it to NaN, and NaN compares unequal to
        /// everything, so the first frequency always selects a view. ShowData also uses it to find
        /// the entry whose recorder receives audio frames.
        /// </summary>
        private double _prevFrequency;
        private int _time;
        readonly RealtimeModule _module;

        /// <summary>
        /// One DFScanItem per list entry, bound to _freqList and shared with the module on Loaded.
        /// Only AddNewCard appends to it, so its order matches _dfscanCardList.
        /// </summary>
        ObservableCollection<DFScanItem> _itemList = new ObservableCollection<DFScanItem>();
        /// <summary>
        /// Audio recorders created on Start when SaveAudio is set, one per card in card order, so
        /// index i belongs to _itemList[i].
        /// </summary>
        List<SaveAudioData> _audioList = new List<SaveAudioData>();
        /// <summary>
        /// Selects which view set is shown and fed with data; only _barType_EditValueChanged
        /// changes it.
        /// </summary>
        private Arrangement _arrangement = Arrangement.Card; 

        protected Stopwatch _refreshStopwatch = new Stopwatch();
        /// <summary>
        /// Card, page and entry views. Every place here that adds or removes an entry does so in
        /// all three lists together, so index i refers to the same entry in each. Start, Stop,
        /// delete-all and switchScan rely on that.
        /// </summary>
        public ObservableCollection<DFScanBase> _dfscanCardList = new ObservableCollection<DFScanBase>();
        public ObservableCollection<DFScanBase> _dfscanPageList = new ObservableCollection<DFScanBase>();
        public ObservableCollection<DFScanBase> _dfscanEntryList = new ObservableCollection<DFScanBase>();
        /// <summary>
        /// View currently receiving spectrum data. ShowData picks it by frequency, and it is
        /// re-resolved when the arrangement changes.
        /// </summary>
        private DFScanBase _nowMScan = null;

        /// <summary>
        /// Minimum milliseconds between refreshes, derived from Fps.
        /// </summary>
        protected int _intervalTime;
        protected int _fps;

        /// <summary>
        /// _freqList is bound before anything is loaded. The add button only reveals the frequency
        /// input box; the entry is created once a frequency is submitted.
        /// </summary>
        public RealtimeUI(RealtimeModule module)
        {
            this.InitializeComponent();
            _freqList.ItemsSource = _itemList;
            _module = module;
            _btnAddNew.ItemClick += (o, e) =>
            {
                addNewItem();
            };
        }

        /// <summary>
        /// Dispatches host notifications by tag; an unknown tag is only logged as an error.
        /// </summary>
        public void Notify(string notifyTag, object param)
        {
            switch (notifyTag)
            {
                // param is an object array used as an out slot: the toolbar goes into element 0
                // and is detached from _rootGrid so the caller can place it elsewhere.
                case "GetToolbar":
                    (param as object[])[0] = _toolbar;
                    if (_rootGrid.Children.Contains(_toolbar))
                    {
                        _rootGrid.Children.Remove(_toolbar);
                    }
                    break;
                case "Start":
                    // Sets the refresh rate to 12 per second (83 ms apart) and disables the
                    // arrangement selector so the view sets cannot be switched while measuring.
                    this.Fps = 12;
                    _barType.IsEnabled = false;

                    // One folder per start minute below the audio data directory; each entry's
                    // file name in it also carries a timestamp and a GUID.
                    string audioPath = FilePathNames.AudioDataDirectory + "\\DFScan\\" + DateTime.Now.ToString("yyyyMMdd-HH.mm");
                    _audioList.Clear();
                    _prevFrequency = double.NaN;
                    // Activates each entry's three views and makes their parameters read-only. The
                    // page and entry lists are indexed by the card list's count, which relies on
                    // all three having equal length.
                    for (int i = 0; i < _dfscanCardList.Count; i++)
                    {
                        _dfscanCardList[i].Active = true;
                        _dfscanCardList[i].DFScanItem.ParamsProperty.SetItemsReadonly(null, true);
                        _dfscanPageList[i].Active = true;
                        _dfscanPageList[i].DFScanItem.ParamsProperty.SetItemsReadonly(null, true);
                        _dfscanEntryList[i].Active = true;
                        _dfscanEntryList[i].DFScanItem.ParamsProperty.SetItemsReadonly(null, true);
                        // Recorders are added in card order, so _audioList[i] pairs with card i
                        // and with _itemList[i] in ShowData.
                        if (_module.SaveAudio)
                        {
                            string audioFileName = MakeAudioFileName(audioPath
                                , _dfscanCardList[i].Frequency.ToString()
                                , _dfscanCardList[i].Bandwidth.ToString()
                                , _dfscanCardList[i].DFScanItem.ParamsProperty.GetValue<string>("demodulation"));
                            // The format comes from the base table's audioformat; sample rate, bit
                            // depth and channel count come from the module.
                            _audioList.Add(new SaveAudioData(_pt.GetValue<string>("audioformat"),_module.audioRate,_module.audioBit,_module.audioChannels, audioFileName));
                        }

                    }
                    // Adding and clearing entries are disabled while measuring, which keeps the
                    // view lists and _audioList aligned.
                    _btnAddNew.IsEnabled = false;
                    _btnAllDelete.IsEnabled = false;
                    // Stop only pauses this stopwatch and nothing resets it, so its elapsed time
                    // accumulates across runs.
                    _mapWatch.Start();
                    _freqBorder.Visibility = Visibility.Hidden;
                    break;
                case "Stop":
                    _barType.IsEnabled = true;
                    // Reverses Start: each view is deactivated and its parameters unlocked. With
                    // SaveAudio set, each recorder is stopped at the same index it was created at.
                    for (int i = 0; i < _dfscanCardList.Count; i++)
                    {
                        _dfscanCardList[i].Active = false;
                        _dfscanCardList[i].DFScanItem.ParamsProperty.SetItemsReadonly(null, false);
                        _dfscanPageList[i].Active = false;
                        _dfscanPageList[i].DFScanItem.ParamsProperty.SetItemsReadonly(null, false);
                        _dfscanEntryList[i].Active = false;
                        _dfscanEntryList[i].DFScanItem.ParamsProperty.SetItemsReadonly(null, false);
                        if (_module.SaveAudio)
                        {
                            _audioList[i].Stop();
                        }
                    }
                    _btnAddNew.IsEnabled = true;
                    _btnAllDelete.IsEnabled = true;
                    _mapWatch.Stop();
                    break;
                case "SetInputParams":
                    // Keeps the base property table, which later supplies bandwidth, audioformat
                    // and the audio flags and is passed to each new DFScanItem.
                    _pt = param as PropertyTable;
                    List<string> audioFormats = new List<string>() { "PCM", "MP3" };
                    _barEditAudioFormatSource.ItemsSource = null;
                    _barEditAudioFormatSource.ItemsSource = audioFormats;
                    // The three arrangement names. _barType_EditValueChanged maps the second to
                    // Page, the third to Entry and anything else to Card.
                    List<string> arrs = new List<string>() { "卡片", "分页", "条目" };
                    _barTypeSource.ItemsSource = arrs;


                    string format = _pt.GetValue<string>("audioformat");
                    _showExternalMap = _pt.GetValue<bool>("ShowExternalMap");
                    _barEditAudioFormat.EditValue = format;
                    break;
                case "Closed":
                    // On close the list is written to a fixed cache file in the scan file folder,
                    // and Loaded reads that file back.
                    string cachePath = Path.Combine(TrueCredit.Client.Framework.FilePathNames.MScanFilePath, "DFScanListCache.dat");
                    saveDFScanList(cachePath, "频率表扫描列表缓存");
                    break;

                case "Loaded":
                    // param carries the device id string.
                    _deviceIDStr = param as string;

                    if (FrameworkCore.MeasurementUnit == FrameworkCore.AmplitudeUnit.dBm)
                    {
                        _shwoAsDBM = true;
                    }

                    string listPath = Path.Combine(TrueCredit.Client.Framework.FilePathNames.MScanFilePath, "DFScanListCache.dat");
                    // loadDFScanList swallows errors, so a missing cache file just leaves the list
                    // empty.
                    loadDFScanList(listPath);
                    // Gives the module the same collection instance, so later additions and
                    // removals are visible there.
                    _module._itemList = _itemList;
                    break;
                case "InputParamsAltered":
                    // The sender's Tag holds the DFScanItem Index set when the entry was created
                    // or loaded; UpdateParam uses it to find the matching view in each set.
                    PropertyTable senderPt = param as PropertyTable;
                    UpdateParam(Convert.ToInt32(senderPt.Tag), _dfscanCardList);
                    UpdateParam(Convert.ToInt32(senderPt.Tag), _dfscanPageList);
                    UpdateParam(Convert.ToInt32(senderPt.Tag), _dfscanEntryList);
                    break;

                case "ShowExternalMap":
                    _showExternalMap = Convert.ToBoolean(param);
                    break;

                default:
                    LogHelper.Error("内部错误：无效的通知命令。");
                    break;
            }
        }


        /// <summary>
        /// Handles one measurement result and always returns true. An audio frame is consumed and
        /// returns early. Any other result may switch the active view, feed it spectrum and other
        /// info at most once per refresh interval, and update the map.
        /// </summary>
        public bool ShowData(object data)
        {
            MeasureResult result = data as MeasureResult;
            if (result.ContainsKey("audiodata"))
            {
                byte[] byteAudio = result.Get<byte[]>("audiodata");
                if (_module.SaveAudio)
                {
                    // The frame belongs to the entry whose frequency equals the last result's
                    // frequency; its index in _itemList is also its recorder's index in
                    // _audioList. If no entry matches, the frame is dropped.
                    for (int i = 0; i < _itemList.Count; i++)
                    {
                        if (_itemList[i].Frequency == _prevFrequency)
                        {
                            _audioList[i].ComitData(byteAudio);
                            break;
                        }
                    }
                }
                return true;
            }

            bool overflow = false;
            // Both stay 0 when the result has no frequency, and bandwidth then goes to the map as
            // 0.
            float bandwidth = 0;
            double frequency = 0;
            if (result.ContainsKey("of"))
            {
                overflow = result.Get<bool>("of");
            }
            if (result.ContainsKey("frequency"))
            {
                frequency = result.Get<double>("frequency");
                // Bandwidth is read from the base table, not from the entry's own parameters.
                bandwidth = _pt.GetValue<float>("bandwidth");
                // Only a frequency change switches views: the old view is stopped, and the view
                // with exactly this frequency is looked up in the shown arrangement. If none
                // matches, the lookup gives null and the later steps skip the view.
                if (frequency != _prevFrequency)
                {
                    if (_nowMScan != null)
                    {
                        _nowMScan.Stop();
                    }
                    if (_arrangement == Arrangement.Card)
                    {
                        _nowMScan = GetMScanCard(frequency);
                    }
                    else if (_arrangement == Arrangement.Page)
                    {
                        // In page mode the matching page is also selected, so it comes to the
                        // front.
                        DFScanPage nowMScan = GetMScanPage(frequency);
                        _pageView.SelectedItem = nowMScan;
                        _nowMScan = GetMScanPage(frequency);
                    }
                    else
                    {
                        _nowMScan = GetMScanEntry(frequency);
                    }

                    _prevFrequency = frequency;
                }
            }
            // Throttle: at 12 Fps there is at most one refresh every 83 ms. Results arriving in
            // between only update frequency tracking and the map.
            if (canRefresh())
            {
                if (result.ContainsKey("spectrum"))
                {
                    // The spectrum arrives as big-endian float binary and an empty array is
                    // ignored. A view is started on its first spectrum.
                    float[] spectrum = result.GetBinaryData("spectrum", ScpiBinaryDataType.FloatBigEndian);
                    if (_nowMScan != null && spectrum.Length != 0)
                    {
                        if (!_nowMScan.Running)
                        {
                            _nowMScan.Start();
                        }
                        _nowMScan.SetSpectrumData(spectrum, overflow, frequency, _prevFrequency);
                    }
                }
                if (_nowMScan != null)
                {
                    _nowMScan.SetOtherInfo(result, _shwoAsDBM);
                }

            }

            // Sending to the map needs 500 ms elapsed on _mapWatch, an available map module, the
            // ShowExternalMap option and an active view. _mapWatch is never restarted, so after
            // the first 500 ms of measuring every result that meets the other conditions is sent.
            if (_mapWatch.Elapsed.TotalMilliseconds >= 500
                && FrameworkCore.IsMapModuleAvailable()
                && _showExternalMap
                && _nowMScan != null)
            {
                // The result itself is annotated with the module name, bandwidth, delay, device id
                // and the active view's maximum bearing before being handed over.
                result.Set<string>("ShowExternalMapModuleName", "频率表测向");
                result.Set("bandwidth", bandwidth);
                result.Set<int>("DelayTime", _time);
                result.Set<string>("idstring", _deviceIDStr);
                result.Set<double>("maxbearing", _nowMScan.MaxBeraing);
                FrameworkCore.MapModule.SetMeasureResule(result);
            }
            return true;
        }
        /// <summary>
        /// Attached to every entry's parameter table. Only frequency and bandwidth edits are
        /// forwarded, since those are the values the views mirror.
        /// </summary>
        protected void OnPropertyItemValueChanged(Object sender, PropertyItemValueChangedEventArgs e)
        {
            if ((e.ItemName == "frequency") || (e.ItemName == "bandwidth"))
            {
                Notify("InputParamsAltered", sender as PropertyTable);
            }
        }
        #region Property
        /// <summary>
        /// 设置当前Presenter的刷新频率，默认为12 每秒12次
        /// </summary>
        public int Fps
        {
            get
            {
                return _fps;
            }
            set
            {
                // Negative rates are rejected and 0 disables throttling. The division is integer:
                // 12 gives 83 ms and 3 gives 333 ms. Any value above 1000 gives 0, which
                // canRefresh treats as always due.
                if (value < 0)
                {
                    throw new Exception("Fps 设置值必须大于等于零");
                }
                _fps = value;
                _intervalTime = (value == 0) ? 0 : 1000 / value;
            }
        }
        #endregion
        #region Refreash
        /// <summary>
        /// 当为未开始测量状态时，启动测量。
        /// 当到预定的刷新时间时返回真。
        /// 首次调用总是会返回真并开始测量。
        /// 如果FPS设置为0，则每次调用都是返回真。
        /// </summary>
        protected bool canRefresh()
        {
            // The first call starts the stopwatch and refreshes at once. After that a refresh is
            // due once at least _intervalTime ms have passed, and each due refresh restarts the
            // interval. Nothing here stops the stopwatch, so only the first call takes the start
            // branch.
            if (_fps == 0)
            {
                return true;
            }
            if (!_refreshStopwatch.IsRunning)
            {
                _refreshStopwatch.Restart();
                return true;
            }
            if (_refreshStopwatch.ElapsedMilliseconds >= _intervalTime)
            {
                resetRefresh();
                return true;
            }
            return false;
        }
        /// <summary>
        /// 重置刷新测量，开始下一个刷新周期。
        /// </summary>
        protected void resetRefresh()
        {
            _refreshStopwatch.Restart();
        }

        #endregion
        #region methods

        private void addNewItem()
        {
            // Shows and focuses the frequency input box; the entry is created by
            // _btnInputFreq_Click, or by Enter in _tbFreq_KeyUp.
            _freqBorder.Visibility = Visibility.Visible;
            _tbFreq.Focus();
        }
        private void addNewMscanCard(double frequency)
        {
            // Hides the extra-parameter and audio-option categories on the base table before it is
            // handed to the new item.
            _pt.SetCategoryVisible("附加参数", false);
            _pt.SetCategoryVisible("音频选项", false);
            DFScanItem item = new DFScanItem(_pt);
            // The index is one more than the largest in use, not the count, so it stays unique
            // after removals: with 0, 1 and 3 left, the new entry gets 4. It also becomes the
            // parameter table's Tag, which InputParamsAltered reads.
            item.Index = _itemList.Count == 0 ? 0 : _itemList.Max(i => i.Index) + 1;
            item.ParamsProperty.Tag = item.Index;
            item.Frequency = frequency; item.ParamsProperty.SetValue("frequency", frequency);
            // New entries start at bandwidth 150, written both to the item and to its table as a
            // float, matching the GetValue<float> reads; dwell time, hold time, squelch and
            // threshold get fixed defaults.
            item.Bandwidth = 150; item.ParamsProperty.SetValue("bandwidth", 150f);
            item.ParamsProperty.SetValue("dwelltime", 5);
            item.ParamsProperty.SetValue("holdtime", 1);
            item.ParamsProperty.SetValue("squelch", 0);
            item.ParamsProperty.SetValue("threshold", 0);
            item.ParamsProperty.PropertyItemValueChanged += OnPropertyItemValueChanged;
            // Creates the card, page and entry views in that order, and only AddNewCard adds the
            // item to _itemList. All three share the click handler that highlights a view and
            // shows its parameters.
            AddNewCard(item.Frequency, item.Bandwidth, item).MouseLeftButtonDown += MscanCard_MouseLeftButtonDown;
            AddNewPage(item.Frequency, item.Bandwidth, item).MouseLeftButtonDown += MscanCard_MouseLeftButtonDown;
            AddNewEntry(item.Frequency, item.Bandwidth, item).MouseLeftButtonDown += MscanCard_MouseLeftButtonDown;
        }
        #endregion
        #region Toolbar
        private void _btnAllDelete_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // Removes cached input parameters under ListBearing_<Index> for the card, page and
            // entry view at each position, then clears all views and items.
            for (int i = 0; i < _dfscanCardList.Count; i++)
            {
                InputParamsCache.RemoveParams("ListBearing_" + _dfscanCardList[i].DFScanItem.Index.ToString());
                InputParamsCache.RemoveParams("ListBearing_" + _dfscanPageList[i].DFScanItem.Index.ToString());
                InputParamsCache.RemoveParams("ListBearing_" + _dfscanEntryList[i].DFScanItem.Index.ToString());
            }
            RemoveAllCard();
        }
        private void _barEditPlayAudio_EditValueChanged(object sender, RoutedEventArgs e)
        {
            // Toolbar changes are ignored until a base table has arrived.
            if (_pt != null)
            {
                foreach (var item in _itemList)
                {
                    // If the base table has a tcpaudio item, the toggle sets tcpaudio on every
                    // entry; otherwise it sets playaudio. The base table's playaudio is set in
                    // both cases.
                    if (_pt.Contains("tcpaudio"))
                    {
                        item.ParamsProperty.SetValue("tcpaudio", Convert.ToBoolean(_barEditPlayAudio.EditValue));
                    }
                    else
                    {
                        item.ParamsProperty.SetValue("playaudio", Convert.ToBoolean(_barEditPlayAudio.EditValue));
                    }
                }
                _pt.SetValue("playaudio", Convert.ToBoolean(_barEditPlayAudio.EditValue));
            }
        }

        private void _barEditSaveAudio_EditValueChanged(object sender, RoutedEventArgs e)
        {
            if (_pt != null)
            {
                _pt.SetValue("saveaudiodata", Convert.ToBoolean(_barEditSaveAudio.EditValue));
            }
        }

        private void _barEditAudioFormat_EditValueChanged(object sender, RoutedEventArgs e)
        {
            if (_pt != null)
            {
                _pt.SetValue("audioformat", _barEditAudioFormat.EditValue.ToString());
            }
        }
        private void _barEditShowMap_EditValueChanged(object sender, RoutedEventArgs e)
        {
            if (_pt != null)
            {
                _pt.SetValue("ShowExternalMap", Convert.ToBoolean(_barEditShowMap.EditValue));
            }
        }

        #endregion

        #region save and load
        /// <summary>
        /// Writes the list as XML: a DFScanList root with version, the selector's arrangement name
        /// and a remark, and a DFScanItem element holding one serialized element per card. Each
        /// view's chart settings then go to the property bag under FunctionKey_&lt;frequency&gt;,
        /// with _page and _entry suffixes for the other two. The AddNew methods read them back by
        /// the same keys. Any exception is swallowed and the caller is not told.
        /// </summary>
        private void saveDFScanList(string filePath, string remark)
        {
            try
            {
                XElement root = new XElement("DFScanList",
                                                new XAttribute("Version", "1.0"),
                                                new XAttribute("Arrangement", _barType.EditValue.ToString()),
                                                new XAttribute("Remark", remark)
                                             );

                XElement itemCollection = new XElement("DFScanItem", _dfscanCardList.Select<DFScanBase, XElement>(mi => mi.DFScanItem.SerializeMscanItem()));
                root.Add(itemCollection);
                root.Save(filePath);
                for (int i = 0; i < _dfscanCardList.Count; i++)
                {
                    string card = _dfscanCardList[i].SaveSettings();
                    string page = _dfscanPageList[i].SaveSettings();
                    string entry = _dfscanEntryList[i].SaveSettings();
                    XmlPropertyBag.SetChartProperty(card, _module.Descriptor.FunctionKey + "_" + _dfscanCardList[i].Frequency);
                    XmlPropertyBag.SetChartProperty(page, _module.Descriptor.FunctionKey + "_" + _dfscanCardList[i].Frequency + "_page");
                    XmlPropertyBag.SetChartProperty(entry, _module.Descriptor.FunctionKey + "_" + _dfscanCardList[i].Frequency + "_entry");
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Reads a file in the saveDFScanList format and appends its entries without clearing
        /// existing ones, so callers must clear first to replace the list. An exception ends
        /// loading silently and keeps whatever was added so far.
        /// </summary>
        private void loadDFScanList(string filePath)
        {
            try
            {
                XElement root = XElement.Load(filePath);
                // Restores the arrangement selector from the saved name.
                _barType.EditValue = root.Attribute("Arrangement").Value;
                IEnumerable<XElement> items = root.Element("DFScanItem").Elements("DFScan");
                int index = 0;
                foreach (XElement item in items)
                {
                    DFScanItem di = new DFScanItem(_pt);
                    di.Frequency = Convert.ToDouble(item.Attribute("Frequency").Value);
                    string props = item.Attribute("Params").Value;
                    // Restores the entry's parameters from the saved Params attribute string.
                    di.RestoreMscanItemParams(props);
                    // If the restored parameters include playaudio, the playaudio, saveaudiodata
                    // and audioformat items are deleted from the entry's 音频选项 category.
                    if (di.ParamsProperty.Contains("playaudio"))
                    {
                        di.ParamsProperty.DeleteItem("playaudio", "音频选项");
                        di.ParamsProperty.DeleteItem("saveaudiodata", "音频选项");
                        di.ParamsProperty.DeleteItem("audioformat", "音频选项");
                    }
                    // Indices are renumbered in file order rather than restored, so three saved
                    // entries always load as 0, 1 and 2.
                    di.Index = index;
                    di.ParamsProperty.Tag = di.Index;
                    // Frequency and bandwidth are taken from the restored parameters, overriding
                    // the Frequency attribute read above.
                    di.Frequency = di.ParamsProperty.GetValue<double>("frequency");
                    di.Bandwidth = di.ParamsProperty.GetValue<float>("bandwidth");
                    di.ParamsProperty.PropertyItemValueChanged += OnPropertyItemValueChanged;
                    AddNewCard(di.Frequency, di.Bandwidth, di).MouseLeftButtonDown += MscanCard_MouseLeftButtonDown;
                    AddNewPage(di.Frequency, di.Bandwidth, di).MouseLeftButtonDown += MscanCard_MouseLeftButtonDown;
                    AddNewEntry(di.Frequency, di.Bandwidth, di).MouseLeftButtonDown += MscanCard_MouseLeftButtonDown;
                    index++;
                }
                _freqList.ItemsSource = _itemList;
            }
            catch (Exception)
            {
            }
        }
        private void _btnSaveMScanList_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // Saving is refused while measuring. A cancelled dialog leaves FileName empty, which
            // returns here. saveDFScanList catches its own exceptions, so the success message is
            // logged whenever it returns.
            if (_module.Status == MeasureTaskStatus.Measuring)
            {
                LogHelper.Info("请停止监测后再保存扫描列表！");
                return;
            }
            try
            {
                Microsoft.Win32.SaveFileDialog sf = new Microsoft.Win32.SaveFileDialog()
                {
                    Filter = "频率列表文件|*.dat",
                    Title = "频率列表另存为",
                    RestoreDirectory = true
                };
                sf.ShowDialog();
                if (string.IsNullOrEmpty(sf.FileName))
                {
                    return;
                }
                string filePath = sf.FileName;

                saveDFScanList(filePath, string.Empty);
                LogHelper.Info("保存成功");
            }
            catch (Exception ex)
            {
                LogHelper.Error("保存失败" + "\r\n" + ex.ToString());
            }
        }
        private void _btnLoadMScanList_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            if (_module.Status == MeasureTaskStatus.Measuring)
            {
                LogHelper.Info("请停止监测后再加载扫描列表！");
                return;
            }
            // The user must confirm that loading replaces the list. On Yes and a chosen file, the
            // delete-all handler clears cached parameters and all views before the file is loaded.
            MessageBoxResult dr = MessageBox.Show("加载列表会覆盖当前的频率列表！", "加载提示", MessageBoxButton.YesNo);
            if (dr == MessageBoxResult.Yes)
            {
                Microsoft.Win32.OpenFileDialog of = new Microsoft.Win32.OpenFileDialog()
                {
                    Title = "选择频率列表文件",
                    Filter = "频率列表文件|*.dat",
                    FileName = string.Empty,
                    RestoreDirectory = true
                };
                if (of.ShowDialog() == true)
                {
                    string path = of.FileName;
                    _btnAllDelete_ItemClick(sender, e);
                    loadDFScanList(path);
                }
            }
        }
        #endregion
        #region 卡片视图

        public FlowLayoutControl CardList
        {
            get
            {
                return _cardlView;
            }
        }

        /// <summary>
        /// Builds
        /// &lt;frequency&gt;MHz.&lt;bandwidth&gt;kHz.&lt;demod&gt;.&lt;timestamp&gt;_&lt;GUID&gt;
        /// inside path, creating the folder if it is missing; no extension is added. With "98.5",
        /// "150" and "FM", the name starts 98.5MHz.150kHz.FM. and the GUID keeps entries started in
        /// the same second apart.
        /// </summary>
        public string MakeAudioFileName(string path, string frequency, string bandwidth, string demode)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(frequency + "MHz.");
            sb.Append(bandwidth + "kHz.");
            sb.Append(demode + ".");
            sb.Append(DateTime.Now.ToString("yyyyMMdd.HHmmss"));
            sb.Append("_" + Guid.NewGuid().ToString());
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return Path.Combine(path, sb.ToString());
        }

        /// <summary>
        /// Loads the card's chart settings saved under FunctionKey_&lt;frequency&gt;, so entries
        /// with equal frequency share one key. It then registers the card in _dfscanCardList and
        /// the card panel and adds the item to _itemList.
        /// </summary>
        public DFScanCard AddNewCard(double frequency, float bandwith, DFScanItem item)
        {
            DFScanCard scanCard = new DFScanCard(frequency, bandwith, item);
            scanCard.OnCardClose += Card_OnCardClose;
            string chartSettings = XmlPropertyBag.GetChartProperty(_module.Descriptor.FunctionKey + "_" + frequency);
            scanCard.LoadSettings(chartSettings);
            _dfscanCardList.Add(scanCard);
            _cardlView.Children.Add(scanCard);
            _itemList.Add(item);
            return scanCard;
        }

        public DFScanPage AddNewPage(double frequency, float bandwith, DFScanItem item)
        {
            DFScanPage scanCard = new DFScanPage(frequency, bandwith, item);
            scanCard.OnCardClose += Card_OnCardClose;
            // Page settings use the _page suffix of the same frequency key; this method does not
            // touch _itemList.
            string chartSettings = XmlPropertyBag.GetChartProperty(_module.Descriptor.FunctionKey + "_" + frequency + "_page");
            scanCard.LoadSettings(chartSettings);
            _dfscanPageList.Add(scanCard);
            _pageView.Items.Add(scanCard);
            return scanCard;
        }

        public DFScanEntry AddNewEntry(double frequency, float bandwith, DFScanItem item)
        {
            DFScanEntry scanCard = new DFScanEntry(frequency, bandwith, item);
            scanCard.OnCardClose += Card_OnCardClose;
            string chartSettings = XmlPropertyBag.GetChartProperty(_module.Descriptor.FunctionKey + "_" + frequency + "_entry");
            scanCard.LoadSettings(chartSettings);
            _dfscanEntryList.Add(scanCard);
            _entryView.Children.Add(scanCard);
            return scanCard;
        }

        /// <summary>
        /// Closing any of an entry's three views removes all three, each found by the closed view's
        /// frequency as the first exact match in its list, and removes e.Item from _itemList.
        /// RemoveSettings is called with the card key only.
        /// </summary>
        private void Card_OnCardClose(object sender, CardClose e)
        {
            DFScanBase scanCard = sender as DFScanBase;
            DFScanCard mscanCard = GetMScanCard(scanCard.Frequency);
            DFScanPage mscanPage = GetMScanPage(scanCard.Frequency);
            DFScanEntry mscanEntry = GetMScanEntry(scanCard.Frequency);

            scanCard.RemoveSettings(_module.Descriptor.FunctionKey + "_" + scanCard.Frequency);
            _cardlView.Children.Remove(mscanCard);
            _pageView.Items.Remove(mscanPage);
            _entryView.Children.Remove(mscanEntry);
            _dfscanCardList.Remove(mscanCard);
            _dfscanPageList.Remove(mscanPage);
            _dfscanEntryList.Remove(mscanEntry);
            _itemList.Remove(e.Item);
            _freqList.ItemsSource = _itemList;
        }

        public void RemoveAllCard()
        {
            // Empties the three view lists, their panels and _itemList. Saved chart settings are
            // left in place; the delete-all handler clears the cached parameters beforehand.
            _cardlView.ItemsSource = null;
            _dfscanCardList.Clear();
            _cardlView.Children.Clear();
            _dfscanPageList.Clear();
            _pageView.Items.Clear();
            _dfscanEntryList.Clear();
            _entryView.Children.Clear();
            _itemList.Clear();
        }

        public int GetCradCount()
        {
            return _dfscanCardList.Count;
        }

        /// <summary>
        /// Counts card views flagged Active; Start sets every view active and Stop clears the flag.
        /// </summary>
        public int GetActiveCardCount()
        {
            int num = 0;
            foreach (DFScanBase scanCard in _dfscanCardList)
            {
                if (scanCard.Active == true)
                {
                    num++;
                }
            }
            return num;
        }

        /// <summary>
        /// Finds the first view in the set whose item Index matches and refreshes its Frequency and
        /// Bandwidth from the item's table. Lookups by frequency, such as ShowData's view
        /// selection, then see the new value.
        /// </summary>
        public void UpdateParam(int index, ObservableCollection<DFScanBase> mScanBases)
        {
            foreach (DFScanBase m in mScanBases)
            {
                if (m.DFScanItem.Index == index)
                {
                    m.Frequency = m.DFScanItem.ParamsProperty.GetValue<Double>("frequency");
                    m.Bandwidth = m.DFScanItem.ParamsProperty.GetValue<Single>("bandwidth");
                    break;
                }
            }
        }

        /// <summary>
        /// Linear search by exact double equality: returns the first card with that frequency, or
        /// null. A value differing only by rounding matches nothing.
        /// </summary>
        public DFScanCard GetMScanCard(double frequency)
        {
            if (_dfscanCardList == null)
            {
                return null;
            }
            DFScanCard mscanCard = null;
            foreach (DFScanCard card in _dfscanCardList)
            {
                if (card.Frequency == frequency)
                {
                    mscanCard = card;
                    break;
                }
            }
            return mscanCard;
        }

        /// <summary>
        /// Same first-exact-match search over the page views.
        /// </summary>
        public DFScanPage GetMScanPage(double frequency)
        {
            if (_dfscanPageList == null)
            {
                return null;
            }
            DFScanPage mscanPage = null;
            foreach (DFScanPage card in _dfscanPageList)
            {
                if (card.Frequency == frequency)
                {
                    mscanPage = card;
                    break;
                }
            }
            return mscanPage;
        }

        public DFScanEntry GetMScanEntry(double frequency)
        {
            if (_dfscanEntryList == null)
            {
                return null;
            }
            DFScanEntry mscanEntry = null;
            foreach (DFScanEntry card in _dfscanEntryList)
            {
                if (card.Frequency == frequency)
                {
                    mscanEntry = card;
                    break;
                }
            }
            return mscanEntry;
        }


        /// <summary>
        /// View currently highlighted; it is unchecked before another is checked, so only one is
        /// highlighted at a time.
        /// </summary>
        private DFScanBase _oldMc = null;
        private void MscanCard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DFScanBase card = sender as DFScanBase;
            if (_oldMc != null)
            {
                _oldMc.UnChecked();
            }
            card.Checked();
            _oldMc = card;
            DFScanItem item = card.DFScanItem;
            // Shows the entry's parameter table in the main input panel under the name <module
            // name>#<Index>.
            FrameworkCore.MainWindowGui.SetInputParamPanel(item.ParamsProperty, string.Format("{0}#{1}", _module.Descriptor.Name, item.Index));  //设置输入参数，并指定一下调谐方案名称
        }
        #endregion


        /// <summary>
        /// Highlights and scrolls to the shown view of the selected list item, found by its
        /// frequency, and shows its parameters. _btnNowItem_ItemClick also calls it with null
        /// arguments, which is fine since only the current selection is used.
        /// </summary>
        private void _freqList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            double now = _rootScroll.VerticalOffset;
            Point p = new Point(0, now);
            if (_freqList.SelectedItem == null) { return; }
            DFScanBase m = null;
            if (_arrangement == Arrangement.Card)
            {
                m = this.GetMScanCard((_freqList.SelectedItem as DFScanItem).Frequency);
            }
            else if (_arrangement == Arrangement.Page)
            {
                m = this.GetMScanPage((_freqList.SelectedItem as DFScanItem).Frequency);
            }
            else
            {
                m = this.GetMScanEntry((_freqList.SelectedItem as DFScanItem).Frequency);
            }

            if (_oldMc != null)
            {
                _oldMc.UnChecked();
            }
            _oldMc = m;
            // Transforming the point (0, current offset) from the view into _rootScroll gives the
            // view's top in content coordinates. With offset 200 and the view 50 below the
            // viewport top, fp.Y is 250, which scrolls the view to the top.
            Point fp = m.TransformToVisual(_rootScroll).Transform(p);
            _rootScroll.ScrollToVerticalOffset(fp.Y);
            // Unlike the click handler, no panel name is passed here.
            FrameworkCore.MainWindowGui.SetInputParamPanel(m.DFScanItem.ParamsProperty, null);
            m.Checked();
        }


        /// <summary>
        /// Empty or non-numeric text is ignored and left in the box. A valid number adds an entry
        /// and clears the box, which stays visible for the next frequency.
        /// </summary>
        private void _btnInputFreq_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(_tbFreq.Text.Trim()))
            {
                return;
            }
            double v;
            if (!double.TryParse(_tbFreq.Text.Trim(), out v))
            {
                return;
            }
            addNewMscanCard(v);
            _tbFreq.Clear();
        }

        private void _btnCancleInputFreq_Click(object sender, RoutedEventArgs e)
        {
            _tbFreq.Text = "";
            _freqBorder.Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// Enter behaves exactly like the input button.
        /// </summary>
        private void _tbFreq_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (string.IsNullOrEmpty(_tbFreq.Text.Trim()))
                {
                    return;
                }
                double v;
                if (!double.TryParse(_tbFreq.Text.Trim(), out v))
                {
                    return;
                }
                addNewMscanCard(v);
                _tbFreq.Clear();
            }
        }

        private void _tbFilterFrequency_TextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks typed text containing any character other than a digit or a dot. Format is
            // not checked here, so text with several dots passes and double.TryParse rejects it on
            // submit.
            Regex regex = new Regex("[^0-9.]");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Maps the selector text to an Arrangement, with unknown text falling back to Card, and
        /// shows only the matching grid. It re-points _nowMScan to the new set's view of the same
        /// frequency and copies the displayed data over. _arrangement is updated last so that
        /// switchScan still sees the previous arrangement as the source.
        /// </summary>
        private void _barType_EditValueChanged(object sender, RoutedEventArgs e)
        {
            // Returns without effect while _cardGrid is still null.
            if (_cardGrid == null)
            {
                return;
            }
            string arr = _barType.EditValue.ToString();
            Arrangement arrn = Arrangement.Card;
            if (arr == "分页")
            {
                arrn = Arrangement.Page;
            }
            else if (arr == "条目")
            {
                arrn = Arrangement.Entry;
            }

            if (arrn == Arrangement.Card)
            {
                _cardGrid.Visibility = Visibility.Visible;
                _pageGrid.Visibility = Visibility.Collapsed;
                _entryGrid.Visibility = Visibility.Collapsed;
                if (_nowMScan != null)
                {
                    _nowMScan = GetMScanCard(_nowMScan.Frequency);
                }
                switchScan(_arrangement, _dfscanCardList);
            }
            else if (arrn == Arrangement.Page)
            {
                _cardGrid.Visibility = Visibility.Collapsed;
                _pageGrid.Visibility = Visibility.Visible;
                _entryGrid.Visibility = Visibility.Collapsed;
                if (_nowMScan != null)
                {
                    _nowMScan = GetMScanPage(_nowMScan.Frequency);
                }
                switchScan(_arrangement, _dfscanPageList);
            }
            else
            {
                _cardGrid.Visibility = Visibility.Collapsed;
                _pageGrid.Visibility = Visibility.Collapsed;
                _entryGrid.Visibility = Visibility.Visible;
                if (_nowMScan != null)
                {
                    _nowMScan = GetMScanEntry(_nowMScan.Frequency);
                }
                switchScan(_arrangement, _dfscanEntryList);
            }

            _arrangement = arrn;
        }


        /// <summary>
        /// Copies each old view's spectrum, overflow, result, unit flag and status into the new
        /// view at the same index, so the newly shown set starts with the last data. An empty
        /// target returns at once; when old and new arrangement are the same, each view is copied
        /// onto itself.
        /// </summary>
        private void switchScan(Arrangement agm, ObservableCollection<DFScanBase> scanBases)
        {
            if (scanBases.Count == 0)
            {
                return;
            }
            ObservableCollection<DFScanBase> oldBases = null;

            if (agm == Arrangement.Card)
            {
                oldBases = _dfscanCardList;
            }
            else if (agm == Arrangement.Page)
            {
                oldBases = _dfscanPageList;
            }
            else
            {
                oldBases = _dfscanEntryList;
            }

            for (int i = 0; i < oldBases.Count; i++)
            {
                DFScanBase old = oldBases[i];
                scanBases[i].SetStaticData(old.Spectrum, old.Overflow, old.Result, old.ShwoAsDBM, old.Status);
            }
        }

        /// <summary>
        /// Selecting a page shows its entry's parameters under &lt;module name&gt;#&lt;Index&gt;.
        /// </summary>
        private void _pageView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DFScanPage page = _pageView.SelectedItem as DFScanPage;
            if (page == null) { return; }
            DFScanItem item = page.DFScanItem;
            FrameworkCore.MainWindowGui.SetInputParamPanel(item.ParamsProperty, string.Format("{0}#{1}", _module.Descriptor.Name, item.Index));
        }

        /// <summary>
        /// In page mode, selects the page for the latest result frequency. Otherwise it re-runs the
        /// list selection handler, which uses the list's current selection and not _prevFrequency.
        /// </summary>
        private void _btnNowItem_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            if (_arrangement == Arrangement.Page)
            {
                DFScanPage nowMScan = GetMScanPage(_prevFrequency);
                _pageView.SelectedItem = nowMScan;
            }
            else
            {
                _freqList_SelectionChanged(null, null);
            }
        }
    }
}
