/*
 * Adds a size check on top of the shared DBConnection singleton. Initialize installs this subclass
 * as the one shared connection, and Instance returns it cast to this type. IsBigDBSize counts the
 * current user's rows in Messages through GetCountRows and compares that count with the
 * DB_SIZE_RESTRICTION setting. A static showMsg state, shared by all callers, sets the showWnd
 * flag to true only on the first check that goes over the limit. A later check under the limit
 * resets that state.
 */
using System;
using System.Data.OleDb;
using System.Data;

using RallaLix.ComServiceClient;
using RallaLix.Model.utils;

using ObdaRa.Utils;

namespace RallaLixUtils.Utils
{
    public class DBConnectionWLimit : DBConnection
    {

        protected DBConnectionWLimit(string dbpath)
            : base(dbpath)
        {

        }

        /// <summary>
        /// The instance is created only when dbConn is still null. If dbConn was already set by
        /// another path, it is kept. Instance's cast then throws unless that object is a
        /// DBConnectionWLimit.
        /// </summary>
        public new static void Initialize(string path)
        {
            if (DBConnection.dbConn == null)
            {
                DBConnection.dbConn = new DBConnectionWLimit(path);
            }
        }

        public static new DBConnectionWLimit Instance
        {
            get
            {
                return ((DBConnectionWLimit)DBConnection.dbConn);
            }
        }

        /// <summary>
        /// Shared across all calls. Count2 means the last check was under the limit, Count0 marks
        /// the first over-limit check, and Count1 marks every later one.
        /// </summary>
        private static ShowMsg showMsg = ShowMsg.Count2;

        /// <summary>
        /// Over the limit, showWnd is set to true, then false, then left untouched. From Count1
        /// neither branch runs, so showWnd keeps whatever value the caller passed in. Example:
        /// counts 120, 130 and 140 against a limit of 100 give true, false, then unchanged, and all
        /// three calls return true. A following count of 90 returns false and resets to Count2. An
        /// exception returns false without changing showMsg.
        /// </summary>
        public bool IsBigDBSize(ref bool showWnd)
        {
            try
            {
                // Get Count of messages
                decimal countRows = GetCountRows();

                if (countRows > RallaLix.Model.Properties.Settings.Default.DB_SIZE_RESTRICTION)
                {
                    // It is first time than limit
                    if ((showMsg == ShowMsg.Count2))
                    {
                        // Update status and notify that we should hanlde it
                        showMsg = ShowMsg.Count0;
                        showWnd = true;
                    }
                    else if (showMsg == ShowMsg.Count0)
                    {
                        // Update status and notify that we should hanlde it
                        showMsg = ShowMsg.Count1;
                        showWnd = false;
                    }

                    return true;
                }
                else
                {
                    // Update status and notify that we should hanlde it
                    showMsg = ShowMsg.Count2;
                    showWnd = false;

                    return false;
                }
            }
            catch (Exception)
            {
                showWnd = false;

                return false;
            }
        }

        /// <summary>
        /// Loads every matching row into a DataTable and returns how many there are. The user id
        /// parameter is the configured user name passed through ToBase64. Any error is logged and
        /// yields 0, which IsBigDBSize treats as under the limit, so that path also resets its
        /// state.
        /// </summary>
        private decimal GetCountRows()
        {
            try
            {
                /* 
                 * Get only count of ours messages
                 * They have 'Messages.User_ID' == Name
                 * */
                string sql = "SELECT * FROM Messages WHERE Messages.User_ID = ?;";
                OleDbCommand cmd = new OleDbCommand(sql, oledbconn);
                cmd.Parameters.AddWithValue("@UserID", ToBase64(DalvaViaConfiguration.Instance.UserSettings.Name));
                OleDbDataAdapter adptr = new OleDbDataAdapter();
                adptr.SelectCommand = cmd;
                DataTable firstTable = CreateDataTable();
                adptr.Fill(firstTable);

                return firstTable.Rows.Count;
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("DBConnection.GetCountRows, Exception: {0}", ex.Message);
                return 0;
            }
        }
    }
}
