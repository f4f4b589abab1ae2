/*
 * Sends chat text to a contact's peer through ShareContainer, as a lazily created singleton. Send
 * looks up the peer IP from the contact's UserID via ReallyP2PConnMap and passes an empty string
 * as the second argument.
 */
using System;
using System.Text;
using RallaLix.Model.plugin.IM;
using BelvaTro;
using RallaLix.UI.Utils;
using RallaLix.UI.Controls;
using RallaLix.Model.utils;

namespace RallaLix.UI.Utils
{
    public class Sender : ISender 
    {
        private static Sender instance = null;
        #region Constructor
        private Sender()
        {
        }
        #endregion

        #region Имплиментация ISender
        public void Send(MsgContent content)
        {
            ShareContainer.SendMessageToChat(ReallyP2PConnMap.GetIpByUserId(content.Contact.UserID), String.Empty, SerializeObject(content.Message));
        }
        #endregion

        #region Public Method
        /// <summary>
        /// Creates the instance on the first call and returns the same one afterwards.
        /// </summary>
        public static Sender GetInstance()
        {
            if (instance == null)
            {
                instance = new Sender();
            }
            return instance;
        }
        #endregion

        #region Private method
        /// <summary>
        /// Encodes the text as Base64 of its UTF-8 bytes, so "hi" becomes "aGk="; null yields an
        /// empty string.
        /// </summary>
        private string SerializeObject(string data)
        {
            if (data == null)
            {
                return string.Empty;
            }

            return Convert.ToBase64String(Encoding.UTF8.GetBytes(data));
        }
        #endregion
    }
}
