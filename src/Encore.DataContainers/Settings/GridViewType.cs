/*
 * Flags enum of grid view kinds; each value is a distinct bit.
 */
using System;

namespace Encore.DataContainers.Settings
{
    [Flags]
    public enum GridViewType
    {
        Default = 1,
        System = 2,
        User = 4
    }
}
