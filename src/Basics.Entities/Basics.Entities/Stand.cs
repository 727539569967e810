/*
 * StandConfiguration describes one stand line with its lengths, matrix, packaging and layout
 * figures, and can clone itself shallowly or with copied stand lengths. StandMatrix, StandModel
 * and StandLength are the data it refers to.
 */
using System.Collections.Generic;

namespace Basics.Entities
{
    public class StandConfiguration
    {
        public int StandConfigurationId { get; set; }
        public int StandConfigurationLineNumber { get; set; }
        public int CellsNumber { get; set; }
        public int Quantity { get; set; }
        public int OrderPartListID { get; set; }
        public int OrderID { get; set; }
        public int StandConfigurationSubStands { get; set; }
        public string ChargeStateReferenceWith { get; set; }
        public string StandsListNumbers { get; set; }
        public string StandPartNumber { get; set; }
        public StandMatrix StandMatrix { get; set; }
        public Packaging Packaging { get; set; }
        public StandLength StandLengthDisplay { get; set; }
        public StandLength StandLength { get; set; }
        public double StandBatteryLength { get; set; }
        public double StandWidth { get; set; }
        public double? DistanceBetweenRows { get; set; }
        public double? DistanceBetweenTiers { get; set; }
        public double? StepHeight { get; set; }
        public LayoutType? LayoutType { get; set; }
        public int? NbRows { get; set; }
        public int? NbSteps { get; set; }
        public int? NbTiers { get; set; }

        public StandConfiguration Clone(bool deep)
        {
            // MemberwiseClone copies every field. The copy therefore shares StandMatrix, Packaging
            // and both StandLength objects with the original until the deep branch replaces the
            // lengths.
            StandConfiguration copy = (StandConfiguration)MemberwiseClone();
            if (deep)
            {
                // Null lengths stay null. If StandLengthDisplay and StandLength point at the same
                // object, the deep copy gives each its own new copy, so they no longer share one
                // instance.
                if (copy.StandLengthDisplay != null)
                {
                    copy.StandLengthDisplay = copy.StandLengthDisplay.Copy();
                }
                if (copy.StandLength != null)
                {
                    copy.StandLength = copy.StandLength.Copy();
                }
            }
            return copy;
        }
    }

    public class StandMatrix
    {
        /// <summary>
        /// Any enumerable fits, including a lazy query that runs again each time it is read; Clone
        /// shares it in both modes.
        /// </summary>
        public IEnumerable<int> StringsNumber { get; set; }
    }

    public class StandModel
    {
        /// <summary>
        /// Plain ints, unlike the int? NbRows, NbSteps and NbTiers on StandConfiguration and
        /// Configuration.
        /// </summary>
        public int NbRows { get; set; }
        public int NbSteps { get; set; }
        public int NbTiers { get; set; }
        public string StandModelPartNumber { get; set; }
    }

    public class StandLength
    {
        public double CellInstallationLenght { get; set; }
        public double Length { get; set; }
        public string StandPartNumber { get; set; }
        public int OrderPartListID { get; set; }
        public int OrderID { get; set; }
        public int OrderPartListStandLengthID { get; set; }

        public StandLength Copy()
        {
            // A shallow copy is enough because every field is a value type or an immutable string.
            return (StandLength)MemberwiseClone();
        }
    }
}
