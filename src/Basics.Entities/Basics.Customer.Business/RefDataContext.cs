/*
 * Bundles reference-data lists of several entity types in one object. It loads nothing itself, so
 * every list stays null until a caller assigns it, and readers must check for null before
 * enumerating.
 */
using System.Collections.Generic;
using Arcade.DataEntities;
using Basics.Entities;

namespace Basics.Customer.Business
{
    public class RefDataContext
    {
        public List<Translation> LstTranslations { get; set; }
        public List<ContainerMaterial> LstContainerMaterials { get; set; }
        public List<ElectrolyteType> LstElectrolyteTypes { get; set; }
        public List<ChargeState> LstChargeStates { get; set; }
        public List<PackedType> LstPackedTypes { get; set; }
        public List<Language> LstLanguages { get; set; }
        public List<TcoStandardOperationDetail> LstTcoStandardOperationDetails { get; set; }
        public List<Parameter> LstParameters { get; set; }
        /// <summary>
        /// Typed as CellRange, the same class that Configuration.CellRange uses.
        /// </summary>
        public List<CellRange> LstCellRangeCompetitors { get; set; }
    }
}
