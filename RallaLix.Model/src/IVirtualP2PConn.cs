/*
 * Declares a serializable peer connection with a virtual flag, settable state, task and status
 * values, and a SetConnState method.
 */
using System.Runtime.Serialization;
using RallaLix.Model.utils;

namespace RallaLix.Model
{
    public interface IVirtualP2PConn : ISerializable
    {
        bool IsVirtualConn { get; set; }


        P2PCONN_STATE ConnState { get; set; }

        P2PCONN_TASK ConnTask { get; set; }


        P2PCONN_STATUS ConnStatus { get; set; }

        void SetConnState(P2PCONN_STATE connstate);
    }
}
