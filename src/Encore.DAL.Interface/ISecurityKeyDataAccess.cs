/*
 * Stores a user's access key and its dates under a returned long ID, which TryGetKeyValue takes to
 * read them back.
 */
using System;

namespace Encore.DAL.Interface
{
    public interface ISecurityKeyDataAccess
    {
        long StoreAccessKey(string userName, string keyValue, DateTime createdDate, DateTime expirationDate);

        bool TryGetKeyValue(long keyID, out string userName, out string keyValue, out DateTime createdDate, out DateTime expirationDate);
    }
}
