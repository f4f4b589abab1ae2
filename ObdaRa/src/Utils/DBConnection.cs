/*
 * Wraps one shared OLE DB connection to a Jet database and reads and writes messages, users,
 * history flags, game info and aliases over it. Initialize must run first. It builds the single
 * instance, opens the connection and creates the FBGames and RDHash tables when the schema lacks
 * them, using the column lists held in NewTBList and FieldContayner. Instance returns null until
 * then. Every query binds its values as parameters. The public data methods catch every exception
 * and fall back to null, false, an empty value or a console line instead of throwing. The three
 * message readers share the column layout built by CreateDataTable.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.OleDb;
using NorvaLor.Properties;
using RallaLix.Model.utils;

namespace ObdaRa.Utils
{
	/// <summary>
	/// The constructor is private, so the only instance is the one that Initialize stores in
	/// dbConn.
	/// </summary>
	public class DBConnection: IDisposable
	{
		/// <summary>
		/// Opened in the constructor and closed by Dispose. Every command in the class runs on this
		/// one connection.
		/// </summary>
		private OleDbConnection oledbconn;
		/// <summary>
		/// Set once by Initialize. A later Initialize call with another path keeps the first
		/// instance.
		/// </summary>
		private static DBConnection dbConn = null;

		/// <summary>
		/// Tracks the size-warning state across IsBigDBSize calls. None means the database was last
		/// seen at or under the limit.
		/// </summary>
		private static ShowMsg showMsg = ShowMsg.None;
		/// <summary>
		/// Column definitions for the tables that CreateNewTB may create. It is static, so it is
		/// ready before the first instance is built.
		/// </summary>
		private static NewTBList tbList = new NewTBList();
		
		/// <summary>
		/// Builds the Jet 4.0 connection string around dbpath, opens it and makes sure the extra
		/// tables exist. If Open throws, the exception leaves Initialize and dbConn stays null.
		/// </summary>
		private DBConnection(string dbpath)
		{
			// Share Deny None lets other processes open the same file while this connection is
			// open.
			string cn = @"Data Source=" + dbpath + @";Mode=Share Deny None;" + 
						@"Provider=Microsoft.Jet.OLEDB.4.0;" +
						@"Jet OLEDB:Database Password=<db-password>;" +
						@"Jet OLEDB:Engine Type=5;";

			oledbconn = new OleDbConnection(cn);
			oledbconn.Open();

			// Must come after Open, because CreateNewTB reads the schema and runs DDL on this
			// connection.
			CreateNewTB();
		}

		/// <summary>
		/// Closes the connection if Dispose was never called. Dispose swallows any Close error, so
		/// running it again here after an explicit Dispose does not throw.
		/// </summary>
		~DBConnection()
		{
			Dispose();
		}

		/// <summary>
		/// Only a call made while dbConn is still null builds the instance. Later calls do nothing.
		/// </summary>
		public static void Initialize(string path)
		{
			// Initialize connection
			if (dbConn == null)
			{
				dbConn = new DBConnection(path);
			}
		}

		/// <summary>
		/// Returns null until Initialize has succeeded.
		/// </summary>
		public static DBConnection Instance
		{
			get
			{
				return dbConn;
			}
		}

		/// <summary>
		/// Reports whether the current user's message count exceeds the DB_SIZE_RESTRICTION
		/// setting, and sets showWnd to say whether to warn now. Over the limit, showMsg moves from
		/// None to Yes (showWnd true), then from Yes to No (showWnd false). Once at No it stays
		/// there and leaves showWnd as passed in. Example: with a limit of 100, three calls at 150
		/// rows give true, false, then unchanged. Falling to the limit or below resets the state to
		/// None.
		/// </summary>
		public bool IsBigDBSize(ref bool showWnd)
		{
			try
			{
				// GetCountRows returns 0 on failure, so a failed count reads as under the limit
				// and resets showMsg.
				decimal cntRows = GetCountRows();

				if (cntRows > Settings.Default.DB_SIZE_RESTRICTION)
				{
					if (ShowMsg.None == showMsg)
					{
						showMsg = ShowMsg.Yes;
						showWnd = true;
					}
					else if (ShowMsg.Yes == showMsg)
					{
						showMsg = ShowMsg.No;
						showWnd = false;
					}

					return true;
				}
				else
				{
					showMsg = ShowMsg.None;
					showWnd = false;
					return false;
				}
			}
			catch(Exception)
			{
				showWnd = false;
				return false;
			}
		}

		/// <summary>
		/// Counts rows by loading every Messages row of the user named in DalvaViaConfiguration's
		/// user settings into a DataTable and taking Rows.Count. Any error, including missing
		/// settings, is logged and gives 0.
		/// </summary>
		private decimal GetCountRows()
		{
			try
			{
				string commandString = "SELECT * FROM Messages " + 
					@"WHERE Messages.User_ID = @userId;";

				OleDbCommand commandSource = new OleDbCommand(commandString, oledbconn);
				// A null user name is sent as an empty string, which matches no user.
				commandSource.Parameters.AddWithValue("@userId", (object)DalvaViaConfiguration.Instance.UserSettings.Name ?? string.Empty);
				OleDbDataAdapter adapter = new OleDbDataAdapter();
				adapter.SelectCommand = commandSource;

				// Fill puts matching result columns into the predeclared ones by name and adds any
				// other selected columns.
				DataTable msgTable = CreateDataTable();

				adapter.Fill(msgTable);
				
				return msgTable.Rows.Count;
			}
			catch(Exception ex)
			{
				Configuration.ToConsole("DBConnection.GetCountRows, Exception: {0}",
					ex.Message);
				return 0;
			}
		}

		/// <summary>
		/// For FBGames and RDHash, builds a CREATE TABLE statement from the NewTBList columns when
		/// the schema has no table of that name. Example for RDHash: "CREATE TABLE RDHash (User_ID
		/// CHAR, Network_ID CHAR, Alias CHAR );".
		/// </summary>
		private void CreateNewTB()
		{
			try
			{
				// FBGames, RDHash
				foreach (string tbName in new string[] { NewTBList.NewTBName1, NewTBList.NewTBName3 })
				if (! IsValideTbl(tbName))
				{
					string cmd = @"CREATE TABLE " + tbName + @" (";
					
					// The ternary puts ", " after every column but the last, which gets a plain
					// space.
					for (int i = 0; i < tbList[tbName].Lenght; i++)
					{
						cmd += @"" + tbList[tbName][i][0] + @" " + tbList[tbName][i][1] + 
							   (i + 1 < tbList[tbName].Lenght ?  @", " : @" ");
					}

					cmd += @");";

					OleDbCommand commandSource = new OleDbCommand(cmd, oledbconn);
					commandSource.ExecuteNonQuery();
				}
			}
			catch(Exception ex)
			{
				// One try wraps the loop, so a failure skips any table not yet handled. The error
				// is only logged, and construction still succeeds.
				Configuration.ToConsole("DBConnection.CreateNewTB, Exception: {0}", 
										ex.Message);
			}
		}

		/// <summary>
		/// Compares tblName exactly and case-sensitively against TABLE_NAME in the schema's Tables
		/// collection. It re-reads the schema on every call.
		/// </summary>
		private bool IsValideTbl(string tblName)
		{
			DataTable dsT = GetTables();

			foreach (DataRow row in dsT.Rows)
			{
				if ( (string)row["TABLE_NAME"] == tblName )
				{
					return true;
				}
			}

			return false;
		}

		private DataTable GetTables()
		{
			DataTable dsT = oledbconn.GetSchema("Tables");
			return dsT;
		}

		/// <summary>
		/// Returns every message between ownerId and partnerId in the CreateDataTable layout, or
		/// null on any error. The inner join on Users drops messages whose User_ID has no Users
		/// row.
		/// </summary>
		public DataTable GetAllMessages(string ownerId, string partnerId)
		{
			try
			{
				string commandString = "SELECT Messages.User_ID, Messages.Partner_ID, Messages.Messages, " + 
						@"Messages.Date, Messages.IsIncomming FROM Messages " +
						@"INNER JOIN Users ON Messages.User_ID = Users.User_ID " +
						@"WHERE (((Messages.User_ID)=@ownerId) " +
						@"AND ((Messages.Partner_ID)=@partnerId));";

				OleDbCommand commandSource = new OleDbCommand(commandString, oledbconn);
				// OLE DB binds parameters by position, so the Add order must match the order of
				// the placeholders in the SQL text.
				commandSource.Parameters.AddWithValue("@ownerId", ownerId ?? string.Empty);
				commandSource.Parameters.AddWithValue("@partnerId", partnerId ?? string.Empty);
				OleDbDataAdapter adapter = new OleDbDataAdapter();
				adapter.SelectCommand = commandSource;

				DataTable msgTable = CreateDataTable();

				adapter.Fill(msgTable);
				
				return msgTable;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Same as GetAllMessages, limited to rows whose IsIncomming is True.
		/// </summary>
		public DataTable GetInMessages(string ownerId, string partnerId)
		{
			try
			{
				string commandString = "SELECT Messages.User_ID, Messages.Partner_ID, Messages.Messages, " + 
						@"Messages.Date, Messages.IsIncomming FROM Messages " +
						@"INNER JOIN Users ON Messages.User_ID = Users.User_ID " +
						@"WHERE (((Messages.User_ID)=@ownerId) " +
						@"AND ((Messages.Partner_ID)=@partnerId) " + 
						@"AND ((Messages.IsIncomming)=True));";

				OleDbCommand commandSource = new OleDbCommand(commandString, oledbconn);
				commandSource.Parameters.AddWithValue("@ownerId", ownerId ?? string.Empty);
				commandSource.Parameters.AddWithValue("@partnerId", partnerId ?? string.Empty);
				OleDbDataAdapter adapter = new OleDbDataAdapter();
				adapter.SelectCommand = commandSource;

				DataTable msgTable = CreateDataTable();

				adapter.Fill(msgTable);
				
				return msgTable;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Same as GetAllMessages, limited to rows whose IsIncomming is False.
		/// </summary>
		public DataTable GetOutMessages(string ownerId, string partnerId)
		{
			try
			{
				string commandString = "SELECT Messages.User_ID, Messages.Partner_ID, Messages.Messages, " + 
						@"Messages.Date, Messages.IsIncomming FROM Messages " +
						@"INNER JOIN Users ON Messages.User_ID = Users.User_ID " +
						@"WHERE (((Messages.User_ID)=@ownerId) " +
						@"AND ((Messages.Partner_ID)=@partnerId) " +
						@"AND ((Messages.IsIncomming)=False));";

				OleDbCommand commandSource = new OleDbCommand(commandString, oledbconn);
				commandSource.Parameters.AddWithValue("@ownerId", ownerId ?? string.Empty);
				commandSource.Parameters.AddWithValue("@partnerId", partnerId ?? string.Empty);
				OleDbDataAdapter adapter = new OleDbDataAdapter();
				adapter.SelectCommand = commandSource;

				DataTable msgTable = CreateDataTable();

				adapter.Fill(msgTable);
				
				return msgTable;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Runs two independent steps. It first tries to add ownerId to Users so that the readers'
		/// join on Users can find the message. Any failure there is logged, and the message insert
		/// still runs.
		/// </summary>
		public void AddMessage(string ownerId, string partnerId, string message, DateTime date, bool IsIncomming)
		{
			try
			{
				string cmd = "INSERT INTO Users ( User_ID ) VALUES (@ownerId);";

				OleDbCommand commandSource = new OleDbCommand(cmd, oledbconn);
				commandSource.Parameters.AddWithValue("@ownerId", ownerId ?? string.Empty);
				commandSource.ExecuteNonQuery();
			}
			catch(Exception ex)
			{ 
				Configuration.ToConsole("DBConnection.AddMessage, Exception: {0}", 
										ex.Message);
			}

			try
			{
				/*
					User_ID Partner_ID Messages Date IsIncomming
				*/

				string cmd = 
					"INSERT INTO Messages ( User_ID, Partner_ID, Messages, [Date], IsIncomming ) " +
					"VALUES (@ownerId, @partnerId, @message, @date, @IsIncomming);";

				OleDbCommand commandSource = new OleDbCommand(cmd, oledbconn);

				// These are positional too, in the order of the VALUES list. Unlike most methods
				// here, null arguments are not replaced with empty strings.
				commandSource.Parameters.Add("@ownerId", ownerId);
				commandSource.Parameters.Add("@partnerId", partnerId);
				commandSource.Parameters.Add("@message", message);
				// The date is passed as date.ToString(), whose text follows the current culture.
				// RemoveMessage needs matching text to find the row.
				commandSource.Parameters.Add("@date", date.ToString());
				commandSource.Parameters.Add("@IsIncomming", IsIncomming).DbType = DbType.Boolean;
				
				OleDbDataAdapter adapter = new OleDbDataAdapter();

				// Msg 
				DataTable msgTable = new DataTable("Messages");

				msgTable.Columns.Add("User_ID", System.Type.GetType("System.String"));
				msgTable.Columns.Add("Partner_ID", System.Type.GetType("System.String"));
				msgTable.Columns.Add("Messages", System.Type.GetType("System.String"));
				msgTable.Columns.Add("Date", System.Type.GetType("System.String"));
				msgTable.Columns.Add("IsIncomming", System.Type.GetType("System.Boolean"));

				DataRow row = msgTable.NewRow();
				row["User_ID"] = ownerId;
				row["Partner_ID"] = partnerId;
				row["Messages"] = message;
				row["Date"] = date.ToString();
				row["IsIncomming"] = IsIncomming;

				msgTable.Rows.Add(row);

				// The single row is in the Added state, so Update runs InsertCommand once for it.
				// The command's parameters already hold the values, so no source-column mapping is
				// needed.
				adapter.InsertCommand = commandSource;
				adapter.Update(msgTable);
			}
			catch(Exception ex)
			{
				Configuration.ToConsole("DBConnection.AddMessage, Exception: {0}", 
										ex.Message);
			}
		}

		/// <summary>
		/// Deletes the owner/partner messages whose Date equals the given text. The whole row is
		/// removed, not just the listed fields. Errors are swallowed silently.
		/// </summary>
		public void RemoveMessage(string ownerId, string partnerId, string date)
		{
			try
			{
				string cmd = 
					"DELETE Messages.User_ID, Messages.Partner_ID, Messages.Date " +
					"FROM Messages WHERE (((Messages.User_ID)=@ownerId) " + 
					"AND ((Messages.Partner_ID)=@partnerId) " + 
					"AND ((Messages.Date)=@date));";
				
				OleDbCommand commandSource = new OleDbCommand(cmd, oledbconn);
				commandSource.Parameters.AddWithValue("@ownerId", ownerId ?? string.Empty);
				commandSource.Parameters.AddWithValue("@partnerId", partnerId ?? string.Empty);
				commandSource.Parameters.AddWithValue("@date", date ?? string.Empty);

				commandSource.ExecuteNonQuery();
			}
			catch{}
		}

		/// <summary>
		/// Deletes every message between the two ids, whatever their IsIncomming value.
		/// </summary>
		public void RemoveAllMessages(string ownerId, string partnerId)
		{
			try
			{
				string cmd = 
					"DELETE Messages.User_ID, Messages.Partner_ID " +
					"FROM Messages WHERE (((Messages.User_ID)=@ownerId) " + 
					"AND ((Messages.Partner_ID)=@partnerId));";
				
				OleDbCommand commandSource = new OleDbCommand(cmd, oledbconn);
				commandSource.Parameters.AddWithValue("@ownerId", ownerId ?? string.Empty);
				commandSource.Parameters.AddWithValue("@partnerId", partnerId ?? string.Empty);

				commandSource.ExecuteNonQuery();
			}
			catch{}
		}

		/// <summary>
		/// Deletes only the incoming (true) or only the outgoing (false) messages between the two
		/// ids.
		/// </summary>
		public void RemoveAllMessages(string ownerId, string partnerId, bool IsIncomming)
		{
			try
			{
				string cmd = 
					"DELETE Messages.User_ID, Messages.Partner_ID, Messages.IsIncomming " +
					"FROM Messages WHERE (((Messages.User_ID)=@ownerId) " + 
					"AND ((Messages.Partner_ID)=@partnerId) " + 
					"AND ((Messages.IsIncomming)=@IsIncomming));";
				
				OleDbCommand commandSource = new OleDbCommand(cmd, oledbconn);
				commandSource.Parameters.AddWithValue("@ownerId", ownerId ?? string.Empty);
				commandSource.Parameters.AddWithValue("@partnerId", partnerId ?? string.Empty);
				commandSource.Parameters.AddWithValue("@IsIncomming", IsIncomming);

				commandSource.ExecuteNonQuery();
			}
			catch{}
		}

		/// <summary>
		/// Works as insert-then-update. It first tries to add a History row for partnerId and
		/// ignores any failure. It then sets IsHistory on every row with that Partner_ID, so the
		/// flag is written whether or not the row already existed.
		/// </summary>
		public void SetHistoryFlag(string partnerId, bool IsHistory)
		{
			try
			{
				string cmd = "INSERT INTO History ( Partner_ID ) VALUES (@partnerId);";

				OleDbCommand commandSource = new OleDbCommand(cmd, oledbconn);
				commandSource.Parameters.AddWithValue("@partnerId", partnerId ?? string.Empty);
				commandSource.ExecuteNonQuery();
			}
			catch{}
			
			try
			{
				/*
					History_ID Partner_ID IsHistory
				*/

				string cmd = 
					"UPDATE History SET History.IsHistory = @IsHistory " + 
					@"WHERE (((History.Partner_ID)=@partnerId));";
				
				OleDbCommand commandSource = new OleDbCommand(cmd, oledbconn);
				// Bound in the order of the UPDATE placeholders: IsHistory first, then partnerId.
				commandSource.Parameters.AddWithValue("@IsHistory", IsHistory);
				commandSource.Parameters.AddWithValue("@partnerId", partnerId ?? string.Empty);

				commandSource.ExecuteNonQuery();
			}
			catch{}
		}

		/// <summary>
		/// Reads IsHistory from the first matching row. No row, a DBNull flag (the bool cast
		/// throws) or any other error gives false.
		/// </summary>
		public bool GetHistoryFlag(string partnerId)
		{
			try
			{
				string commandString = "SELECT History.Partner_ID, History.IsHistory FROM History " +
													@"WHERE (((History.Partner_ID)=@partnerId));";

				OleDbCommand commandSource = new OleDbCommand(commandString, oledbconn);
				commandSource.Parameters.AddWithValue("@partnerId", partnerId ?? string.Empty);
				OleDbDataAdapter adapter = new OleDbDataAdapter();
				adapter.SelectCommand = commandSource;

				DataTable historyTable = new DataTable("History");
				historyTable.Columns.Add("Partner_ID", System.Type.GetType("System.String"));
				historyTable.Columns.Add("IsHistory", System.Type.GetType("System.Boolean"));

				adapter.Fill(historyTable);
				
				return (bool)historyTable.Rows[0]["IsHistory"];
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the Password of the first matching Users row. No match, a DBNull password (the
		/// string cast throws) or any other error gives an empty string.
		/// </summary>
		public string GetPassword(string userId)
		{
			try
			{
				string commandString = 
					"SELECT Users.User_ID, Users.Password FROM Users " + 
					@"WHERE (((Users.User_ID)=@userId));";

				OleDbCommand commandSource = new OleDbCommand(commandString, oledbconn);
				commandSource.Parameters.AddWithValue("@userId", userId ?? string.Empty);
				OleDbDataAdapter adapter = new OleDbDataAdapter();
				adapter.SelectCommand = commandSource;

				DataTable passwordTable = new DataTable("Users");
				passwordTable.Columns.Add("User_ID", System.Type.GetType("System.String"));
				passwordTable.Columns.Add("Password", System.Type.GetType("System.String"));

				adapter.Fill(passwordTable);

				return (string)passwordTable.Rows[0]["Password"];
			}
			catch(Exception)
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Maps each User_ID to its Password text, with DBNull turned into an empty string by
		/// ToString. A repeated User_ID makes Hashtable.Add throw, and the catch then returns the
		/// entries added so far.
		/// </summary>
		public Hashtable GetUsers()
		{
			Hashtable users = new Hashtable();

			try
			{
				string commandString = 
					"SELECT Users.User_ID, Users.Password FROM Users;";
					
				OleDbCommand commandSource = new OleDbCommand(commandString, oledbconn);
				OleDbDataAdapter adapter = new OleDbDataAdapter();
				adapter.SelectCommand = commandSource;

				DataTable usersTable = new DataTable("Users");
				usersTable.Columns.Add("User_ID", System.Type.GetType("System.String"));
				usersTable.Columns.Add("Password", System.Type.GetType("System.String"));

				adapter.Fill(usersTable);

				foreach (DataRow row in usersTable.Rows)
				{
					users.Add(row["User_ID"].ToString(), row["Password"].ToString());
				}

				return users;
			}
			catch
			{
				return users;
			}
		}

		/// <summary>
		/// Tries an insert first. If that throws for any reason, it falls back to updating the
		/// password of the existing User_ID row. Errors in the update are swallowed.
		/// </summary>
		public void SetUser(string userId, string password)
		{
			/*
				User_ID [Password]
			*/
			try
			{
				string cmd = "INSERT INTO Users ( User_ID, [Password] ) " +
							@"VALUES (@userId, @password);";

				OleDbCommand commandSource = new OleDbCommand(cmd, oledbconn);
				commandSource.Parameters.AddWithValue("@userId", userId ?? string.Empty);
				commandSource.Parameters.AddWithValue("@password", password ?? string.Empty);
				commandSource.ExecuteNonQuery();
			}
			catch
			{
				try
				{
					string cmd = 
						"UPDATE Users SET Users.[Password] = @password " + 
						@"WHERE (((Users.User_ID)=@userId));";
				
					OleDbCommand commandSource = new OleDbCommand(cmd, oledbconn);
					commandSource.Parameters.AddWithValue("@password", password ?? string.Empty);
					commandSource.Parameters.AddWithValue("@userId", userId ?? string.Empty);

					commandSource.ExecuteNonQuery();
				}
				catch{}
			}
		}

		public void RemoveUser(string userId)
		{
			try
			{
				string cmd = 
					"DELETE Messages.User_ID FROM Messages " +
					@"WHERE (((Messages.User_ID)=@userId));";
				
				OleDbCommand commandSource = new OleDbCommand(cmd, oledbconn);
				commandSource.Parameters.AddWithValue("@userId", userId ?? string.Empty);

				commandSource.ExecuteNonQuery();

				cmd = 
					"DELETE Users.User_ID FROM Users " +
					@"WHERE (((Users.User_ID)=@userId));";

				commandSource.CommandText = cmd;
				commandSource.ExecuteNonQuery();
			}
			catch{}
		}


		/// <summary>
		/// Returns {Game_Name, Description} from the first FBGames row for userId, trimmed, with
		/// DBNull read as empty. It returns an empty array when there is no row and a two-element
		/// array of nulls on any error, so callers must check both Length and null.
		/// </summary>
		public string[] GetGameInfo(string userId)
		{
			try
			{
				Configuration.ToConsole("GetGameInfo( {0} )", userId);

				string commandString = "SELECT FBGames.User_ID, FBGames.Game_Name, FBGames.Description " +
										"FROM FBGames " +
										@"WHERE (((FBGames.User_ID)=@userId));";
				
				OleDbCommand commandSource = new OleDbCommand(commandString, oledbconn);
				commandSource.Parameters.AddWithValue("@userId", userId ?? string.Empty);
				OleDbDataAdapter adapter = new OleDbDataAdapter();
				adapter.SelectCommand = commandSource;

				// User_ID is not predeclared; Fill adds it from the result columns.
				DataTable gameInfoTable = new DataTable("FBGames");
				
				gameInfoTable.Columns.Add("Game_Name", System.Type.GetType("System.String"));
				gameInfoTable.Columns.Add("Description", System.Type.GetType("System.String"));

				adapter.Fill(gameInfoTable);

				if (gameInfoTable.Rows.Count != 0)
				{
					Configuration.ToConsole("GetGameInfo( {0} ) = '{1}, {2}'", 
											userId,
											gameInfoTable.Rows[0]["Game_Name"].ToString().Trim(),
											gameInfoTable.Rows[0]["Description"].ToString().Trim());

					return 	new string[] 
					{
							gameInfoTable.Rows[0]["Game_Name"] != DBNull.Value ? 
							((string)gameInfoTable.Rows[0]["Game_Name"]).Trim() : 
							string.Empty, 	
						
							gameInfoTable.Rows[0]["Description"] != DBNull.Value ? 
							((string)gameInfoTable.Rows[0]["Description"]).Trim() : 
							string.Empty
					};
				}
				else
				{
					return new string[0];
				}
			}
			catch
			{
				return new string[2];
			}
		}

		/// <summary>
		/// Works as an upsert through a DataAdapter by loading the user's FBGames rows first. With
		/// none, it adds a row so Update runs insertCmd. Otherwise it edits the first row so Update
		/// runs updateCmd. insertCmd's parameters carry fixed values, while updateCmd's read the
		/// row's columns through their source-column names.
		/// </summary>
		public void SetGameInfo(string userId, string gameName, string Description)
		{
			try
			{
				/*** Select ***/
				string commandString = "SELECT FBGames.User_ID, FBGames.Game_Name, FBGames.Description " +
					"FROM FBGames " +
					@"WHERE (((FBGames.User_ID)=@userId));";
				
				OleDbCommand commandSource = new OleDbCommand(commandString, oledbconn);
				commandSource.Parameters.AddWithValue("@userId", userId ?? string.Empty);

				/*** Insert ***/
				string cmd = 
					"INSERT INTO FBGames ( User_ID, Game_Name, Description ) " +
							@"VALUES (@userId, @GameName, @Description);";

				OleDbCommand insertCmd = new OleDbCommand(cmd, oledbconn);

				insertCmd.Parameters.Add("@userId", userId);
				insertCmd.Parameters.Add("@GameName", gameName);
				insertCmd.Parameters.Add("@Description", Description);

				/*** Update ***/
				cmd = @"UPDATE FBGames SET Game_Name = @GameName, Description = @Description WHERE User_ID = @userId;";

				OleDbCommand updateCmd = new OleDbCommand(cmd, oledbconn);

				// The sizes come from the current string lengths, so gameName, Description and
				// userId must not be null. Otherwise .Length throws before anything is written,
				// and the error is only logged.
				updateCmd.Parameters.Add("@GameName", OleDbType.BSTR, gameName.Length, "Game_Name");
				updateCmd.Parameters.Add("@Description", OleDbType.BSTR, Description.Length, "Description");
				updateCmd.Parameters.Add("@userId", OleDbType.BSTR, userId.Length, "User_ID");
				
				OleDbDataAdapter adapter = new OleDbDataAdapter();

				adapter.SelectCommand = commandSource;

				DataTable gameInfoTable = new DataTable("FBGames");
				
				gameInfoTable.Columns.Add("User_ID", System.Type.GetType("System.String"));
				gameInfoTable.Columns.Add("Game_Name", System.Type.GetType("System.String"));
				gameInfoTable.Columns.Add("Description", System.Type.GetType("System.String"));

				adapter.Fill(gameInfoTable);

				if (gameInfoTable.Rows.Count == 0)
				{
					DataRow row = gameInfoTable.NewRow();
					row["User_ID"] = userId;
					row["Game_Name"] = gameName;
					row["Description"] = Description;

					// A row in the Added state makes Update run InsertCommand.
					gameInfoTable.Rows.Add(row);
					adapter.InsertCommand = insertCmd;
				}
				else
				{
					// Editing the loaded row marks it Modified, which makes Update run
					// UpdateCommand. Other matching rows stay unchanged.
					gameInfoTable.Rows[0]["User_ID"] =	userId;
					gameInfoTable.Rows[0]["Game_Name"] = gameName;
					gameInfoTable.Rows[0]["Description"] = Description;
					
					adapter.UpdateCommand = updateCmd;
				}

				adapter.Update(gameInfoTable);

			}
			catch(Exception ex)
			{
				Configuration.ToConsole("DBConnection.SetGameInfo, Exception: {0}", 
										ex.Message);
			}
		}
		
		/// <summary>
		/// Deletes the user's FBGames rows. Errors are swallowed.
		/// </summary>
		public void RemoveGame(string userId)
		{
			try
			{
				string cmd = 
					"DELETE FBGames.User_ID FROM FBGames " +
					@"WHERE (((FBGames.User_ID)=@userId));";
				
				OleDbCommand commandSource = new OleDbCommand(cmd, oledbconn);
				commandSource.Parameters.AddWithValue("@userId", userId ?? string.Empty);

				commandSource.ExecuteNonQuery();
			}
			catch{}
		}

		/// <summary>
		/// The alias last set for the user, or an empty string.
		/// </summary>
		public string GetAlias(string userId)
		{
			try
			{
				string commandString = "SELECT RDHash.Alias FROM RDHash WHERE RDHash.User_ID = @userId;";

				OleDbCommand commandSource = new OleDbCommand(commandString, oledbconn);
				commandSource.Parameters.AddWithValue("@userId", userId ?? string.Empty);
				OleDbDataAdapter adapter = new OleDbDataAdapter();
				adapter.SelectCommand = commandSource;

				// No columns are predeclared, so Fill creates Alias from the result. A DBNull
				// alias reads as an empty string through ToString.
				DataTable aliasTable = new DataTable(NewTBList.NewTBName3);
				adapter.Fill(aliasTable);

				return aliasTable.Rows.Count != 0 ? aliasTable.Rows[0]["Alias"].ToString() : string.Empty;
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Updates the user's row, or inserts one when there is none. Parameters are in the same
		/// order in both statements.
		/// </summary>
		public void SetAlias(string userId, string netId, string alias)
		{
			try
			{
				string cmd = "UPDATE RDHash SET Network_ID = @netId, Alias = @alias WHERE User_ID = @userId;";

				OleDbCommand commandSource = new OleDbCommand(cmd, oledbconn);
				commandSource.Parameters.AddWithValue("@netId", netId ?? string.Empty);
				commandSource.Parameters.AddWithValue("@alias", alias ?? string.Empty);
				commandSource.Parameters.AddWithValue("@userId", userId ?? string.Empty);

				// ExecuteNonQuery returns the affected row count. 0 means the user has no RDHash
				// row yet, so the same command and parameters are reused for the insert.
				if (commandSource.ExecuteNonQuery() == 0)
				{
					commandSource.CommandText = "INSERT INTO RDHash ( Network_ID, Alias, User_ID ) VALUES (@netId, @alias, @userId);";
					commandSource.ExecuteNonQuery();
				}
			}
			catch(Exception ex)
			{
				Configuration.ToConsole("DBConnection.SetAlias, Exception: {0}", 
										ex.Message);
			}
		}

		/// <summary>
		/// Each call returns a new five-column Messages table, with Date as text and IsIncomming as
		/// Boolean, so returned tables are never shared.
		/// </summary>
		private DataTable CreateDataTable()
		{
			DataTable msgTable = new DataTable("Messages");

			msgTable.Columns.Add("User_ID", System.Type.GetType("System.String"));
			msgTable.Columns.Add("Partner_ID", System.Type.GetType("System.String"));
			msgTable.Columns.Add("Messages", System.Type.GetType("System.String"));
			msgTable.Columns.Add("Date", System.Type.GetType("System.String"));
			msgTable.Columns.Add("IsIncomming", System.Type.GetType("System.Boolean"));

			return msgTable;
		}

		#region IDisposable Members
		/// <summary>
		/// Closes the shared connection and ignores Close errors. dbConn is not cleared, so
		/// Instance still returns this object afterwards.
		/// </summary>
		public void Dispose()
		{
			try
			{
				oledbconn.Close();
			}
			catch{}
		}
		#endregion
	}

	/// <summary>
	/// States of the IsBigDBSize warning cycle: None, then Yes after the first warning, then No.
	/// </summary>
	public enum ShowMsg : int {Yes = 0, No = 1, None = 2}

	/// <summary>
	/// Maps each extra table name to its column names and Jet type names. The indexer returns null
	/// for an unknown name.
	/// </summary>
	public class NewTBList
	{
		public const string NewTBName1 = "FBGames";
		public const string NewTBName2 = "FBNetworks";
		public const string NewTBName3 = "RDHash";

		private Hashtable fields = new Hashtable();

		public NewTBList()
		{
			fields[NewTBName1] = new FieldContayner(new string[]{"User_ID", "Game_Name", "Description"},
													new string[]{"CHAR", "CHAR", "MEMO"});
			fields[NewTBName2] = new FieldContayner(new string[]{"User_ID", "Network_ID"},
													new string[]{"CHAR", "CHAR"});
			fields[NewTBName3] = new FieldContayner(new string[]{"User_ID", "Network_ID", "Alias"},
													new string[]{"CHAR", "CHAR", "CHAR"});
		}

		public FieldContayner this [string idx]
		{
			get
			{
				return (FieldContayner)fields[idx];
			}
		}
	}

	/// <summary>
	/// Holds two parallel arrays giving each column's name and type. They must be the same length
	/// for the indexer to work.
	/// </summary>
	public class FieldContayner
	{
		private string[] fieldsName = null;
		private string[] fieldsType = null;

		public FieldContayner(string[] fieldsName, string[] fieldsType)
		{
			this.fieldsName = fieldsName;
			this.fieldsType = fieldsType;
		}

		/// <summary>
		/// Column count, taken from the names array; 0 when that array is null.
		/// </summary>
		public int Lenght
		{
			get
			{
				return this.fieldsName != null ? this.fieldsName.Length : 0;
			}
		}
		
		/// <summary>
		/// Get returns a new {name, type} pair on each call, so changing it leaves the container
		/// unchanged. Set writes the name, and the type only when value has a second element.
		/// </summary>
		public string[] this [int idx]
		{
			get
			{
				return new string[2] {fieldsName[idx], fieldsType[idx]};
			}
			
			set
			{
				fieldsName[idx] = value[0];

				if (value.Length > 1)
					fieldsType[idx] = value[1];
			}
		}
	}
}
