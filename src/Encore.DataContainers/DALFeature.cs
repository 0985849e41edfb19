/*
 * Pairs a feature's numeric id with its string tag.
 */
namespace Encore.DataContainers
{
    public class DALFeature
    {
        public int ID { get; set; }

        public string Tag { get; set; }
    }
}
