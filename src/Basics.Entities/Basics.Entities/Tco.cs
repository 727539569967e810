/*
 * Plain data holders for cost figures. A TcoBlock groups a list of Tco operations under one
 * TcoOperationType, with summary values, a unit and a visibility flag. Each Tco carries a label
 * and a list of TcoColumn cells. TcoStandardOperationDetail joins a TcoOperation to a frequency
 * and four time values. No member has logic or an initializer, so both lists stay null until a
 * caller assigns them.
 */
using System.Collections.Generic;

namespace Basics.Entities
{
    public class TcoBlock
    {
        public TcoOperationType TcoOperationType { get; set; }
        public List<Tco> Operations { get; set; }
        public double BlockSummaryAmount { get; set; }
        public double BlockSummary { get; set; }
        public string BlockSummaryUnit { get; set; }
        public bool IsBlockVisible { get; set; }
    }

    public class TcoOperationType
    {
        public string TcoOperationTypeReference { get; set; }
    }

    public class Tco
    {
        public string OperationReference { get; set; }
        public string Label { get; set; }
        public List<TcoColumn> Columns { get; set; }
    }

    public class TcoColumn
    {
        /// <summary>
        /// Typed as object, so a reader must cast or format the value to match whatever type was
        /// stored.
        /// </summary>
        public object Value { get; set; }
        public string Unit { get; set; }
    }

    public class TcoStandardOperationDetail
    {
        public string TcoStandardOperationReference { get; set; }
        public string StandardReference { get; set; }
        public int TcoOperationID { get; set; }
        public int Frequency { get; set; }
        /// <summary>
        /// Nothing here keeps this object consistent with TcoOperationID; the two are set
        /// independently.
        /// </summary>
        public TcoOperation TcoOperation { get; set; }
        public double TimePerCell { get; set; }
        public double TimePerElement { get; set; }
        public double TimePerOccasion { get; set; }
        public double TimePerString { get; set; }
    }

    public class TcoOperation
    {
        public int TcoOperationORDER { get; set; }
        public string TcoOperationDescription { get; set; }
        public string TcoOperationDescriptionL2 { get; set; }
    }
}
