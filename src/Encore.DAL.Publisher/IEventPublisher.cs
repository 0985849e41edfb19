/*
 * Passes an event object on to its listeners; FrameworkEventPublisher implements this.
 */
namespace Encore.DAL.Publisher
{
    public interface IEventPublisher
    {
        void Publish(object frameworkEvent);
    }
}
