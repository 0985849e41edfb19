using System.Collections.Generic;

namespace Encore.DataContainers.Entity
{
    /// <summary>
    /// The setting values of one or more entities.
    /// </summary>
    public class EntitySettings : List<EntitySetting>
    {
    }
}
