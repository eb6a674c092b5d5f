using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using LorriRio.Client.Controls;

namespace DFScan
{
    public class DFScanEntry: DFScanBase
    {
        public DFScanEntry(double frequency, float bandwidth, DFScanItem item) : base(frequency, bandwidth, item)
        {
            InitUI();
        }
        private void InitUI()
        {
            _btnViewingPanorama.Visibility = Visibility.Hidden;
            RowDefinition head = new RowDefinition();
            head.Height = new GridLength(40, GridUnitType.Pixel);
            ColumnDefinition c1 = new ColumnDefinition();
            c1.Width = new GridLength(630, GridUnitType.Pixel);

            RowDefinition row1 = new RowDefinition();
            row1.Height = new GridLength(250, GridUnitType.Pixel);
            ColumnDefinition c2 = new ColumnDefinition();
            c2.Width = new GridLength(633, GridUnitType.Pixel);
            ColumnDefinition c3 = new ColumnDefinition();
            c3.Width = new GridLength(300, GridUnitType.Pixel);


            RowDefinition row3 = new RowDefinition();
            row3.Height = new GridLength(30, GridUnitType.Pixel);
            ColumnDefinition c4 = new ColumnDefinition();
            c4.Width = new GridLength(900, GridUnitType.Pixel);
            

            RowDefinition row4 = new RowDefinition();
            row4.Height = new GridLength(90, GridUnitType.Pixel);
            ColumnDefinition c5 = new ColumnDefinition();
            c5.Width = new GridLength(600, GridUnitType.Pixel);

            RowDefinition row5 = new RowDefinition();
            row5.Height = new GridLength(2.5, GridUnitType.Star);
            ColumnDefinition c6 = new ColumnDefinition();
            c6.Width = new GridLength(900, GridUnitType.Pixel);

            headGrid.ColumnDefinitions.Add(c1);
            headGrid.RowDefinitions.Add(head);

            headGrid.ColumnDefinitions.Remove(c3);
            this.LowerGrid.ColumnDefinitions.Remove(c3);
            this.sigGrid.ColumnDefinitions.Remove(c3);
            this.upperGrid.ColumnDefinitions.Remove(c3);
            this.sigGrid.ColumnDefinitions.Remove(c2);
            Grid.SetColumn(upperGrid, 2);         

            headGrid.RowDefinitions.Add(row1);
            headGrid.RowDefinitions.Add(row3);
            headGrid.RowDefinitions.Add(row4);
            headGrid.RowDefinitions.Add(row5);

            headGrid.ColumnDefinitions.Add(c4);
            this.LowerGrid.ColumnDefinitions.Add(c5);   
            this.sigGrid.ColumnDefinitions.Add(c6);
        }
    }
}
