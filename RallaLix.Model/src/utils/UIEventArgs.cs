/*
 * Carries a message id and a Hashtable of extra values to UI handlers; as a MarshalByRefObject, an
 * instance passed to another application domain is reached by reference. The network, contact and
 * connection subclasses only pass the id through.
 */
using System;
using System.Collections;

namespace RallaLix.Model.utils
{
	/// <summary>
	/// Summary description for UIEventArgs.
	/// </summary>
	public class UIEventArgs : MarshalByRefObject
	{
		#region fields
		public int MsgId;

		public Hashtable hash = new Hashtable();
		#endregion
		#region constructors

			public UIEventArgs()
		{
		}

		public UIEventArgs(int msgID):this()
		{
			MsgId = msgID;
		}

		/// <summary>
		/// In an unchecked context, ids above int.MaxValue become negative.
		/// </summary>
		public UIEventArgs(uint msgID):this((int)msgID)
		{
		}

		public UIEventArgs(int msgID, string message)
		{
			MsgId = msgID;
			// The message text is stored under the NTFY_STR key.
			hash["NTFY_STR"] = message;
		}

		#endregion	
	} // END OF UIEventArgs


	public class NetworkEventArgs : UIEventArgs
	{
		public NetworkEventArgs(int msgID) : base(msgID)	{	}
	} // END OF NetworkEventArgs


	public class ContactEventArgs : UIEventArgs
	{
		public ContactEventArgs(int msgID) : base(msgID){	}
	} // END OF ContactEventArgs


	public class ChangeConnectionEventArgs : NetworkEventArgs
	{
		public ChangeConnectionEventArgs(int msgID) : base(msgID) {	}
	} // END OF ChangeConnectionEventArgs
}
