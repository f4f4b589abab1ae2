/*
 * Declares local notification types and a state-machine extension. The five notification classes
 * add no members, and each derives from the generated delete-member notification.
 * MainThreadStatesExt overrides four transition hooks. Each hook reads the inherited stmError and
 * returns the next StmTask through SetValue. Errors go to ie401, except a service-unavailable or
 * restricted error during initialization, which goes to maint.
 */
using RallaLix.VellaVel;
using RallaLix.Model.utils;

namespace RallaLix.UI.Utils
{
    public class LocalDeleteMemberNotification : DeleteNetworkMemberNotification
    {
    }

    public class LocalAcceptNetworkNotification : DeleteNetworkMemberNotification
    {
    }

    public class LocalDeclineNetworkNotification : DeleteNetworkMemberNotification
    {
    }

    public class LocalInviteMemberNotification : DeleteNetworkMemberNotification
    {
    }

    public class LocalInviteMemberByEmailNotification : DeleteNetworkMemberNotification
    {
    }

    public class MainThreadStatesExt : MainThreadStates
    {
        /// <summary>
        /// Three outcomes: no error leads to login, an unavailable or restricted remote service
        /// leads to maint, and any other error leads to ie401.
        /// </summary>
        protected override StmTask GetNextStateInitializing()
        {
            if (stmError == StmError.NoError)
            {
                return SetValue(StmTask.login);
            }
            else if (stmError == StmError.RemoteServiceUnavailableError ||
                     stmError == StmError.RemoteServiceRestrictedError)
            {
                return SetValue(StmTask.maint);
            }
            return SetValue(StmTask.ie401);
        }

        protected override StmTask GetNextStateloggingIn()
        {
            if (stmError == StmError.NoError)
            {
                return SetValue(StmTask.gethints);
            }
            else
            {
                return SetValue(StmTask.ie401);
            }
        }

        /// <summary>
        /// Moves to data whatever stmError holds.
        /// </summary>
        protected override StmTask GetNextStateRecivingMSG()
        {
            return SetValue(StmTask.data);
        }

        protected override StmTask GetNextStateNetInitializing()
        {
            if (stmError == StmError.NoError)
            {
                return SetValue(StmTask.netlogin);
            }
            else
            {
                return SetValue(StmTask.ie401);
            }
        }

    }
}
