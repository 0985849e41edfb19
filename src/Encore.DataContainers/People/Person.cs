using System;

namespace Encore.DataContainers.People
{
    public class Person
    {
        public int Id { get; set; }

        public Guid GUID { get; set; }
    }
}
