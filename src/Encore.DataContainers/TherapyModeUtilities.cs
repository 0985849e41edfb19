/*
 * Converts both ways between the mode a device runs in and the therapy that mode delivers.
 */
namespace Encore.DataContainers
{
    public static class TherapyModeUtilities
    {
        public static TherapyModes MapUnitMode(UnitModes unitMode)
        {
            switch (unitMode)
            {
                case UnitModes.CPAP:
                    return TherapyModes.CPAP;
                case UnitModes.AutoCPAP:
                    return TherapyModes.AutoCPAP;
                // Both bi-level unit modes collapse to one therapy, so the mapping loses which one
                // it was.
                case UnitModes.BiLevel:
                case UnitModes.AutoBiLevel:
                    return TherapyModes.BiLevel;
                // Unknown and any unlisted unit mode map to TherapyModes.Unknown.
                default:
                    return TherapyModes.Unknown;
            }
        }

        public static UnitModes MapTherapyModes(TherapyModes therapyMode)
        {
            switch (therapyMode)
            {
                case TherapyModes.CPAP:
                    return UnitModes.CPAP;
                case TherapyModes.AutoCPAP:
                    return UnitModes.AutoCPAP;
                // BiLevel maps back to plain BiLevel, so a round trip is lossy: AutoBiLevel goes
                // to BiLevel and then stays BiLevel.
                case TherapyModes.BiLevel:
                    return UnitModes.BiLevel;
                default:
                    return UnitModes.Unknown;
            }
        }
    }
}
