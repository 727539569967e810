/*
 * PartList is the header of one order part list. It carries customer, salesman, packing,
 * charge-state and language references, with child collections of rows, accessories and tests. The
 * children repeat OrderID and PartListNumber, and tests and accessories also repeat
 * OrderPartListID; nothing here keeps those copies equal to the header. Test and Accessory keep
 * base and L2 designations for ObjectData's suffix lookup.
 */
using System.Collections.Generic;

namespace Basics.Entities
{
    public class PartList
    {
        public int OrderPartListID { get; set; }
        public int OrderID { get; set; }
        public int RowNumber { get; set; }
        public int BattSysQuantity { get; set; }
        public int? PartListNumber { get; set; }
        public int? SalesmanID { get; set; }
        /// <summary>
        /// Same CellVariant type as Configuration's properties of these names. Assigning one object
        /// to both shares it, so copy it with CellVariant.Copy when they must differ.
        /// </summary>
        public CellVariant ElectrolyteVariant { get; set; }
        public CellVariant CellContainerMaterial { get; set; }
        public OutputType OutputTypeReference { get; set; }
        /// <summary>
        /// Nullable, so an unset value stays distinct from an explicit false.
        /// </summary>
        public bool? WithoutStand { get; set; }
        public string SalesmanNameWith { get; set; }
        public string SalesmanReferenceWith { get; set; }
        public string CustomerName { get; set; }
        public string CustomerSiebelReference { get; set; }
        public string EquippedElementPartNumber { get; set; }
        public string EquippedElementDesignation { get; set; }
        public string EquippedElementPartNumberWith { get; set; }
        public string Titre { get; set; }
        public string TitreChantier { get; set; }
        public string PackedTypeReference { get; set; }
        public string PackedTypeReferenceWith { get; set; }
        public string ChargeStateReferenceWith { get; set; }
        public string LanguageReference { get; set; }
        public string LanguageReferenceWith { get; set; }
        public string BattSysLabel { get; set; }
        public string ChargeStateReference { get; set; }
        /// <summary>
        /// These IEnumerable properties accept lazy sequences; materialize one before enumerating
        /// it more than once.
        /// </summary>
        public IEnumerable<PartListRow> Details { get; set; }
        public IEnumerable<Accessory> PartListAccessories { get; set; }
        public IEnumerable<PartlistTest> PartlistTest { get; set; }
    }

    public class PartListRow
    {
        public PartListRowType Type { get; set; }
        public bool ForFactory { get; set; }
        public bool HasPartNumber { get; set; }
        public string PartNumber { get; set; }
        public string Description { get; set; }
        public int Quantity { get; set; }
        public int QuantitySaisie { get; set; }
        public int OrderID { get; set; }
        /// <summary>
        /// Nullable here but a plain int on PartlistTest and Accessory, so copying from a row needs
        /// a rule for null.
        /// </summary>
        public int? PartListNumber { get; set; }
        public decimal? LineNumber { get; set; }
    }

    public class PartlistTest
    {
        public bool IsTestchecked { get; set; }
        public Test Test { get; set; }
        public string TestPartNumberWith { get; set; }
        public int OrderPartListID { get; set; }
        public int OrderID { get; set; }
        public string TestPartNumber { get; set; }
        public int Quantity { get; set; }
        public int PartListNumber { get; set; }
    }

    public class Test
    {
        public string TestDesignation { get; set; }
        public string TestDesignationL2 { get; set; }
    }

    public class Accessory
    {
        public decimal? LineNumber { get; set; }
        /// <summary>
        /// Spelled Accesssory with three s. An ObjectData lookup with base name
        /// AccesssoryDesignation and code L2 finds AccesssoryDesignationL2; any other code falls
        /// back to AccesssoryDesignation.
        /// </summary>
        public string AccesssoryDesignation { get; set; }
        public string AccesssoryDesignationL2 { get; set; }
        public string AccesssoryPartnumber { get; set; }
        public string AccesssoryIDWith { get; set; }
        public int OrderPartListID { get; set; }
        public int OrderID { get; set; }
        public int AccessoryQuantity { get; set; }
        public int PartListNumber { get; set; }
    }
}
