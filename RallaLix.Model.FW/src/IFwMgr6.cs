namespace RallaLix.Model.FW
{
    public interface IFwMgr6
    {
        bool AddAppToExcepList(string name, string path);
    }
}
