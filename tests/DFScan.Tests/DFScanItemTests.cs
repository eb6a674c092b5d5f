using System.Linq;
using DFScan;
using TrueCredit.Client.Framework;
using Xunit;

namespace DFScan.Tests
{
    public class DFScanItemTests
    {
        /// <summary>The module's table as the host and RealtimeModule.OnInitialize fill it.</summary>
        private static PropertyTable ModuleTable()
        {
            var table = new PropertyTable();
            object[] parameters = { "frequency", 95.5, "bandwidth", 200f, "dwelltime", 2, "demodulation", "FM", "spectrum", true };
            for (int i = 0; i < parameters.Length; i += 2)
            {
                table.AddItem(new PropertyItem { Name = (string)parameters[i], Value = parameters[i + 1], Category = "测量参数" });
            }
            AudioManager.MakeInputParams(table, "音频选项", true);
            table.AddItem(new PropertyItemBoolean("ShowExternalMap", "在地图显示", "附加参数", "", false));
            return table;
        }

        [Fact]
        public void AddFrequency_ItemOwnsADeepCopyOfEveryParameter()
        {
            PropertyTable table = ModuleTable();

            var item = new DFScanItem(table);
            item.ParamsProperty.SetValue("frequency", 101.7);
            item.ParamsProperty.SetValue("playaudio", true);

            Assert.Equal(table.Items.Select(i => i.Name), item.ParamsProperty.Items.Select(i => i.Name));
            Assert.All(item.ParamsProperty.Items, copy => Assert.DoesNotContain(copy, table.Items));
            Assert.Equal(95.5, table.GetValue<double>("frequency"));
            Assert.False(table.GetValue<bool>("playaudio"));
        }

        [Fact]
        public void SaveAndLoadList_RestoresEachParameterWithItsType()
        {
            PropertyTable table = ModuleTable();
            var saved = new DFScanItem(table);
            saved.ParamsProperty.SetValue("frequency", 101.7);
            saved.ParamsProperty.SetValue("bandwidth", 150f);
            saved.ParamsProperty.SetValue("dwelltime", 5);
            saved.ParamsProperty.SetValue("demodulation", "AM");
            saved.ParamsProperty.SetValue("spectrum", false);

            var loaded = new DFScanItem(table);
            loaded.RestoreMscanItemParams(saved.SerializeMscanItem().Attribute("Params").Value);

            Assert.Equal(101.7, Assert.IsType<double>(loaded.ParamsProperty.GetValue("frequency")));
            Assert.Equal(150f, Assert.IsType<float>(loaded.ParamsProperty.GetValue("bandwidth")));
            Assert.Equal(5, Assert.IsType<int>(loaded.ParamsProperty.GetValue("dwelltime")));
            Assert.Equal("AM", loaded.ParamsProperty.GetValue("demodulation"));
            Assert.False(Assert.IsType<bool>(loaded.ParamsProperty.GetValue("spectrum")));
        }

        [Fact]
        public void LoadList_KeepsParametersThatTheFileLeavesEmptyOrDoesNotKnow()
        {
            var item = new DFScanItem(ModuleTable());

            item.RestoreMscanItemParams("frequency=,unknown=3,dwelltime=7");

            Assert.Equal(95.5, item.ParamsProperty.GetValue("frequency"));
            Assert.False(item.ParamsProperty.Contains("unknown"));
            Assert.Equal(7, item.ParamsProperty.GetValue("dwelltime"));
        }
    }
}
