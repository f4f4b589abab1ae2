/*
 * Keeps the local list of shares in memory and on disk, tracks the shares that remote peers have
 * published (stored per peer), and builds and parses the pipe-delimited text protocol exchanged
 * with peers through UserConnection. InitUserData sets the paths and user names, then loads share
 * type definitions and saved shares from the shares folder under DefaultPath. AddShare,
 * RemoveShare and the Allow/Disallow methods keep that folder in step with memory. Outgoing
 * requests are built by the GetRequest helpers and sent through UserConnection. Incoming text goes
 * to Response, which splits it into lines, dispatches on the first field, collects replies and
 * reports events to the host through the callback delegate as a Hashtable keyed by typeCallback.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

using System.Xml;

using RallaLix.Model;
using RallaLix.Model.utils;
using RallaLix.Model.Collection;
using RallaLix.Model.Properties;

namespace LeafShareManager.p2p.Share
{
  #region ShareManager

  /// <summary>
  /// One instance both sends requests to peers and answers theirs in Response. The remShares,
  /// networks and games tables are cleared on every StopServer, while shares and hashShareTypes
  /// stay filled until Dispose.
  /// </summary>
  public class ShareManager
  {
    #region Variables 

    #region Static
    /// <summary>
    /// Peers on protocol version 3 or above receive the subusername as userId plus the
    /// connectionVersion suffix. Peers on older versions receive the plain username and no suffix.
    /// </summary>
    private const int minVersionToSupportMultisessions = 3;
    /// <summary>
    /// Formatted with the peer's version, so version 3 yields "|connectionVersion=3". The receiving
    /// side reads it back in GetProtocolVer by splitting on '='.
    /// </summary>
    private const string multiSessionProtocolApdxTmpl = "|connectionVersion={0}";
    #endregion

    #region Private
    /// <summary>
    /// Created in the constructor but only started by StartServer.
    /// </summary>
    private ServerThread      server        = null;      
    /// <summary>
    /// The server thread watches this event: setting it asks the thread to stop.
    /// </summary>
    private ManualResetEvent  stopThread    = null;
    /// <summary>
    /// StopServer waits on this event, up to THREAD_SLEEP_5000, for the server thread to confirm it
    /// has stopped. StartServer resets both events so a restart begins unsignalled.
    /// </summary>
    private ManualResetEvent  stoppedThread = null;

    /// <summary>
    /// The host's event sink. It is invoked through DynamicInvoke with a single Hashtable argument.
    /// Every event path checks it for null, so a null init callback simply suppresses events.
    /// </summary>
    private Delegate callback = null;
    /// <summary>
    /// The local shares. LoadShares fills it from disk, and it changes only through AddShare,
    /// RemoveShare and RemoveAllShares.
    /// </summary>
    private ShareCollection shares       = new ShareCollection(false);
    /// <summary>
    /// Keyed by the share type number as a string, one entry per XML file in shares\config\types.
    /// Hashtable.Add throws on a duplicate key, and the catch in LoadShareTypes then ends the loop.
    /// </summary>
    private Hashtable hashShareTypes     = new Hashtable();
    /// <summary>
    /// Root of the on-disk layout shares\list\&lt;type&gt;\&lt;share name&gt;\, where each share's
    /// files are named &lt;NetId&gt;share.xml and &lt;NetId&gt;access.xml.
    /// </summary>
    private string    defaultPath        = string.Empty;
    private string    appData            = string.Empty;
    /// <summary>
    /// Remote shares per peer: the key is the user id and the value is a ShareCollection that may
    /// mix several networks. Writes go through ChangeRemoteSharesList while holding the table's
    /// SyncRoot lock.
    /// </summary>
    private Hashtable remShares = new Hashtable();
    /// <summary>
    /// Networks known to this manager. Adding, removing and both user-state checks hold its
    /// SyncRoot lock.
    /// </summary>
    private NetworkCollection networks  = new NetworkCollection();

    // key - user id, value - game info
    private Hashtable games = new Hashtable();

    private string multiSessionProtocolApdx = string.Empty;
    
    /// <summary>
    /// Sent as userId to peers on protocol versions below 3. Both this field and subusername are
    /// set only by InitUserData.
    /// </summary>
    private string username = string.Empty;
    private string subusername = string.Empty;    

    #endregion    

    #endregion

    #region Init ShareManager

    #region Initialization

    /// <summary>
    /// Both events are created unsignalled and handed to the ServerThread together with
    /// startcallback, but the thread is not started here; StartServer must be called.
    /// UserConnection.Initilize receives this instance before any user data is loaded, so
    /// InitUserData should follow before traffic is handled.
    /// </summary>
    public ShareManager(Delegate initcallback, Delegate startcallback)
    {
      this.callback = initcallback;

      stoppedThread = new ManualResetEvent(false);
      stopThread    = new ManualResetEvent(false);

      server = new ServerThread(stopThread, stoppedThread, startcallback);

      UserConnection.Initilize(this);
    }

    #endregion

    #region Load a ShareTypes

    /// <summary>
    /// Load a ShareTypes and set ShareTypes in ShareManager
    /// </summary>
    private void LoadShareTypes()
    {
      // Any exception, such as a missing types folder or malformed XML, is written to the console
      // and ends the loop. Types loaded before the failure stay in place.
      try
      {
        // For DefaultPath C:\Data this reads every file in C:\Data\shares\config\types, whatever
        // its extension.
        string[] dirs = Directory.GetFiles(string.Format(@"{0}\{1}", DefaultPath, @"shares\config\types"));

        for (int i = 0; i < dirs.Length; i++)
        {

          ShareType shareType = new ShareType();
          XmlDocument doc = new XmlDocument();

          doc.Load(dirs[i]);

          shareType = new ShareType();
          shareType.fromXml(doc.OuterXml);

          // The key is Type.ToString(), so lookups elsewhere must use the same string form of the
          // type.
          hashShareTypes.Add(shareType.Type.ToString(), shareType);
        }
      }
      catch (Exception exp)
      {
        Configuration.ToConsole("ShareManager.LoadShareTypes, Exception: {0}", exp.Message);
      }
    }

    #endregion

    #region Load a Shares

    /// <summary>
    /// Load Shares and add them to ShareManager
    /// </summary>
    public void LoadShares()
    {
      try
      {
        Share share = null;

        // The walk is shares\list\<type number>\<share folder>\<files>. The type folder name,
        // taken through GetNameFolder, picks the subclass: 1 FileShare, 2 XboxShare, 3
        // WindowsMediaShare, 4 RDCShare.
        string[] dirs1 = Directory.GetDirectories(string.Format(@"{0}\{1}", DefaultPath, @"shares\list"));

        for (int i = 0; i < dirs1.Length; i++)
        {
          string[] dirs2 = Directory.GetDirectories(dirs1[i]);

          for (int j = 0; j < dirs2.Length; j++)
          {

            // Every file in a share folder is loaded, but only files whose root element is Share
            // become entries. Access files are read separately, next to their share.
            string[] files = Directory.GetFiles(dirs2[j]);

            for (int k = 0; k < files.Length; k++)
            {
              if (1.ToString() == GetNameFolder(dirs1[i]))
                share = new FileShare();
              else if (2.ToString() == GetNameFolder(dirs1[i]))
                share = new XboxShare();
              else if (3.ToString() == GetNameFolder(dirs1[i]))
                share = new WindowsMediaShare();
              else if (4.ToString() == GetNameFolder(dirs1[i]))
                share = new RDCShare();

              XmlDocument doc = new XmlDocument();

              doc.Load(files[k]);

              if (!doc.OuterXml.Equals(string.Empty) && doc.DocumentElement.Name == "Share")
              {
                share.fromXml(doc.OuterXml);
                // The access list sits beside the share file under the same NetId prefix; for
                // example, NetId n1 gives n1access.xml next to n1share.xml.
                string fnameAccess = string.Format("{0}\\{1}{2}", dirs2[j], share.NetId, "access.xml");

                if (File.Exists(fnameAccess))
                {
                  doc.Load(fnameAccess);
                  share.Alist.fromXml(doc.OuterXml);
                }

                shares.Add(share);
              }
            }
          }
        }
      }
      catch (Exception exp)
      {
        // A failure anywhere stops the whole load. Shares added before the failure remain in the
        // collection.
        Configuration.ToConsole("ShareManager.LoadShares, Exception: {0}",
          exp.Message);
      }
    }

    #endregion

    #endregion

    #region Private Variables

    /// <summary>
    /// Get or set DefaultPath
    /// </summary>
    public string DefaultPath
    {
      get { return defaultPath; }
      set { defaultPath = value; }
    }

    #endregion
    
    #region ShareManager's Collection

    /// <summary>
    /// Returns the same live collection as GetShares(), not a copy.
    /// </summary>
    internal ShareCollection Shares 
    {
      get { return shares; }
    }

    public Hashtable  HashShareTypes
    {
      get { return hashShareTypes; }
    }

    #endregion

    #region User Data

    /// <summary>
    /// Expects the keys LocalSettings, ApplicationData, Username and Subusername; a missing key
    /// yields null. DefaultPath must be set before both Load calls, because they build their folder
    /// paths from it.
    /// </summary>
    public void InitUserData(Hashtable data)
    {
      DefaultPath   = (string)data["LocalSettings"];
      appData       = (string)data["ApplicationData"];

      username = (string)data["Username"];
      subusername = (string)data["Subusername"];

      LoadShareTypes();
      LoadShares();
    }

    #endregion

    #region Share Methods

    /// <summary>
    /// Both events are reset before the start, so a stop signal left over from an earlier run
    /// cannot end the new thread at once.
    /// </summary>
    public void StartServer()
    {
      stopThread.Reset();
      stoppedThread.Reset();

      if (server != null)
      {
        server.Start();
      }
    }

    /// <summary>
    /// All peer connections are closed first. The server thread is signalled and waited on only
    /// when exit is true; otherwise it keeps running and only remote state is cleared. The wait is
    /// bounded, so the method returns even if the thread never confirms.
    /// </summary>
    public void StopServer(bool exit)
    {
            Configuration.ToConsole("ShareManager.StopServer, In");

      UserConnection.CloseAll();
      if (server != null && server.IsAlive)
      {
        if (exit)
        {
          stopThread.Set();
          stoppedThread.WaitOne(Settings.Default.THREAD_SLEEP_5000, true);
        }
      }

      // Remote shares, known networks and game info are dropped in every case. After a reconnect
      // they must be rebuilt from peer responses and AddNetwork calls.
      remShares.Clear();
      networks.Clear();
      games.Clear();

            Configuration.ToConsole("ShareManager.StopServer, Out");
    }

    #endregion

    #region Get remote shares

    /// <summary>
    /// Returns a new collection filtered to netId. An unknown userId gives an empty collection
    /// rather than null.
    /// </summary>
    public ShareCollection GetRemoteShares(string userId, string netId)
    {
      ShareCollection newColl = new ShareCollection(false);

      if (remShares[userId] == null) 
        return newColl;
      
      foreach (IShareBase share in (ShareCollection)remShares[userId])
      {
        if (share.NetId == netId)
          newColl.Add(share);
      }

      return newColl;
    }

    #endregion

    #region Notify

    #region Share Methods

    /// <summary>
    /// Memory is updated first, then disk. AddShareToXml writes both files and ignores I/O errors,
    /// so a share can be in memory without a file.
    /// </summary>
    public void AddShare(Share share)
    {
      shares.Add(share);
      AddShareToXml(share);
    }

    /// <summary>
    /// Removes the share from memory, then deletes its two files and, when it is left empty, its
    /// folder.
    /// </summary>
    public void RemoveShare(Share share)
    {
      shares.Remove(share);
      RemoveShareFromXml(share);
    }

    /// <summary>
    /// Clears memory and deletes every share folder inside each type folder. The type folders
    /// themselves are kept.
    /// </summary>
    public void RemoveAllShares()
    {
      shares.Clear();
      ClearShareXml();
    }

    /// <summary>
    /// Returns the live collection, so changes made by the caller affect this manager directly.
    /// </summary>
    public ShareCollection GetShares()
    {
      return shares;
    }

    /// <summary>
    /// Each filter builds a fresh collection, so callers may add to or remove from the result
    /// without touching shares. The Share objects themselves are the same instances.
    /// </summary>
    public ShareCollection GetShares(string netId)
    {
      ShareCollection newShare = new ShareCollection(false);

      foreach (Share item in Shares)
      {
        if (item.NetId == netId) 
          newShare.Add(item);
      }
      return newShare;
    }

    public ShareCollection GetShares(string netId, int type)
    {
      ShareCollection newShare = new ShareCollection(false);

      foreach (Share item in Shares)
      {
        if (item.NetId == netId && item.Type == type) 
          newShare.Add(item);
      }
      return newShare;
    }

    public ShareCollection GetShares(int type)
    {
      ShareCollection newShare = new ShareCollection(false);

      foreach (Share item in Shares)
      {
        if (item.Type == type) 
          newShare.Add(item);
      }
      return newShare;
    }

    /// <summary>
    /// Selects shares whose access list contains the name. CreateResponseString uses this to decide
    /// which shares a requesting peer may see.
    /// </summary>
    public ShareCollection GetSharesByUserName(string user_name)
    {
      ShareCollection newShare = new ShareCollection(false);

      foreach (Share item in Shares)
      {
        if (item.Alist.Contains(user_name))
          newShare.Add(item);
      }
      return newShare;
    }

    /// <summary>
    /// Exposes the share's access entries directly from its Alist.
    /// </summary>
    public ICollection GetAllowShare(Share share)
    {
      return share.Alist.Accesses;
    }

    /// <summary>
    /// VerifyFile checks that the share folder exists and deletes the old access file. Then the
    /// list, with user_name added, is written back. Returns false only when that folder is missing
    /// or the delete throws. A share with Type 0 or a null Name is left untouched and still returns
    /// true.
    /// </summary>
    public bool AllowShare(Share share, string user_name)
    {
      string rootPath  = string.Format(@"{0}\{1}\{2}", DefaultPath, @"shares\list", share.Type); 
      
      if (share != null && share.Type != 0 && share.Name != null)
      {
        string rootPath1 = string.Format(@"{0}\{1}", rootPath, share.Name);
        string nameFile  = string.Format(@"{0}\{1}{2}", rootPath1, share.NetId, "access.xml");
        
        if (!VerifyFile(rootPath1, nameFile)) 
          return false;

        share.Alist.Add(user_name);
        CreateXml(nameFile, share.Alist.toXml());
      }
      return true;
    }

    /// <summary>
    /// Same sequence as AllowShare with the name removed. The old file is deleted before the write,
    /// so if CreateXml fails no access file remains.
    /// </summary>
    public bool DisallowShare(Share share, string user_name)
    {
      string rootPath = string.Format(@"{0}\{1}\{2}", DefaultPath, @"shares\list", share.Type); 

      if (share != null && share.Type != 0 && share.Name != null)
      {
        string rootPath1 = string.Format(@"{0}\{1}", rootPath, share.Name);
        string nameFile  = string.Format(@"{0}\{1}{2}", rootPath1, share.NetId, "access.xml");
        
        if (!VerifyFile(rootPath1, nameFile)) 
          return false;        
        
        share.Alist.Remove(user_name);
        CreateXml(nameFile, share.Alist.toXml());
      }
      return true;
    }

    /// <summary>
    /// Empties the access list and writes it out. For example, a type-1 share named Docs on network
    /// n1 uses DefaultPath\shares\list\1\Docs\n1access.xml.
    /// </summary>
    public bool DisallowAllShare(Share share)
    {
      string rootPath = string.Format(@"{0}\{1}\{2}", DefaultPath, @"shares\list", share.Type); 

      if (share != null && share.Type != 0 && share.Name != null)
      {
        string rootPath1 = string.Format(@"{0}\{1}", rootPath, share.Name);
        string fileName  = string.Format(@"{0}\{1}{2}", rootPath1, share.NetId, "access.xml");
  
        if (!VerifyFile(rootPath1, fileName)) 
          return false;
        
        share.Alist.Clear();
        CreateXml(fileName, share.Alist.toXml());
      }
      return true;
    }

    #endregion Share Methods

    #region Private Methods

    /// <summary>
    /// For example, version 2 returns username and version 3 returns subusername.
    /// </summary>
    private string GetUserName(int ver) {
      if (minVersionToSupportMultisessions <= ver) return subusername;
      return username;
    }

    /// <summary>
    /// Version 3 gives "|connectionVersion=3"; versions 0 to 2 give an empty string, so older peers
    /// see messages without the extra field.
    /// </summary>
    private string GetMultiSessionProtocolApdx(int ver) {
      if (minVersionToSupportMultisessions <= ver) {
        return string.Format(multiSessionProtocolApdxTmpl, ver);
      } else {
        return string.Empty;
      }
    }

    /// <summary>
    /// Besides checking the folder, this deletes nameFile when it exists, clearing the way for
    /// CreateXml to write a fresh file. Returns false if rootPath is missing or the delete throws.
    /// </summary>
    private bool VerifyFile(string rootPath, string nameFile)
    {
      try
      {
        if (!Directory.Exists(rootPath)) return false;
        if (File.Exists(nameFile)) File.Delete(nameFile);

        return true;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Finds the type folder whose name equals the share's numeric type, creates
    /// &lt;type&gt;\&lt;share name&gt; if needed, then rewrites both files through
    /// delete-then-write. If no type folder matches, nothing is written. All errors are swallowed.
    /// </summary>
    private void AddShareToXml(Share share)
    {
      try
      {
        string[] dirs = Directory.GetDirectories(string.Format(@"{0}\{1}", DefaultPath, @"shares\list"));

        for (int i = 0; i < dirs.Length; i++)
        {
          if (((int)share.Type).ToString() == GetNameFolder(dirs[i]))
          {
            string rootPath = string.Format(@"{0}\{1}", dirs[i], share.Name);
            
            if (!Directory.Exists(rootPath)) 
              Directory.CreateDirectory(rootPath);

            string nameFile = string.Format(@"{0}\{1}{2}", rootPath, share.NetId, "share.xml");
            string nameFileAccess = string.Format(@"{0}\{1}{2}", rootPath, share.NetId, "access.xml");

            if (VerifyFile(rootPath, nameFile)) CreateXml(nameFile, share.toXml());
            if (VerifyFile(rootPath, nameFileAccess)) CreateXml(nameFileAccess, share.Alist.toXml());
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Deletes this NetId's two files, then removes the share folder only if it is empty. A folder
    /// still holding another network's files therefore stays.
    /// </summary>
    private void RemoveShareFromXml(Share share)
    {
      try
      {
        string[] dirs = Directory.GetDirectories(string.Format(@"{0}\{1}", DefaultPath, @"shares\list"));

        for (int i = 0; i < dirs.Length; i++)
        {
          if (((int)share.Type).ToString() == GetNameFolder(dirs[i]))
          {
            string rootPath = string.Format(@"{0}\{1}", dirs[i], share.Name);

            if (Directory.Exists(rootPath))
            {
              string nameFile = string.Format(@"{0}\{1}{2}", rootPath, share.NetId, "share.xml");
              string nameFileAccess = string.Format(@"{0}\{1}{2}", rootPath, share.NetId, "access.xml");

              VerifyFile(rootPath, nameFile);
              VerifyFile(rootPath, nameFileAccess);

              if (Directory.GetFiles(rootPath).Length == 0) 
                Directory.Delete(rootPath);
            }
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Deletes each share folder recursively. An error stops the walk silently and leaves the
    /// remaining folders in place.
    /// </summary>
    private void ClearShareXml()
    {
      try
      {
        string[] dirs1 = Directory.GetDirectories(string.Format(@"{0}\{1}", DefaultPath, @"shares\list"));

        foreach (string path in dirs1)
        {
          string[] dirs2 = Directory.GetDirectories(path);

          for (int i = 0; i < dirs2.Length; i++)
          {
            if (Directory.Exists(dirs2[i]))
              Directory.Delete(dirs2[i], true);
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// innerXml is parsed before the file is opened, so malformed input throws first and no file is
    /// created. Errors are swallowed, and the writer is closed in finally. A null encoding makes
    /// XmlTextWriter write UTF-8.
    /// </summary>
    private void CreateXml(string path, string innerXml)
    {
      XmlTextWriter tw = null;
      XmlDocument doc  = new XmlDocument();

      try
      {
        doc.LoadXml(innerXml);
        tw = new XmlTextWriter(path, null);
        doc.WriteContentTo(tw);
      }
      catch
      {
      }
      finally
      {
        if (tw != null)
          tw.Close();
      }
    }

    /// <summary>
    /// Получает имя папки
    /// </summary>
    /// <param name="path">Путь</param>
    /// <returns>Имя папки</returns>
    private string GetNameFolder(string path)
    {
      // Scans backwards for the last backslash and returns the text after it; for example,
      // C:\Data\shares\list\2 gives "2". If no backslash is found after index 0, startIndex stays
      // -1, Substring(0) is the whole path, and Path.GetFileName returns its last part.
      int startIndex = -1;
      
      for (int i = path.Length - 1; i > 0; i--)
      {
        startIndex = path.IndexOf(@"\", i, 1);
        
        if (startIndex != -1)
          break;
      }

      return Path.GetFileName(path.Substring(startIndex + 1));
    }

    #endregion

    #region Networks
    
    /// <summary>
    /// PulseAll wakes any thread waiting on the networks lock, and the lock is released in finally
    /// even if Add throws.
    /// </summary>
    public void AddNetwork(INetworkBase network)
    {
        try 
        {
          Monitor.Enter(networks.SyncRoot);
          networks.Add(network);
        } 
        finally 
        {
          Monitor.PulseAll(networks.SyncRoot);
          Monitor.Exit(networks.SyncRoot);
        }
    }

    public void RemoveNetwork(INetworkBase network)
    {
        try 
        {
          Monitor.Enter(networks.SyncRoot);
          networks.Remove(network);
        } 
        finally 
        {
          Monitor.PulseAll(networks.SyncRoot);
          Monitor.Exit(networks.SyncRoot);
        }
    }

    /// <summary>
    /// Looks the network up by id, then removes it through the locking overload.
    /// </summary>
    public void RemoveNetwork(string netId)
    {
        RemoveNetwork(networks.GetObjectById(netId));
    }

    #endregion Networks

    #region Connect/Disconnect

    /// <summary>
    /// Registers hostName with UserConnection at the given protocol version. Most senders below
    /// read that version back from the connection.
    /// </summary>
    public void InitilizeConnection(string hostName, int protocolVersion)
    {
      UserConnection.InitilizeConnection(hostName, protocolVersion);
    }

    /// <summary>
    /// Sends a bare CRLF as a probe, then waits up to THREAD_SLEEP_10000 on the connection. Returns
    /// false if no connection exists for hostName or the wait times out.
    /// </summary>
    public bool CheckConnection(string hostName)
    {
      UserConnection.SendData(hostName, string.Empty, GetTestedConnectionSymbol());

      UserConnection conn = UserConnection.GetConnection(hostName);
      return conn != null && conn.WaitOne(Settings.Default.THREAD_SLEEP_10000);
    }

    public void CloseConnection(string hostName)
    {
      UserConnection.Close(hostName);
    }

    /// <summary>
    /// Запрашивает доступные общие ресурсы
    /// </summary>
    /// <param name="hostName">IP-адрес пользователя</param>
    public void BeginInitilizeData(string hostName, string netId)
    {                          
      // The request is formatted with the ProtocolVersion already stored on the connection, so a
      // connection for hostName must exist before this call.
      UserConnection.SendData(hostName, netId, GetRequestGet(netId, UserConnection.GetConnection(hostName).ProtocolVersion));
    }

    public void SendNotification(string hostName, string netId)
    {
      UserConnection.SendData(hostName, netId, GetRequestChanged(netId, UserConnection.GetConnection(hostName).ProtocolVersion));
    }

    #endregion

    #region Commands for client

    /// <summary>
    /// Посылает запрос, на уведомление сервера о подключении данного клиента к Сети
    /// </summary>
    /// <param name="netId">Идентификатор Сети в которую производится соединение</param>
    /// <param name="hostName">IP-адрес пользователя, которого необходимо добавить в Сеть</param>
    public void ConnectToNetwork(string hostName, string netId)
    {
      // This is the only sender that checks SendData's result; a false result is raised as an
      // exception.
      if(!UserConnection.SendData(hostName, netId, GetRequestConnect(netId, UserConnection.GetConnection(hostName).ProtocolVersion)))
        throw new Exception("Hostname is wrong");
    }

    /// <summary>
    /// Посылает запрос, на уведомление сервера о удалении данного клиента 
    /// из Сети указанной в параметре
    /// </summary>
    /// <param name="netId">Идентификатор Сети из которой производится отключение</param>
    /// <param name="hostName">IP-адрес пользователя, которого необходимо добавить в Сеть</param>
    public void DisconnectFromNetwork(string hostName, string netId)
    {
      // Tells the peer we are leaving netId. The peer answers DISCONNECTEDONDISCONNECT and raises
      // its own disconnect event.
      UserConnection.SendData(hostName, netId, GetRequestDisconnect(netId, UserConnection.GetConnection(hostName).ProtocolVersion));
    }

    /// <summary>
    /// Посылает запрос на Xbox, на уведомление сервера о подключении данного клиента к Сети
    /// </summary>
    /// <param name="netId">Идентификатор Сети в которую производится соединение</param>
    /// <param name="hostName">IP-адрес пользователя, которого необходимо добавить в Сеть</param>
    public void ConnectToXbox(string hostName, string netId)
    {
      // The peer answers with XBOXCONNECTED and its Xbox member list, which OnXboxConnectedForMe
      // applies.
      UserConnection.SendData(hostName, netId, GetRequestConnectToXbox(netId, UserConnection.GetConnection(hostName).ProtocolVersion));
    }

    /// <summary>
    /// Посылает запрос, на уведомление сервера о удалении данного клиента 
    /// из Сети указанной в параметре
    /// </summary>
    /// <param name="netId">Идентификатор Сети из которой производится отключение</param>
    /// <param name="hostName">IP-адрес пользователя, которого необходимо добавить в Сеть</param>
    public void DisconnectFromXbox(string hostName, string netId)
    { 
      // The peer handles this in OnXboxDisconect by clearing our mark on its Xbox share.
      UserConnection.SendData(hostName, netId, GetRequestDisconnectFromXbox(netId, UserConnection.GetConnection(hostName).ProtocolVersion));
    }

    /// <summary>
    /// Посылает запрос, на уведомления серверу об отключении или подключении к Сети
    /// определенного партнера
    /// </summary>
    /// <param name="hostName">IP-адрес партнера, который подключился или отключился от Сети</param>
    /// <param name="netId">Идентификатор Сети из которой производится отключение либо в которую выполнено подключение</param>
    /// <param name="userId">Идентификатор (ник) партнера</param>
    /// <param name="isConnect">TRUE - Подключение, FALSE - Отключение</param>
    public void NotifyFromXbox(string hostName, string netId, string userId, bool isConnect)
    {
      // The partner id travels in the member field, which the receiver reads with GetMember.
      UserConnection.SendData(hostName, netId, GetRequestOnDisconnectedFromXbox(netId, userId, isConnect, UserConnection.GetConnection(hostName).ProtocolVersion));
    }

    /// <summary>
    /// Посылает запрос на передачу сообщения в чат
    /// </summary>
    /// <param name="hostName">IP-адрес пользователя, которму отправляется данное сообщения</param>
    /// <param name="netId">Ид Сети, по которой посылается данное сообщения</param>
    /// <param name="message">Собственно сообщения, которе вводит пользователь в Окне Чата</param>
    public void SendMessageToChat(string hostName, string netId, string message)
    {
      // The message is placed after BODY$ by GetRequestChat.
      UserConnection.SendData(hostName, netId, GetRequestChat(netId, message, UserConnection.GetConnection(hostName).ProtocolVersion));
    }

    #endregion

    #region Request methods

    /// <summary>
    /// Returns the game fields last received from userid in a RESPONSE, or null if none were
    /// received. DisconnectResponse removes the entry.
    /// </summary>
    public string[] GetGameInfo(string userid)
    {
      return (string[])games[userid];
    }

    /// <summary>
    /// For netId n1, username u1 and version 0 this gives "CHANGED|network=n1|userId=u1\r\n". With
    /// version 3 and subusername u2 it gives
    /// "CHANGED|network=n1|userId=u2|connectionVersion=3\r\n".
    /// </summary>
    private string GetRequestChanged(string NetId, int ver)
    {
      return string.Format("CHANGED|network={0}|userId={1}{2}\r\n", 
        NetId, GetUserName(ver), GetMultiSessionProtocolApdx(ver));
    }

    /// <summary>
    /// The trailing empty game= field makes IsGame true on the receiver, which then adds a game
    /// section to its RESPONSE.
    /// </summary>
    private string GetRequestGet(string NetId, int ver) 
    {
      return string.Format("GET|network={0}|userId={1}{2}|game=\r\n", 
        NetId, GetUserName(ver), GetMultiSessionProtocolApdx(ver));
    }

    private string GetRequestConnect(string NetId, int ver)
    {
      return string.Format("CONNECT|network={0}|userId={1}{2}\r\n", 
        NetId, GetUserName(ver), GetMultiSessionProtocolApdx(ver));
    }

    internal string GetRequestDisconnect(string NetId, int ver)
    {
      return string.Format("DISCONNECT|network={0}|userId={1}{2}\r\n", 
        NetId, GetUserName(ver), GetMultiSessionProtocolApdx(ver));
    }

    private string GetRequestConnectToXbox(string NetId, int ver)
    {
      return string.Format("XBOXCONNECT|network={0}|userId={1}{2}\r\n", 
        NetId, GetUserName(ver), GetMultiSessionProtocolApdx(ver));
    }

    private string GetRequestDisconnectFromXbox(string NetId, int ver)
    {
      return string.Format("XBOXDISCONNECT|network={0}|userId={1}{2}\r\n", 
        NetId, GetUserName(ver), GetMultiSessionProtocolApdx(ver));
    }

    /// <summary>
    /// isConnect selects the XBOXCONNECTEDTOSERVER or XBOXDISCONNECTEDTOSERVER verb. The member
    /// field is placed after the version suffix.
    /// </summary>
    private string GetRequestOnDisconnectedFromXbox(string NetId, string userId, bool isConnect, int ver)
    {
      if (isConnect)
      {
        return string.Format("XBOXCONNECTEDTOSERVER|network={0}|userId={1}{2}|member={3}\r\n", 
          NetId, GetUserName(ver), GetMultiSessionProtocolApdx(ver), userId);
      }
      else
      {
        return string.Format("XBOXDISCONNECTEDTOSERVER|network={0}|userId={1}{2}|member={3}\r\n", 
          NetId, GetUserName(ver), GetMultiSessionProtocolApdx(ver), userId);
      }
    }

    /// <summary>
    /// The text follows BODY$ and may contain '|', because the receiver rejoins every field from
    /// BODY onward. CRLF is turned into LF so the text cannot end the line early, since
    /// SplitIncomString cuts on CRLF. A null message is sent as empty.
    /// </summary>
    private string GetRequestChat(string NetId, string message, int ver)
    {
      return string.Format("MESSAGE|network={0}|userId={1}{2}|BODY${3}\r\n", 
        NetId, GetUserName(ver), GetMultiSessionProtocolApdx(ver), (message ?? string.Empty).Replace("\r\n", "\n"));
    }

    /// <summary>
    /// A bare line terminator. Response returns an empty reply for it, because its trimmed length
    /// is zero.
    /// </summary>
    private string GetTestedConnectionSymbol()
    {
      return "\r\n";
    }

    #endregion

    #region Actions

    /// <summary>
    /// netIds is copied into a new list, so later changes made by the caller do not show in the
    /// callback data.
    /// </summary>
    public void OnError(string hostName, List<string> netIds, int errortype)
    {
      Hashtable data = new Hashtable();
      data["typeCallback"]  = "ConnectionError";
      data["hostName"]   = hostName;
      data["networkId"] = new List<string>(netIds.ToArray());
      data["errortype"] = errortype;

      if (callback != null)
      {
        callback.DynamicInvoke(data);
      }
    }

    #endregion
    #region Response

    /// <summary>
    /// Returns the concatenated replies for all lines; verbs that need no reply add an empty
    /// string. Whitespace-only input returns empty without parsing. Text after the last CRLF is
    /// ignored, because SplitIncomString keeps only complete lines.
    /// </summary>
    public string Response(string incomstring, UserConnection conn) 
    {      
      // Просмотр полученной строки и генерация ответа
      string responseString = string.Empty;
      
      if(incomstring.Trim().Length == 0)
        return responseString;

      ArrayList array = new ArrayList();
      SplitIncomString(incomstring, ref array);
      
      foreach (string item in array)
      {
        // dataArray[0] is the verb; the remaining fields are key=value pairs or a BODY$ section.
        string[] dataArray = item.Split('|');


        switch (dataArray[0])
        {     
          // A peer's answer to our GET. Its shares are stored in remShares and its game info in
          // games.
          case  "RESPONSE":
            responseString += NoneResponse();
            GetSharesFromString(dataArray);
            break;
          case  "GET":
            responseString += GetResponse(dataArray, conn);
            break;
          case  "CHANGED":
            responseString += ChangeResponse(dataArray, conn);
            break;
          case  "CONNECT":
            responseString += ConnectResponse(dataArray, conn);
            break;
          // The reply is built first, then the event is raised with isFrom true because the peer
          // started the disconnect.
          case  "DISCONNECT":
            responseString += DisconnectResponse(dataArray, conn);
            OnDisconnect(dataArray, true);
            break;
          // Our CONNECT was accepted, so the event is raised with isFrom false.
          case  "CONNECTED":
            responseString += NoneResponse();
            OnConnect(dataArray, false);
            break;
          // The peer refused our CONNECT, which is reported to the host as a disconnect.
          case  "DISCONNECTEDONCONNECT":
            responseString += NoneResponse();
            OnDisconnect(dataArray, false);
            break;
          case  "DISCONNECTEDONDISCONNECT":
            responseString += NoneResponse();
            break;
          case  "XBOXCONNECT":
            responseString += XboxConnectResponse(dataArray, conn);
            break;
          case  "XBOXCONNECTED":
            responseString += NoneResponse();
            OnXboxConnectedForMe(dataArray);
            break;
          case  "XBOXDISCONNECT":
            responseString += NoneResponse();
            OnXboxDisconect(dataArray);
            break;
          case  "XBOXDISCONNECTEDTOSERVER":
            responseString += NoneResponse();
            OnXboxDisconnected(dataArray);
            break;
          case  "XBOXCONNECTEDTOSERVER":
            responseString += NoneResponse();
            OnXboxConnected(dataArray);
            break;
          // Chat text goes straight to the host; no reply is sent.
          case  "MESSAGE":
            OnMessage(dataArray);
            responseString += NoneResponse();
            break;
          // A liveness query, answered with connected=1 or 0 by AliveResponse.
          case  "ALIVE":
            responseString += AliveResponse(dataArray, conn);
            break;
          default:
            responseString += NoneResponse();
            break;
        }
      }

      return responseString;
    }

    /// <summary>
    /// True if any complete line has CommandName as its first pipe field. For example,
    /// "GET|network=n1\r\n" matches GET but not GE.
    /// </summary>
    public bool CommandEquals(string CommandName, string incomstring)
    {
      ArrayList array = new ArrayList();
      SplitIncomString(incomstring, ref array);

      foreach (string item in array)
      {
        string[] dataArray = item.Split('|');

        if (dataArray[0] == CommandName)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Разбивает строку, на более мелкие, по значению \r\n
    /// </summary>
    private void SplitIncomString(string incomstring, ref ArrayList array)
    {
      // Recursive: takes the text up to the first CRLF, skips empty items, then recurses on the
      // rest. For example, "A\r\n\r\nB\r\nC" yields A and B, while C has no terminator and is
      // dropped. Input of two characters or fewer stops the recursion, so a lone CRLF adds
      // nothing.
      int itemIndex = incomstring.IndexOf("\r\n");
      if (itemIndex != -1 && incomstring.Length > 2)
      {
        string item = incomstring.Substring(0, itemIndex);

        if (item.Length > 0) 
          array.Add(item);

        SplitIncomString(incomstring.Substring(itemIndex + 2), ref array);
      }
    }

    #region OnMessage
    
    /// <summary>
    /// Обработка сообщения от партнера, идущего в окно Чата
    /// </summary>
    /// <param name="dataArray"></param>
    private void OnMessage(string[] dataArray)
    {
      // The verb is dropped first. userId is then read from its key=value field, and the message
      // from BODY$ onward, including any '|' it contains.
      string[] strArray = new string[dataArray.Length - 1];

      Array.Copy(dataArray, 1, strArray, 0, strArray.Length);

      string userId       = GetUser(strArray);
      string message      = GetMessageBody(strArray);

      Hashtable data = new Hashtable();
      data["typeCallback"]  = "ChatMessage";
      data["userId"]     = userId;
      data["message"]    = message;

      if (callback != null)
      {
        callback.DynamicInvoke(data);
      }
    }

    #endregion

    #region OnConnect

    /// <summary>
    /// IsIncomConn is true when the peer connected to us (ConnectResponse) and false when our own
    /// CONNECT was accepted (CONNECTED).
    /// </summary>
    private void OnConnect(string[] dataArray, bool isFrom)
    {
      string userId = GetUser(dataArray);
      string netId  = GetNetworkId(dataArray);

      Hashtable data = new Hashtable();
      data["typeCallback"]  = "ConnectDisconnect";
      data["userId"]     = userId;
      data["netId"]  = netId;
      data["IsOpen"]     = true;
      data["IsIncomConn"]   = isFrom;

      if (callback != null)
      {
        callback.DynamicInvoke(data);
      }
    }

    #endregion

    #region OnDisconnect

    private void OnDisconnect(string[] dataArray, bool isFrom)
    {
      string userId = GetUser(dataArray);
      string netId  = GetNetworkId(dataArray);
            
      Hashtable data = new Hashtable();
      data["typeCallback"]  = "ConnectDisconnect";
      data["userId"]     = userId;
      data["netId"]  = netId;
      data["IsOpen"]     = false;
      data["IsIncomConn"]   = isFrom;

      if (callback != null)
      {
        callback.DynamicInvoke(data);
      }
    }

    #endregion

    #region GetSharesFromString
    
    /// <summary>
    /// Parses a RESPONSE line: drops the verb and stores the game info. If no field is NOTHING, it
    /// replaces this user's shares for netId with those parsed from the later fields. Otherwise it
    /// removes the user's whole remShares entry across all networks. It then raises ChangeOfShares.
    /// </summary>
    private void GetSharesFromString(string[] dataArray)
    {
      ShareCollection shares = null;

      string[] strArray = new string[dataArray.Length - 1];

      Array.Copy(dataArray, 1, strArray, 0, strArray.Length);

      string userId         = GetUser(strArray);
      string netId          = GetNetworkId(strArray);
      games[userId] = GetGameInfo(strArray);

      if (!VrfyOnNothing(strArray))
      {
        shares = new ShareCollection(false);

        // Starts at 1, skipping the userId field. Non-BODY fields such as network= or game= make
        // InitRemoteShare return null, so they are skipped.
        for (int i = 1; i < strArray.Length; i++)
        {
          Share share = InitRemoteShare(strArray[i], netId);
          if (share != null) 
            shares.Add(share);
        }
        
        ChangeRemoteSharesList(shares, userId, netId, false);
      }
      else
      {
        ChangeRemoteSharesList(null, userId, netId, true);
      }

      Hashtable data = new Hashtable();
      data["typeCallback"]  = "ChangeOfShares";
      data["userId"]     = userId;
      data["netId"]  = netId;

      if (callback != null)
      {
        callback.DynamicInvoke(data);
      }
    }

    /// <summary>
    /// Runs under the remShares lock. For a known user, it drops that user's shares on netId and
    /// appends the new ones, keeping shares from other networks. A new user gets the passed
    /// collection itself as their entry. When remove is true, the user's entry is discarded
    /// entirely.
    /// </summary>
    private void ChangeRemoteSharesList(ShareCollection shares, string userId, string netId, bool remove)
    {
      try
      {
        {
          Monitor.Enter(remShares.SyncRoot);
          if (!remove)
          {
            if (remShares[userId] != null)
            {
              // We delete all the remote shares that are enlisted for this user 
              // and are related to this network:
              ArrayList   del = new ArrayList();
              foreach (IShareBase shr in (ShareCollection)remShares[userId])
                if (shr.NetId == netId)
                  del.Add(shr);
              // Removals happen in a second pass over del, so the stored collection is not changed
              // while it is being enumerated.
              foreach (IShareBase shr in del)
                ((ShareCollection)remShares[userId]).Remove(shr);
              
              ((ShareCollection)remShares[userId]).AddRange(shares);
            }
            else 
            {
              remShares.Add(userId, shares);
            }
          }
          else 
          {
            remShares.Remove(userId);
          }
        }
      }
      finally
      {
        Monitor.PulseAll(remShares.SyncRoot);
        Monitor.Exit(remShares.SyncRoot);
      }
    }

    /// <summary>
    /// Инициализация расшареного ресурса из полученной в ответ строки
    /// </summary>
    /// <param name="innnerString">Строка в виде $type~?+sharedata~?"</param>
    /// <param name="netId"></param>
    private Share InitRemoteShare(string innnerString, string netId)
    {
      // The body looks like BODY$type~1+sharename~Docs+members~<xml>+sharedata~<data>. Splitting
      // on '$' and then '+' gives key~value parts that the Get helpers read. Type-2 members use
      // the extended access format. NetId is always taken from the line's network field, not from
      // the body.
      Share share = null;

      string[] bodyArray = innnerString.Split('$');
      if (bodyArray.Length == 0 || bodyArray[0] != "BODY") return null;

      bodyArray = bodyArray[1].Split('+');

      string iType = GetType(bodyArray);

      if (1.ToString() == iType)
      {
        share = new FileShare();
      }
      else if (2.ToString() == iType)
      {
        share = new XboxShare();
      }
      else if (3.ToString() == iType)
      {
        share = new WindowsMediaShare();
      }
      else if (4.ToString() == iType)
      {
        share = new RDCShare();
      }

      share.Name = GetShareName(bodyArray);

      if (share.Type != 2)
      {
        share.Alist.fromXml(GetMembers(bodyArray));
      }
      else
      {
        share.Alist.fromXmlExt(GetMembers(bodyArray));
      }

      share.NetId = netId;

      share.SetData(GetShareData(bodyArray));

      return share;
    }



    #endregion 

    #region OnXboxConnected

    /// <summary>
    /// Handles XBOXCONNECTED, the reply to our XBOXCONNECT. Unless the line carries NOTHING, each
    /// BODY field refreshes the member list on that user's type-2 shares in netId. It then raises
    /// XboxConnectedForMe.
    /// </summary>
    private void OnXboxConnectedForMe(string[] dataArray)
    {
      string[] strArray = new string[dataArray.Length - 1];

      Array.Copy(dataArray, 1, strArray, 0, strArray.Length);

      string userId = GetUser(strArray);
      string netId  = GetNetworkId(strArray);

      if (!VrfyOnNothing(strArray))
      {
        for (int i = 1; i < strArray.Length; i++)
        {
          InitUserList(strArray[i], netId, userId);
        }
      }

      Hashtable data = new Hashtable();
      data["typeCallback"]  = "XboxConnectedForMe";
      data["userId"]     = userId;
      data["netId"]  = netId;

      if (callback != null)
      {
        callback.DynamicInvoke(data);
      }
    }

    #endregion

    #region OnXboxDisconnected

    /// <summary>
    /// member is the partner who left. It serves both as the remShares key and as the ExtContacts
    /// key.
    /// </summary>
    private void OnXboxDisconnected(string[] dataArray)
    {
      string userId   = GetUser(dataArray);
      string netId    = GetNetworkId(dataArray);
      string member   = GetMember(dataArray);

      SetNewStateForClient(member, netId, false);

      Hashtable data = new Hashtable();
      data["typeCallback"]  = "XboxDiconectedForOther";
      data["userId"]     = userId;
      data["netId"]  = netId;
      data["member"]     = member;

      if (callback != null)
      {
        callback.DynamicInvoke(data);
      }
    }

    #endregion

    #region OnXboxConnected

    /// <summary>
    /// Mirror of OnXboxDisconnected: marks member as present on its Xbox shares and raises
    /// XboxConectedForOther.
    /// </summary>
    private void OnXboxConnected(string[] dataArray)
    {
      string userId   = GetUser(dataArray);
      string netId    = GetNetworkId(dataArray);
      string member   = GetMember(dataArray);

      SetNewStateForClient(member, netId, true);

      Hashtable data = new Hashtable();
      data["typeCallback"]  = "XboxConectedForOther";
      data["userId"]     = userId;
      data["netId"]  = netId;
      data["member"]     = member;

      if (callback != null)
      {
        callback.DynamicInvoke(data);
      }
    }

    #endregion

    #region InitUserList

    /// <summary>
    /// Clears the access list on each of this user's type-2 shares in netId and reloads it from the
    /// members part in the extended format. Nothing changes if the user has no remote shares yet.
    /// </summary>
    private void InitUserList(string innnerString, string netId, string userId)
    {
      string[] bodyArray = innnerString.Split('$');
      if (bodyArray.Length == 0 || bodyArray[0] != "BODY") return;
      
      bodyArray = bodyArray[1].Split('+');

      if (remShares[userId] != null)
      {
        foreach (IShareBase share in (ShareCollection)remShares[userId])
        {
          if(share.NetId == netId && share.ShareType == 2) 
          {
            ((Share)share).Alist.Clear();
            ((Share)share).Alist.fromXmlExt(GetMembers(bodyArray));
          }
        }
      }
    }

    #endregion

    #region SetNewStateForClient

    /// <summary>
    /// Marks userId in ExtContacts on its own type-2 shares for netId: 1 when connected, null when
    /// disconnected.
    /// </summary>
    private void SetNewStateForClient(string userId, string netId, bool isConn)
    {
      if(remShares[userId] != null)
      {
        foreach (IShareBase share in (ShareCollection)remShares[userId])
        {
          if (share.NetId == netId && share.ShareType == 2) 
          {
            if (isConn) 
              share.ExtContacts[userId] = 1;
            else 
              share.ExtContacts[userId] = null;
          }
        }
      }
    }

    #endregion

    #region AliveResponse

    /// <summary>
    /// Answers connected=1 only when both ids are present and the user belongs to a known network
    /// with IsConnected set; otherwise connected=0. The suffix uses the version already stored on
    /// conn.
    /// </summary>
    private string AliveResponse(string[] dataArray, UserConnection conn)
    {
      string userId = GetUser(dataArray);
      string netId  = GetNetworkId(dataArray);

      if (netId != string.Empty && userId != string.Empty && VerifyUserConnState(netId, userId))
      {
        return string.Format("ALIVE_RESPONSE|connected=1{0}\r\n", GetMultiSessionProtocolApdx(conn.ProtocolVersion));
      }

      return string.Format("ALIVE_RESPONSE|connected=0{0}\r\n", GetMultiSessionProtocolApdx(conn.ProtocolVersion));
    }

    #endregion

    #region XboxConnectResponse
    /// <summary>
    /// Возвращает строку, уведомления об подключении пользователя (userId) к Xbox"y
    /// </summary>
    /// <param name="dataArray">Данные принятые от пользователя</param>
    private string XboxConnectResponse(string[] dataArray, UserConnection conn)
    {
      // Uses only the first local type-2 share of netId. If none exists, the body is NOTHING,
      // which the requester detects with VrfyOnNothing.
      string userId = GetUser(dataArray);
      string netId  = GetNetworkId(dataArray);

      ShareCollection share = GetShares(netId, 2);
      string strBody = "NOTHING";

      if (share.Count > 0)
      {
        strBody = FormingOfListUsers((Share)share[0], userId);
      }

      Hashtable data = new Hashtable();
      data["typeCallback"]  = "ConnectedXboxClient";
      data["userId"]     = userId;
      data["netId"]  = netId;

      if (callback != null)
      {
        callback.DynamicInvoke(data);
      }

      // For example: "XBOXCONNECTED|userId=u1|network=n1|BODY$sharename~X+members~<xml>\r\n", with
      // the version suffix placed after the body.
      return string.Format("{0}|userId={1}|network={2}|{3}{4}\r\n",
        "XBOXCONNECTED", GetUserName(conn.ProtocolVersion), netId, strBody, GetMultiSessionProtocolApdx(conn.ProtocolVersion));
    }

    /// <summary>
    /// Side effect: the requester is marked with 1 in the local share's access list before the list
    /// is serialized, so the reply already includes them.
    /// </summary>
    private string FormingOfListUsers(Share share, string userId)
    {
      share.Alist.SetValue(userId, 1);
      
      return string.Format("BODY$sharename~{0}+members~{1}", share.Name, share.Alist.toXmlExt());
    }

    #endregion 

    #region OnXboxDisconnect

    /// <summary>
    /// Sets the user's mark to null on the first local type-2 share of netId, undoing what
    /// FormingOfListUsers recorded.
    /// </summary>
    private void OnXboxDisconect(string[] dataArray)
    {
      string userId = GetUser(dataArray);
      string netId  = GetNetworkId(dataArray);

      ((Share)GetShares(netId, 2)[0]).Alist.SetValue(userId, null);

      Hashtable data = new Hashtable();
      data["typeCallback"]  = "DisconnectedXboxClient";
      data["userId"]     = userId;
      data["netId"]  = netId;

      if (callback != null)
      {
        callback.DynamicInvoke(data);
      }
    }

    #endregion

    #region DisconnectResponse
    /// <summary>
    /// Возвращает строку, уведомления об отключении пользователя (userId) к Сети NetId
    /// userId - Пользователь который подключился к нам
    /// </summary>
    /// <param name="dataArray">Данные принятые от пользователя</param>
    private string DisconnectResponse(string[] dataArray, UserConnection conn)
    {
      // Drops the peer's game info. The reply carries our own name and netId.
      string userId = GetUser(dataArray);
      string netId  = GetNetworkId(dataArray);
      if (games.ContainsKey(userId))
      {
        games.Remove(userId);
      }
      return string.Format("DISCONNECTEDONDISCONNECT|userId={0}|network={1}{2}\r\n", GetUserName(conn.ProtocolVersion), netId, GetMultiSessionProtocolApdx(conn.ProtocolVersion));
    }

    #endregion

    #region ConnectResponse

    /// <summary>
    /// The peer's protocol version is stored on the connection first, so this reply and every later
    /// message to this peer use the matching userId and suffix. A CONNECT without connectionVersion
    /// sets the version to 0.
    /// </summary>
    private string ConnectResponse(string[] dataArray, UserConnection conn)
    {
      conn.ProtocolVersion = GetProtocolVer(dataArray);      

      string retDataArray = string.Empty;
      string userId       = GetUser(dataArray);
      string netId        = GetNetworkId(dataArray);

      // Accepted only when the network is known and the user exists, has a nonzero Status and has
      // an InviteStatus other than 1.
      if (VerifyUserState(netId, userId))
      {
        retDataArray = string.Format("{0}|userId={1}|network={2}{3}\r\n", "CONNECTED", GetUserName(conn.ProtocolVersion), netId, GetMultiSessionProtocolApdx(conn.ProtocolVersion));
        OnConnect(dataArray, true);
      }
      else
      {
        retDataArray = string.Format("{0}|userId={1}|network={2}{3}\r\n", "DISCONNECTEDONCONNECT", GetUserName(conn.ProtocolVersion), netId, GetMultiSessionProtocolApdx(conn.ProtocolVersion));
      }
      
      return retDataArray;
    }

    /// <summary>
    /// Holds the networks lock for both lookups, so the network cannot be removed between finding
    /// it and reading its contact.
    /// </summary>
    private bool VerifyUserState(string netId, string userId)
    {
        try 
        {
          Monitor.Enter(networks.SyncRoot);
          INetworkBase network = networks.GetObjectById(netId);
          
          if (network == null) 
            return false;
          
          IContactBase user = network.Contacts.GetObjectById(userId);
          
          return !(user == null || user.Status == 0 || user.InviteStatus == 1);
        } 
        finally 
        {
          Monitor.PulseAll(networks.SyncRoot);
          Monitor.Exit(networks.SyncRoot);
        }
    }

    /// <summary>
    /// Unlike VerifyUserState, this checks only that the contact exists and reports IsConnected.
    /// </summary>
    private bool VerifyUserConnState(string netId, string userId)
    {
        try 
        {
          Monitor.Enter(networks.SyncRoot);
          INetworkBase network = networks.GetObjectById(netId);
          
          if (network == null) 
            return false;
          
          IContactBase user = network.Contacts.GetObjectById(userId);
          
          return user != null && user.IsConnected;
        } 
        finally 
        {
          Monitor.PulseAll(networks.SyncRoot);
          Monitor.Exit(networks.SyncRoot);
        }
    }
    #endregion

    #region ChangeResponse

    /// <summary>
    /// A CHANGED notice is answered with a GET for the same network, so the peer sends back its
    /// current shares. The extra shares field contains no '=' and is ignored by the key lookups.
    /// Missing ids give no reply at all.
    /// </summary>
    private string ChangeResponse(string[] dataArray, UserConnection conn)
    {
      string userId = GetUser(dataArray);
      string netId  = GetNetworkId(dataArray);

      if (netId == string.Empty || userId == string.Empty) 
        return string.Empty;
      
      return string.Format("GET|shares|network={0}|userId={1}{2}|game=\r\n", netId, GetUserName(conn.ProtocolVersion), GetMultiSessionProtocolApdx(conn.ProtocolVersion));
    }

    #endregion

    #region GetResponse

    /// <summary>
    /// The reply starts with the RESPONSE verb, which the requester routes to GetSharesFromString.
    /// </summary>
    private string GetResponse(string[] dataArray, UserConnection conn) 
    {
      string response = "RESPONSE";

      response = CreateResponseString(dataArray, response, conn);

      return response;
    }

    #endregion

    #region NoneResponse

    /// <summary>
    /// Used for verbs that need no reply; the empty string adds nothing to the concatenated result.
    /// </summary>
    private string NoneResponse()
    {
      return string.Empty;
    }

    #endregion
       
    #region String conversion

    /// <summary>
    /// Adds one BODY field for every local share on netId whose access list contains the requester.
    /// If there are none, NOTHING is added instead, so the requester drops its stored shares. When
    /// the request has a game field, a game section is placed after the network field. For example:
    /// "RESPONSE|userId=me|network=n1|BODY$type~1+sharename~Docs+members~&lt;xml&gt;+sharedata~d\r\n".
    /// </summary>
    private string CreateResponseString(string[] dataArray, string response, UserConnection conn)
    {
      bool isExists = false;

      string userId   = GetUser(dataArray);
      string netId    = GetNetworkId(dataArray);
      bool isGame     = IsGame(dataArray);

      if (netId == string.Empty || userId == string.Empty) 
        return string.Empty;
      
      string data = string.Format("userId={0}|network={1}", GetUserName(conn.ProtocolVersion), netId);

      if (isGame)
      {
        string[] gameInfo = new string[3];
        data = string.Format("{0}|game={1}+{2}+{3}", data, gameInfo[0], gameInfo[1], gameInfo[2]);
      }

      foreach (Share share in GetSharesByUserName(userId)) 
      {
        if (((IShareBase)share).NetId == netId)
        {
          isExists = true;
          // '+' splits the body, so the data carries it as &#43;, which SetData parses back.
          if (share.Type != 2)
          {
            data = string.Format("{0}|BODY$type~{1}+sharename~{2}+members~{3}+sharedata~{4}", data, ((int)share.Type).ToString(), share.Name, share.Alist.toXml(), ((IShareBase)share).Data.Replace("+", "&#43;")); 
          }
          else
          {
            data = string.Format("{0}|BODY$type~{1}+sharename~{2}+members~{3}+sharedata~{4}", data, ((int)share.Type).ToString(), share.Name, share.Alist.toXmlExt(), ((IShareBase)share).Data.Replace("+", "&#43;")); 
          }
        }
      }
      if (isExists) 
        return string.Format("{0}|{1}{2}\r\n", response, data, GetMultiSessionProtocolApdx(conn.ProtocolVersion));
      else 
        return string.Format("{0}|{1}|NOTHING{2}\r\n", response, data, GetMultiSessionProtocolApdx(conn.ProtocolVersion));
    }            

    /// <summary>
    /// Returns the number after connectionVersion=, or 0 when the field is absent. Convert.ToInt32
    /// throws on non-numeric text.
    /// </summary>
    private int GetProtocolVer(string[] dataArray)
    {
      for (int i = 0; i < dataArray.Length; i++) 
      {
        string[] array = dataArray[i].Split('=');

        if (array[0] == "connectionVersion") 
          return Convert.ToInt32(array[1]);
      }

      return 0;
    }

    /// <summary>
    /// Возвращает Пользователя которому передаётся|принимается уведомления
    /// </summary>
    /// <param name="dataArray">Входящие данные</param>
    /// <returns>Идентификатор пользователя</returns>
    private string GetUser(string[] dataArray)
    {
      // The first field whose part before '=' is userId wins. For example, [CONNECT, network=n1,
      // userId=u1] gives u1. The returned value stops at any second '='.
      for (int i = 0; i < dataArray.Length; i++) 
      {
        string[] array = dataArray[i].Split('=');

        if (array[0] == "userId") 
          return array[1];
      }

      return string.Empty;
    }

    /// <summary>
    /// Same lookup for the member key, which carries the partner id in the Xbox notices.
    /// </summary>
    private string GetMember(string[] dataArray)
    {
      for (int i = 0; i < dataArray.Length; i++) 
      {
        string[] array = dataArray[i].Split('=');

        if (array[0] == "member") 
          return array[1];
      }

      return string.Empty;
    }

    /// <summary>
    /// Возвращает идентификатор Сети
    /// </summary>
    /// <param name="dataArray">Входящие данные</param>
    /// <returns>Идентификатор Сети</returns>
    private string GetNetworkId(string[] dataArray)
    {
      // Same lookup for the network key; returns empty when it is absent, which callers test with
      // string.Empty.
      for (int i = 0; i < dataArray.Length; i++)
      {
        string[] array = dataArray[i].Split('=');
        if (array[0] == "network") 
          return array[1];
      }

      return string.Empty;
    } 

    /// <summary>
    /// Only the presence of the key matters, so an empty game= counts as true.
    /// </summary>
    private bool IsGame(string[] dataArray)
    {
      for (int i = 0; i < dataArray.Length; i++)
      {
        string[] array = dataArray[i].Split('=');
        if (array[0] == "game")
          return true;
      }

      return false;
    }

    /// <summary>
    /// Splits the game value on '+'. For example, game=a+b+c gives [a, b, c] and game= gives one
    /// empty string. With no game field the result is two nulls.
    /// </summary>
    private string[] GetGameInfo(string[] dataArray)
    {
      for (int i = 0; i < dataArray.Length; i++)
      {
        string[] array = dataArray[i].Split('=');
        if (array[0] == "game")
          return array[1].Split('+');
      }

      return new string[2];
    }

    /// <summary>
    /// Body parts use '~' instead of '=' between key and value. For example, type~2 gives "2".
    /// </summary>
    private string GetType(string[] dataArray)
    {
      for (int i = 0; i < dataArray.Length; i++)
      {
        string[] array = dataArray[i].Split('~');
        if (array[0] == "type") return array[1];
      }

      return string.Empty;
    }

    /// <summary>
    /// Returns the members XML or extended list; its format depends on the share type.
    /// </summary>
    private string GetMembers(string[] dataArray)
    {
      for (int i = 0; i < dataArray.Length; i++) 
      {
        string[] array = dataArray[i].Split('~');
        if (array[0] == "members") return array[1];
      }

      return string.Empty;
    }

    /// <summary>
    /// Returns the sharename value, used as the share's Name.
    /// </summary>
    private string GetShareName(string[] dataArray)
    {
      for (int i = 0; i < dataArray.Length; i++)
      {
        string[] array = dataArray[i].Split('~');
        if (array[0] == "sharename") return array[1];
      }

      return string.Empty;
    }

    /// <summary>
    /// Returns the sharedata value, still in the form the sender wrote it.
    /// </summary>
    private string GetShareData(string[] dataArray)
    {
      for (int i = 0; i < dataArray.Length; i++)
      {
        string[] array = dataArray[i].Split('~');
        if (array[0] == "sharedata") return array[1];
      }

      return string.Empty;
    }

    /// <summary>
    /// Rejoins the fields from the first BODY$ one to the end with '|' and strips the BODY$ prefix,
    /// restoring pipes the sender had in the text. For example, [userId=u, BODY$a, b] gives "a|b".
    /// </summary>
    private string GetMessageBody(string[] dataArray)
    {
      for (int i = 0; i < dataArray.Length; i++) 
      {
        string[] array = dataArray[i].Split('$');
        if (array[0] == "BODY") 
          return string.Join("|", dataArray, i, dataArray.Length - i).Substring("BODY$".Length);
      }

      return string.Empty;
    }

    /// <summary>
    /// Matches only a field that is exactly NOTHING, as written by CreateResponseString and
    /// XboxConnectResponse.
    /// </summary>
    private bool VrfyOnNothing(string[] dataArray)
    {
      for (int i = 0; i < dataArray.Length; i++) 
      {
        if (dataArray[i] == "NOTHING") return true;
      }

      return false;
    }
    #endregion

    #endregion

    #endregion

    #region IDisposable Members

    /// <summary>
    /// Stops the server as StopServer(exit) does, then empties the local shares and types in memory
    /// only; the files on disk remain. Exceptions are logged to the console and not rethrown.
    /// </summary>
    public void Dispose(bool exit)
    {
      try
      {
        StopServer(exit);

        shares.Clear();
        hashShareTypes.Clear();
      }
      catch(Exception exp)
      {
        Configuration.ToConsole("Sharing manager instance, Disposing, Exception: {0}", exp.Message);
      }
    }
    
    #endregion
  }

  #endregion ShareManager

}
