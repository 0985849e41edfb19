namespace Encore.DataContainers.People
{
    public class Person
    {
        public int Id { get; set; }
    }
}
