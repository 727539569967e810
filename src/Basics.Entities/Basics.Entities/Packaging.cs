/*
 * Packaging records the charge state, packed type and per-configuration packing results. Its one
 * method resolves the charge-state designation in the requested language through ObjectData.
 */
using System.Collections.Generic;
using Arcade.ObjectModel;

namespace Basics.Entities
{
    public class Packaging
    {
        public ChargeState ChargeState { get; set; }
        public string StateChargeWith { get; set; }
        public string PackedTypeReference { get; set; }
        public string PackedTypeReferenceWith { get; set; }
        public string ConfigurationDesignation { get; set; }
        public List<PackagingConfig> PackagingConfigResults { get; set; }

        /// <summary>
        /// Returns the designation and does not assign it. With code L2 it reads
        /// ChargeStateDesignationL2; with L1 there is no ChargeStateDesignationL1, so it falls back
        /// to ChargeStateDesignation. A null ChargeState makes the reflection read throw.
        /// </summary>
        public string SetStateCharge(string languageDbCode)
        {
            return ObjectData.GetMultilanguePropertyValue(languageDbCode, ChargeState, "ChargeStateDesignation");
        }
    }

    public class PackagingConfig
    {
        /// <summary>
        /// The box's Volume is stored apart from this config's own Volume; nothing here keeps the
        /// two related.
        /// </summary>
        public PackingBox PackingBoxe { get; set; }
        public string PackagingType { get; set; }
        public double Volume { get; set; }
        public double Weight { get; set; }
        public int Quantity { get; set; }
        public string UNNumber { get; set; }
    }

    public class PackingBox
    {
        public double Volume { get; set; }
    }

    public class ChargeState
    {
        public string ChargeStateReference { get; set; }
        public string ChargeStateDesignation { get; set; }
        public string ChargeStateDesignationL2 { get; set; }
    }

    public class PackedType
    {
        public string PackedTypeReference { get; set; }
        public string PackedTypeDesignation { get; set; }
        public string PackedTypeDesignationL2 { get; set; }
    }
}
