/*
 * Serializable session record holding one counter, RestartCounter, which is written and read by
 * hand through ISerializable under the key "RestartCounter".
 */
using System;
using System.Runtime.Serialization;

namespace ObdaRa.Utils.Options
{
    [Serializable]
    public class SessionData : ISerializable
    {
        /// <summary>
        /// [NonSerialized] does not stop this value on the ISerializable path, because
        /// GetObjectData writes it explicitly.
        /// </summary>
        [NonSerialized]
        protected int restartCounter; // Counter of application successful restart

        public SessionData() { }

        /// <summary>
        /// Deserialization constructor. It throws SerializationException if the data has no
        /// RestartCounter entry.
        /// </summary>
        protected SessionData(SerializationInfo info, StreamingContext context)
        {
            restartCounter = info.GetInt32("RestartCounter");
        }

        public SessionData(SessionData data)
        {
            RestartCounter = data.RestartCounter;
        }

        public int RestartCounter
        {
            get
            {
                return restartCounter;
            }
            set
            {
                if (restartCounter != value)
                {
                    restartCounter = value;
                }
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("RestartCounter", restartCounter, typeof(int));
        }
    }
}
