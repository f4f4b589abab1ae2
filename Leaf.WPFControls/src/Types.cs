namespace Leaf.WPFControls
{
    public enum NavigateType
    {
        Back,
        Next,
        Cancel
    }

    public enum ForgetAccErrorType
    {
        Pswd,
        Name,
        // The names ForgetAccHelper uses: the user ID box of password recovery and the email box of
        // user name recovery.
        UserName = Pswd,
        Email = Name
    }

    /// <summary>
    /// In the order of CreateAccDialog's input fields.
    /// </summary>
    public enum CreateAccErrorType
    {
        UserName,
        FirstName,
        LastName,
        Email,
        Password,
        RePassword
    }
}
