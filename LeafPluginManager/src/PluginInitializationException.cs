/*
 * Signals a failed plugin Init; PluginManager catches it and skips that plugin.
 */
using System;

namespace LeafPluginManager.p2p.Plugin
{
	public class PluginInitializationException : Exception
	{		
		public PluginInitializationException(string message) : base (message)
		{
		}
	}
}
