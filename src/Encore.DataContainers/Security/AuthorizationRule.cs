/*
 * A named rule holding an expression string; nothing in this type evaluates it.
 */
namespace Encore.DataContainers.Security
{
    public class AuthorizationRule
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Expression { get; set; }
    }
}
