/*
 * Carries one server's synchronization configuration as plain properties with no behaviour of its
 * own.
 */
using Gartetix.GartetixX.Localization;
using System;
using System.Collections.Generic;

namespace Gartetix.GartetixX.Data
{
    public class TConf_Server
    {
        public TConf_Server()
        {
            // CS_ID starts at -1 rather than 0. CS_Settings starts as an empty dictionary, so keys
            // can be added without a null check, although the setter can still replace it with
            // null.
            CS_ID = -1;
            CS_Settings = new Dictionary<string, string>();
        }

        public int CS_ID { get; set; }
        public string CS_Title { get; set; }
        public string CS_Description { get; set; }
        public TConf_ServerType CS_ServerType { get; set; }
        public Dictionary<string, string> CS_Settings { get; set; }
        public bool CS_Enabled { get; set; }
        public bool CS_AllSynced { get; set; }
        public DateTime CS_LastSync { get; set; }
    }
}
