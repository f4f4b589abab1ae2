namespace client.ui
{
    /// <summary>
    /// The page LookupForm shows: the search running, the list of matches, the invitation by
    /// e-mail offered when an e-mail search finds nobody, or nothing found.
    /// </summary>
    public enum LookUpPage { Progress, Select, Email, None };
    /// <summary>
    /// What the search patterns hold: a user id, a first and last name, or an e-mail address.
    /// </summary>
    public enum LookUpType { UserId, FLName, Email };

    /// <summary>
    /// The owner of a LookupForm; it takes the contact the user picked and returns false to keep
    /// the form open.
    /// </summary>
    public interface ILookupContainer
    {
        bool OnLookup(RallaLix.VellaVel.Contact contact);
    }
}
