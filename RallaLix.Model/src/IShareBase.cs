/*
 * Declares a shared item: a read-only numeric share type, alias, path, network id, access and
 * availability flags, contacts as a plain collection and a hashtable, and data that is read
 * through Data and written through SetData.
 */
using System.Collections;

namespace RallaLix.Model
{
    public interface IShareBase
    {
        #region Properties
        int ShareType { get; }


        string Alias { get; set; }


        string Path { get; set; }


        string NetId { get; set; }


        bool Access { get; set; }


        bool Available { get; set; }


        ICollection Contacts { get; }


        Hashtable ExtContacts { get; }


        string Data { get; }
        #endregion

        #region Methods(1)
        void SetData(string data);
        #endregion
    }
}
