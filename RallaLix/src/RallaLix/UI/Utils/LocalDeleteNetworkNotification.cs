/*
 * Declares an empty local subclass of the generated delete-network notification, adding no
 * members.
 */
using RallaLix.VellaVel;

namespace RallaLix.UI.Utils
{
    public class LocalDeleteNetworkNotification : DeleteNetworkNotification
    {
    }
}
