/*
 * Declares file-backed settings: load by file name, save, and read the file name.
 */
namespace RallaLix.Model
{
    public interface IRDCSettings
    {
        void Save();


        void Load(string fileName);


        string FileName { get; set; }
    }
}
