/*
 * Enums used by the entities. Each has implicit values from zero in declared order, so
 * non-nullable properties of these types default to the first member; for example,
 * PartList.OutputTypeReference defaults to OnStandDetails.
 */
namespace Basics.Entities
{
    public enum SystemType
    {
        SolarPanels
    }

    public enum DischargeType
    {
        Cil,
        Vpc,
        CC,
        CP,
        CIC,
        Cui
    }

    public enum DropinCable
    {
        NoData
    }

    public enum BatteryDistributionType
    {
        SystemLines
    }

    public enum LayoutType
    {
        RowsTiers
    }

    public enum OutputType
    {
        OnStandDetails,
        OnStandConfiguration
    }

    /// <summary>
    /// Values run from CellBlock1=0 to CellBlock10=9 and from StandPart1=10 to StandPart8=17, then
    /// Connector=18 through ElementNoKit=22. Inserting a member renumbers every later one and
    /// changes the meaning of any stored integers.
    /// </summary>
    public enum PartListRowType
    {
        CellBlock1,
        CellBlock2,
        CellBlock3,
        CellBlock4,
        CellBlock5,
        CellBlock6,
        CellBlock7,
        CellBlock8,
        CellBlock9,
        CellBlock10,
        StandPart1,
        StandPart2,
        StandPart3,
        StandPart4,
        StandPart5,
        StandPart6,
        StandPart7,
        StandPart8,
        Connector,
        Stand,
        OilAndElectrolyte,
        Doc,
        ElementNoKit
    }
}
