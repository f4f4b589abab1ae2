using System;
using System.Runtime.InteropServices;
using RallaLix.Model.utils;

namespace Leaf.WebClient
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IWebConsole
    {
        void log(Object message);
    }

    /// <summary>
    /// The page's console: its messages go to the program's log.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class WebConsole : IWebConsole
    {
        private static WebConsole instance = new WebConsole();

        public static WebConsole Instance()
        {
            return instance;
        }

        public void log(Object message)
        {
            Configuration.ToConsole("WebConsole: {0}", message);
        }
    }
}
