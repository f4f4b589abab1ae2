/*
 * Describes the column layout of several database tables as FieldContayner entries keyed by table
 * name and built once in the constructor. The indexer looks up one table's layout, and enumeration
 * walks the stored name and layout pairs.
 */
using System.Collections;
using System.Collections.Generic;

namespace RallaLix.Model.utils
{
    public class NewTBList:IEnumerable
    {
        // 游戏关系表
        public const string NewTBName1 = "FBGames";
        // 网包关系表
        public const string NewTBName2 = "FBNetworks";
        // 用户ALIAS HASH表
        public const string NewTBName3 = "RDHash";
        // 用户密码HASH表
        public const string NewTBName4 = "UsersHash";
        // 用户信息表
        public const string NewTBName5 = "Users";
        // 键值表
        public const string NewTBName6 = "HashTable";


        /// <summary>
        /// Maps each table name to its column layout; this class fills it only in the constructor
        /// and never changes it afterwards.
        /// </summary>
        Dictionary<string, FieldContayner> fields = new Dictionary<string, FieldContayner>();


        /// <summary>
        /// Only five of the six names get an entry, and three of them pass an extra leading column
        /// name (User_ID or KeyID) to FieldContayner.
        /// </summary>
        public NewTBList()
        {
            //FBGAMES 表
            fields[NewTBName1] = new FieldContayner(new string[] { "User_ID", "Game_Name", "Description" }
                                                    , new string[] { "CHAR", "CHAR", "MEMO" });
            //FBNETWORKS 表
            fields[NewTBName2] = new FieldContayner(new string[] { "User_ID","Network_ID"}
                                                    , new string[] {  "CHAR", "CHAR" });
            //RDHASH 表
            fields[NewTBName3] = new FieldContayner("User_ID", new string[] { "User_ID", "Network_ID", "Alias" }
                                                    , new string[] { "CHAR", "CHAR", "CHAR" } );
            //USERSHASH 表
            fields[NewTBName4] = new FieldContayner("User_ID", new string[] { "User_ID", "[Password]" }
                                                    , new string[] { "CHAR", "CHAR" });
            //HashTable 表
            fields[NewTBName6] = new FieldContayner("KeyID", new string[] { "KeyID", "KeyValue" }
                                                    , new string[] { "CHAR", "MEMO" });
        }

        public FieldContayner this[string idx]
        {
            get {
                // Uses the Dictionary indexer, so a name without an entry, such as NewTBName5,
                // throws KeyNotFoundException rather than returning null.
                return fields[idx];
            }
        }

        #region IEnumerable 成员

        public IEnumerator GetEnumerator()
        {
            // Yields KeyValuePair<string, FieldContayner> items boxed as object, since only the
            // non-generic IEnumerable is implemented.
            return fields.GetEnumerator();
        }

        #endregion
    }
}
