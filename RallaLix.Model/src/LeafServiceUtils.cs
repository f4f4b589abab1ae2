namespace RallaLix.Model
{
    public static class LeafServiceUtils
    {
        /// <summary>
        /// A file version as Windows writes it ("1, 2, 3, 4") in dotted form ("1.2.3.4").
        /// </summary>
        public static string GerVersion(string fileVersion)
        {
            return fileVersion.Replace(",", ".").Replace(" ", string.Empty);
        }
    }
}
