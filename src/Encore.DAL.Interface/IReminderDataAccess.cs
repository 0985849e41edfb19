namespace Encore.DAL.Interface
{
    public interface IReminderDataAccess
    {
    }
}
