namespace Encore.DAL.Interface
{
    /// <summary>
    /// Saves a data container under a user's name.
    /// </summary>
    public interface IDataSave<T>
    {
        void Save(T dataContainer, string username);
    }
}
