using System;
using System.Collections.Generic;

namespace Encore.DataContainers.Security
{
    /// <summary>
    /// A web-service authentication token with the services it is good for.
    /// </summary>
    public class IssuedAuthenticationToken
    {
        public IssuedAuthenticationToken(string value)
        {
            Value = value;
            Services = new List<int>();
        }

        public string Value { get; private set; }

        public string Username { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime DateExpire { get; set; }

        public DateTime DateCurrent { get; set; }

        /// <summary>
        /// Minutes the token lives after it is created or renewed.
        /// </summary>
        public int DeltaExpire { get; set; }

        public byte[] MachineID { get; set; }

        public IList<int> Services { get; private set; }
    }
}
