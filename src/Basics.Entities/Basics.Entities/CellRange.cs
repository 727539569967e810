/*
 * Cell-level reference types: variants, ranges with their Kt factors, electrolyte and container
 * lookups, and footprint figures. Only CellVariant has behaviour, a copy method and a ToString.
 * The rest are property bags whose nullable numbers keep unset apart from zero.
 */
using System.Collections.Generic;

namespace Basics.Entities
{
    public class CellVariant
    {
        public string CellVariantId { get; set; }
        public string Designation { get; set; }

        /// <summary>
        /// MemberwiseClone copies both string fields, and strings are immutable, so the copy is
        /// independent of the original.
        /// </summary>
        public CellVariant Copy()
        {
            return (CellVariant)MemberwiseClone();
        }

        public override string ToString()
        {
            // Returns null when Designation is unset.
            return Designation;
        }
    }

    public class CellRange
    {
        public string RangeCode { get; set; }
        public string RangePartNumber { get; set; }
        public string CellRangeName { get; set; }
        public string BrandReference { get; set; }
        public string ElectrolyteTypeReference { get; set; }
        public string TcoStandardOperationReference { get; set; }
        public bool? IsPhotovoltaic { get; set; }
        /// <summary>
        /// Held by reference and never copied here, so two ranges given the same KtCharging see
        /// each other's changes.
        /// </summary>
        public KtCharging KtCharging { get; set; }
        public decimal? L0 { get; set; }
        public decimal? T0 { get; set; }
        public decimal? T1 { get; set; }
        public decimal? EnvironCO2Constant { get; set; }
        public decimal? EnvironCO2Usephase { get; set; }
        public decimal? CellsNumberConstant { get; set; }
    }

    public class KtCharging
    {
        /// <summary>
        /// Any enumerable fits, including a lazy query, which runs again on each enumeration.
        /// </summary>
        public IEnumerable<KtFactor> KtFactors { get; set; }
    }

    public class KtFactor
    {
        public double KtFactorEndVoltage { get; set; }
        public int KtFactorTime { get; set; }
        public string TypeModuleReference { get; set; }
        public string Type { get; set; }
        public decimal? Kt { get; set; }
        public decimal? KtWithoutFloating { get; set; }
    }

    public class ElectrolyteType
    {
        public string ElectrolyteTypeReference { get; set; }
        public string Cold { get; set; }
        public string Warm { get; set; }
    }

    public class ContainerMaterial
    {
        public string ContainerMaterialType { get; set; }
        public string ContainerMaterialDesignation { get; set; }
    }

    public class EnvironmentalFootprint
    {
        /// <summary>
        /// The same three nullable figures that CellRange carries; Configuration keeps a list of
        /// these.
        /// </summary>
        public decimal? L0 { get; set; }
        public decimal? T0 { get; set; }
        public decimal? T1 { get; set; }
    }
}
