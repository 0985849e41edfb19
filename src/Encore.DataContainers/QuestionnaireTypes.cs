/*
 * Kinds a QuestionnaireData can carry; unnumbered, so ESS is 0 and FOSQTest is 4.
 */
namespace Encore.DataContainers
{
    public enum QuestionnaireTypes
    {
        ESS,
        FOSQ,
        ShortFOSQ,
        FollowUp,
        FOSQTest
    }
}
