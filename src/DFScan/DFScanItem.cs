/*
 * Adds four plain auto-properties to the partial DFScanItem class: a dwell time, two boolean flags
 * and a free-text remark, with no logic behind them.
 */
using System;
using System.Xml.Linq;
using TrueCredit.Client.Framework;

namespace DFScan
{
    public partial class DFScanItem
    {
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

        public string Remark
        {
            set; get;
        }
    }
}
