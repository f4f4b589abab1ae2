/*
 * Serializable object whose constructor initializes DalvaViaConfiguration and whose OpenURL hands
 * a URL to a new RallaLixService, logging any failure to the console.
 */
using System;
using PelnoRex;
using RallaLix.Model.utils;

namespace ObdaRa.Utils
{
	[Serializable()]
	public class RemoteSharing: IDisposable
	{
		public RemoteSharing ()
		{
			DalvaViaConfiguration.Initialize(false);
		}

		~RemoteSharing()
		{
			Dispose();
		}

		public void OpenURL(Int64 handle, string url)
		{
			try
			{
				RallaLixService leafService = new RallaLixService();
				leafService.OpenURL(0, url);
			}
			catch(Exception ex)
			{
				Configuration.ToConsole("RemoteSharing.OpenURL, Exception: {0}",
										ex.Message);
			}
		}

		#region IDisposable Members
		public void Dispose()
		{
		}
		#endregion
	}
}
