/*
 * Defines two settings-related types. UpdateInfo is a data-contract record of an available update:
 * where to fetch it and its release notes, the patch notes, the new version, the kind of update
 * and whether service is available. Setting extends SettingBase with an admin flag that Newtonsoft
 * serializes.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
    [DataContract]
    public class UpdateInfo
    {
        [DataMember]
        public string UpdatePath { get; set; }

        [DataMember]
        public string ReleaseNotePath { get; set; }

        [DataMember]
        public string PatchNotes { get; set; }

        [DataMember]
        public string NewGartetixXVersion { get; set; }

        [DataMember]
        public UpdateType UpdateType { get; set; }
        [DataMember]
        public bool ServiceAvailable { get; set; }

        /// <summary>
        /// Nullable, so the contract can carry no end date at all.
        /// </summary>
        [DataMember]
        public DateTime? ServiceAvailableUntil { get; set; }
    }

    public class Setting : SettingBase
    {
        [DefaultValueAttribute(true), JsonProperty]
        public bool AdminSetting { get; set; }
    }
}
