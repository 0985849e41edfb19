/*
 * Lists modems matching a filter type and its string value.
 */
using System.Collections.Generic;
using Encore.DataContainers.RDAS;

namespace Encore.DAL.Interface.ProductSupport
{
    public interface IModemDataAccess
    {
        IList<Modem> GetModems(ModemSearchFilterType filterType, string filterValue);
    }
}
