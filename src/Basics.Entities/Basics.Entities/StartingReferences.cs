/*
 * Lookup records for engine-starting inputs. MotorType and StarterMotorsNumber carry base and L2
 * designations for ObjectData's suffix lookup, and SizingStandard also holds a numeric crank time
 * and continuous load.
 */
namespace Basics.Entities
{
    public class MotorType
    {
        public string MotorTypeReference { get; set; }
        public string MotorTypeDesignation { get; set; }
        public string MotorTypeDesignationL2 { get; set; }
    }

    public class EngineDisplacementUnit
    {
        public string EngineDisplacementUnitReference { get; set; }
        public string EngineDisplacementUnitDesignation { get; set; }
    }

    public class StartingModel
    {
        public string StartingModelDesignation { get; set; }
    }

    public class StartingManufacturer
    {
        public string StartingManufacturerDesignation { get; set; }
    }

    public class OilType
    {
        public string OilTypeDesignation { get; set; }
    }

    public class StarterMotorsNumber
    {
        public string StarterMotorsNumberDesignation { get; set; }
        public string StarterMotorsNumberDesignationL2 { get; set; }
    }

    public class SizingStandard
    {
        public string SizingStandardReferenceEquivalent { get; set; }
        public string SizingStandardDesignation { get; set; }
        public double CrankTime { get; set; }
        /// <summary>
        /// Spelled Continous, unlike ContinuousLoadBeforeStarting on ConfigurationStarting and
        /// SystemStarting, so name-based copying does not pair them.
        /// </summary>
        public double ContinousLoadBeforeStarting { get; set; }
    }
}
