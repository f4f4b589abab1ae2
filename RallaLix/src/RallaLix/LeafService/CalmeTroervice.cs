/*
 * Web service client that adds an HTTP Basic Authorization header to every request when both
 * credentials are set. Instances come only from InitializeService, which applies the configured
 * proxy and stores the credentials. ConfigureService then passes those credentials and the proxy
 * to the P2P network's Config call and adopts the returned peer network URL as Url.
 */
using System;
using System.Text;
using RallaLix.VellaVel;
using System.Windows.Forms;
using Leaf.Controls;
using RallaLix.Model.utils;
using System.Security.Permissions;
using System.Net.Sockets;
using System.Net;
using System.Xml.Serialization;
using RallaLix.UI.Utils;
using NorvaLor;
using RallaLix.Model.utils.UI;
using RallaLix.Properties;
using RallaLix.Model.utils.Options;

namespace RallaLix.LeafService
{
	public class CalmeTroervice : RallaLix.VellaVel.CalmeTroWebServiceService
	{
		#region Variables

		/// <summary>
		/// Both fields must be non-empty for the header to be added.
		/// </summary>
		private string authUser = string.Empty;
		private string authPass = string.Empty;

		#endregion

		#region Constructor

		/// <summary>
		/// Private, so InitializeService is the only way to create an instance.
		/// </summary>
		private CalmeTroervice()
		{
		}

		#endregion

		public string AuthUser
		{
			get { return authUser; }
			set { authUser = value; }
		}

		public string AuthPass
		{
			get { return authPass; }
			set { authPass = value; }
		}

		protected override System.Net.WebRequest GetWebRequest(Uri uri)
		{
			System.Net.WebRequest result = base.GetWebRequest(uri);

			// For example, user "a" and password "b" give "a:b", which is UTF-8 encoded, Base64
			// encoded and prefixed with "Basic ".
			if ((authUser != string.Empty) && (authPass != string.Empty))
			{
				string authInfo = authUser + ":" + authPass;
				byte[] toEncodeAsBytes = new byte[authInfo.Length];
				toEncodeAsBytes = System.Text.Encoding.UTF8.GetBytes(authInfo);
				authInfo = Convert.ToBase64String(toEncodeAsBytes);
				authInfo = "Basic " + authInfo;
				result.Headers["AUTHORIZATION"] = authInfo;
			}

			return result;
		}

		public static CalmeTroervice InitializeService(string username, string password)
		{
			CalmeTroervice service = new CalmeTroervice();
			service.Proxy = UI.Utils.Options.Instance.ProxyOptions.WebProxy;
			service.PreAuthenticate = true;
			service.AuthUser = username;
			service.AuthPass = password;
			return service;
		}

		public bool VerifyConnection()
		{
			return HttpUtils.VerifyConnection(Settings.Default.CONFIG_SERVER, Proxy);
		}

		public bool ConfigureService()
		{
			string url;
			bool res;

			try {
				// Any non-negative Config result counts as success; a negative result or any
				// exception gives false.
				if (LeafClientApp.P2PManager.P2PNetwork.Config(AuthUser, AuthPass, Proxy) >= 0) {
					url = LeafClientApp.P2PManager.P2PNetwork.getPeerNetworkURL();
					// Url is assigned before the empty check, so it is overwritten even when false
					// is returned.
					if (!StringUtils.IsEmpty(Url = url))
						res = true;
					else
						res = false;
				} else {
						res = false;
				}
			} catch {
				res = false;
			}

			return res;
		}

		[SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.Infrastructure)]
		public override object InitializeLifetimeService()
		{
			return null;
		}

		#region Dispose Pattern

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion

	}

}
