using DevExpress.Xpf.Bars;
using System.Windows.Controls;
using LorriRio.Client.Controls;
using System.Windows;
using LorriRio.Client.Framework;
using System.Windows.Media.Animation;

namespace DFScan
{
    public class DFScanCard : DFScanBase
    {
        public DFScanCard(double frequency, float bandwidth, DFScanItem item) : base(frequency, bandwidth, item)
        {
            InitUI();
        }

        private void InitUI()
        {
            #region 网格1
            RowDefinition row1 = new RowDefinition();
            row1.Height = new GridLength(40, GridUnitType.Pixel);
            ColumnDefinition c1 = new ColumnDefinition();
            ColumnDefinition c2 = new ColumnDefinition();
            c1.Width = new GridLength(200, GridUnitType.Pixel);
            c2.Width = new GridLength(300, GridUnitType.Pixel);
            headGrid.RowDefinitions.Add(row1);
            headGrid.ColumnDefinitions.Add(c1);
            headGrid.ColumnDefinitions.Add(c2);
            #endregion
        }
    }
}
