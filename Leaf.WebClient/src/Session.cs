using System;

namespace Leaf.WebClient
{
    /// <summary>
    /// Process-wide session of the page: the local server the page talks to.
    /// </summary>
    public class Session
    {
        private static Session instance = new Session();

        public static Session Instance
        {
            get { return instance; }
        }

        public String Host { get; set; }
    }
}
