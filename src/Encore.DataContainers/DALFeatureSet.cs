/*
 * Names a set of features by id, with an IsLPPR flag.
 */
namespace Encore.DataContainers
{
    public class DALFeatureSet
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public bool IsLPPR { get; set; }
    }
}
