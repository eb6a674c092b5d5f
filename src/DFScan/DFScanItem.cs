using System;
using System.Xml.Linq;
using LorriRio.Client.Framework;

namespace DFScan
{
    public class DFScanItem
    {
        public PropertyTable ParamsProperty
        {
            set;
            get;
        }
        public int Index
        {
            set; get;
        }
        public double Frequency
        {
            set;
            get;
        }
        public float Bandwidth
        {
            set;
            get;
        }
        public float DwellTime
        {
            set; get;
        }
        public bool Ampre
        {
            set; get;
        }
        public bool PlayAudio
        {
            set; get;
        }
        public DFScanItem(PropertyTable pelement)
        {
            this.ParamsProperty = pelement;
            Remark = string.Empty;
        }

        public string Remark
        {
            set; get;
        }

        public XElement SerializeMscanItem()
        {
            XElement mscanItem = new XElement("DFScan",
                                        new XAttribute("Index", Index),
                                        new XAttribute("Frequency", Frequency),
                                        new XAttribute("Params", this.ParamsProperty.Serialize()),
                                        new XAttribute("Remark", Remark ?? "")
                                     );
            return mscanItem;
        }
        public void RestoreMscanItemParams(string prop)
        {
            this.ParamsProperty.Deserialize(prop);
        }
    }
}
