namespace RallaLix.Model
{
    public enum TypeOfShare
    {
        VirtualPrivateNetwork,
        X_BOX,
        WM_PLAYER
    }

    /// <summary>
    /// One kind of share a network offers, and whether its members are allowed to use it.
    /// </summary>
    public class ShareType
    {
        public ShareType(TypeOfShare typeOfShare)
        {
            TypeOfShare = typeOfShare;
        }

        public TypeOfShare TypeOfShare { get; private set; }

        public bool IsPermissions { get; set; }
    }
}
