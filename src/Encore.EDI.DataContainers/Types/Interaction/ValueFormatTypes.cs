/*
 * Numbered from 1, so a default 0 matches no member.
 */
namespace Encore.EDI.DataContainers.Types.Interaction
{
    public enum ValueFormatTypes
    {
        Integer = 1,
        Float = 2,
        String = 3,
        Bool = 4
    }
}
