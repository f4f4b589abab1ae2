/*
 * Drives a step-by-step task sequence. Callers record the user's request with SetState(UserAction)
 * and report outcomes with SetState(StmError) or SetState(StmTask), then call GetNextState to
 * advance. GetNextState reads the three protected fields, picks the next task, stores it through
 * SetValue and returns it, so each call moves the shared stmTask one step. With no errors the path
 * runs NONE, INIT_WEB, INIT_CONN, VRF_LICENSING_S, LOGIN, VRF_VERSION, INIT_P2P, INIT_NET_LIST,
 * VRF_P2P_CONN, VRF_DBSIZE, MSG_RECEIVING, then cycles through VRF_LICENSING_R, MSG_LOOP and
 * MSG_RECEIVING. Release resets the sequence; Dispose also clears the user request.
 */
using System;

namespace RallaLix.Model.utils
{
    public class MainThreadStates : IDisposable
    {
        /// <summary>
        /// True when the user asked to exit or log out, or when stmError is exactly INIT_P2P or
        /// REM_P2P; it only reads state and changes nothing.
        /// </summary>
        public bool IsExited
        {
            get
            {
                // (userAction ^ StandBy) == LogOut holds exactly when userAction equals LogOut ^
                // StandBy, because XOR is its own inverse.
                if (userAction == UserAction.Exit || userAction == UserAction.LogOut || (userAction ^ UserAction.StandBy) == UserAction.LogOut)
                {
                    return true;
                }


                if (stmError == StmError.INIT_P2P || stmError == StmError.REM_P2P)
                {
                    return true;
                }


                return false;
            }
        }

        /// <summary>
        /// Set true when VRF_VERSION finishes with no error and cleared by Release; after a
        /// connection check succeeds it chooses VRF_VERSION over LOGIN.
        /// </summary>
        public bool IsLoggedIn;

        /// <summary>
        /// Current error, current task and latest user request; GetNextState reads all three but
        /// writes only stmTask and IsLoggedIn.
        /// </summary>
        protected StmError stmError;
        protected StmTask stmTask;
        protected UserAction userAction;

        /// <summary>
        /// Overwrites the user request without checks; Exit or LogOut takes effect on the next
        /// GetNextState call.
        /// </summary>
        public virtual void SetState(UserAction userTask)
        {
            userAction = userTask;
        }

        public virtual void SetState(StmTask currTask)
        {
            // While stopping, only STOPED is accepted, so a late report such as MSG_LOOP cannot
            // pull the sequence out of shutdown; from any other task every value is stored.
            if (StmTask.STOPING == stmTask && StmTask.STOPED != currTask)
            {
                return;
            }


            stmTask = currTask;
        }

        public virtual void SetState(StmError newError)
        {
            // INIT_P2P, REM_P2P and INIT_P2P | LICENSING are sticky: no later error replaces them
            // until Release, or GetError after Exit, sets NONE.
            if (stmError == StmError.INIT_P2P || stmError == StmError.REM_P2P || stmError == (StmError.INIT_P2P | StmError.LICENSING))
            {
                return;
            }
            else if (stmError == (StmError.CONNECTION | StmError.NET_CONN))
            {
                // While the network failure CONNECTION | NET_CONN is held, these two web-level
                // reports are dropped so they cannot hide it; any other error still replaces it.
                if (newError == (StmError.CONNECTION | StmError.WEB_CONN) || newError == (StmError.WEB_CONN | StmError.WEB_METHOD))
                {
                    return;
                }
            }

            stmError = newError;
        }

        public virtual StmTask GetNextState()
        {
            // A user stop request wins over everything else: the first call moves to STOPING and
            // the next to STOPED. Once STOPED, neither inner test returns, and the chain below
            // also yields STOPED.
            if (userAction == UserAction.Exit || userAction == UserAction.LogOut || (userAction ^ UserAction.StandBy) == UserAction.LogOut)
            {
                if (stmTask != StmTask.STOPING && stmTask != StmTask.STOPED)
                {
                    return SetValue(StmTask.STOPING);
                }


                if (stmTask == StmTask.STOPING)
                {
                    return SetValue(StmTask.STOPED);
                }
            }


            // These errors, including INIT_SERV_6887, force the same two-step stop whatever the
            // current task is.
            if (stmError == StmError.INIT_P2P || stmError == StmError.REM_P2P || stmError == StmError.INIT_SERV_6887 || stmError == (StmError.INIT_P2P | StmError.LICENSING))
            {
                if (stmTask != StmTask.STOPING && stmTask != StmTask.STOPED)
                {
                    return SetValue(StmTask.STOPING);
                }

                if (stmTask == StmTask.STOPING)
                {
                    return SetValue(StmTask.STOPED);
                }
            }


            // From here each branch tests the current task, usually together with the error, and
            // the first match wins, so order matters where two branches test the same task.
            if (StmTask.NONE == stmTask)
            {
                return SetValue(StmTask.INIT_WEB);
            }
            else if (stmTask == StmTask.INIT_WEB && StmError.NONE == stmError)
            {
                return SetValue(StmTask.INIT_CONN);
            }
            else if (stmTask == StmTask.INIT_WEB && StmError.NONE != stmError)
            {
                return SetValue(StmTask.STOPING);
            }
            else if (stmTask == StmTask.INIT_CONN)
            {
                return GetNextStateInitializing();
            }
            else if (stmTask == StmTask.VRF_LICENSING_S)
            {
                return GetNextStateLicensingS();
            }
            else if (stmTask == StmTask.LOGIN)
            {
                return GetNextStateloggingIn();
            }
            else if (stmTask == StmTask.VRF_VERSION && StmError.NONE == stmError)
            {
                // A clean version check marks the session as logged in, so a later recovered
                // connection goes to VRF_VERSION and then to INIT_P2P again instead of to LOGIN.
                IsLoggedIn = true;


                return SetValue(StmTask.INIT_P2P);
            }
            else if (stmTask == StmTask.VRF_VERSION && StmError.VERSION == stmError)
            {
                return SetValue(StmTask.STOPING);
            }
            else if (stmTask == StmTask.VRF_VERSION && StmError.WEB_CONN_RESTORE == stmError)
            {
                // A version check that ends with a restored web connection resumes the message
                // loop instead of redoing P2P setup.
                return SetValue(StmTask.MSG_LOOP);
            }
            else if (stmTask == StmTask.INIT_P2P && StmError.NONE == stmError)
            {
                return SetValue(StmTask.INIT_NET_LIST);
            }
            else if (stmTask == StmTask.INIT_P2P && StmError.NONE != stmError)
            {
                return SetValue(StmTask.STOPING);
            }
            else if (stmTask == StmTask.INIT_NET_LIST)
            {
                return GetNextStateNetInitializing();
            }
            else if (stmTask == StmTask.VRF_P2P_CONN && StmError.NONE == stmError)
            {
                return SetValue(StmTask.VRF_DBSIZE);
            }
            else if (stmTask == StmTask.VRF_DBSIZE && StmError.NONE == stmError)
            {
                return SetValue(StmTask.MSG_RECEIVING);
            }
            else if (stmTask == StmTask.VRF_P2P_CONN && StmError.WAIT_INIT_P2P == stmError)
            {
                // While P2P is still initializing, the task stays VRF_P2P_CONN so the caller
                // repeats the check.
                return SetValue(StmTask.VRF_P2P_CONN);
            }
            else if (stmTask == StmTask.VRF_P2P_CONN && StmError.CONNECTION == (stmError ^ StmError.NET_CONN))
            {
                return SetValue(StmTask.STOPING);
            }
            else if (stmTask == StmTask.MSG_RECEIVING && StmError.NONE == stmError)
            {
                return GetNextStateRecivingMSG();
            }
            else if (stmTask == StmTask.VRF_LICENSING_R)
            {
                return GetNextStateLicensingR();
            }
            else if (stmTask == StmTask.MSG_LOOP || stmTask == StmTask.MSG_RECEIVING)
            {
                // In the message phase a network or web connection error diverts to
                // ERROR_NET_CONN; if neither matches, there is no return here and control falls
                // through to the second chain.
                if (StmError.CONNECTION == (stmError ^ StmError.NET_CONN) || StmError.CONNECTION == (stmError ^ StmError.WEB_CONN))
                {
                    return SetValue(StmTask.ERROR_NET_CONN);
                }
            }

            if (StmTask.MSG_LOOP == stmTask && StmError.NONE == stmError)
            {
                return SetValue(StmTask.MSG_RECEIVING);
            }
            else if ((stmTask == StmTask.MSG_LOOP || stmTask == StmTask.MSG_RECEIVING) && StmError.WEB_METHOD == (stmError ^ StmError.WEB_CONN))
            {
                return SetValue(StmTask.ERROR_WEB_CONN);
            }
            else if (stmTask == StmTask.ERROR_WEB_CONN && StmError.NONE == stmError)
            {
                return SetValue(StmTask.MSG_RECEIVING);
            }
            else if (StmTask.VRF_NET_CONN == stmTask && StmError.CONNECTION == (stmError ^ StmError.NET_CONN))
            {
                return SetValue(StmTask.VRF_NET_CONN);
            }
            else if (StmTask.VRF_WEB_CONN == stmTask && StmError.CONNECTION == (stmError ^ StmError.NET_CONN))
            {
                return SetValue(StmTask.ERROR_NET_CONN);
            }
            else if (StmTask.VRF_WEB_CONN == stmTask && StmError.CONNECTION == (stmError ^ StmError.WEB_CONN))
            {
                return SetValue(StmTask.VRF_WEB_CONN);
            }
            else if (stmTask == StmTask.VRF_NET_CONN && StmError.NONE == stmError)
            {
                // After a clean network check, IsLoggedIn decides between verifying the version
                // again and logging in again.
                if (IsLoggedIn)
                {
                    return SetValue(StmTask.VRF_VERSION);
                }
                else
                {
                    return SetValue(StmTask.LOGIN);
                }
            }
            else if (stmTask == StmTask.VRF_WEB_CONN && stmError == StmError.WEB_CONN_RESTORE)
            {
                if (IsLoggedIn)
                {
                    return SetValue(StmTask.VRF_VERSION);
                }
                else
                {
                    return SetValue(StmTask.LOGIN);
                }
            }
            else if (stmTask == StmTask.LOST_NET_CONN)
            {
                return SetValue(StmTask.STOPING);
            }
            else if (StmTask.STOPING == stmTask)
            {
                return SetValue(StmTask.STOPED);
            }
            else if (StmTask.STOPED == stmTask)
            {
                // STOPED maps to itself until Release or SetState changes the task.
                return SetValue(StmTask.STOPED);
            }


            // Any task and error pair that no branch matched ends here; NONE makes the next call
            // restart at INIT_WEB.
            return SetValue(StmTask.NONE);
        }

        public virtual StmError GetError()
        {
            // Reading the error after an Exit request clears it, sticky errors included, so this
            // getter changes state.
            if (UserAction.Exit == userAction)
            {
                stmError = StmError.NONE;
            }

            return stmError;
        }

        public virtual UserAction GetUState()
        {
            return userAction;
        }

        /// <summary>
        /// Resets the task, the error and the login flag but keeps userAction, so a pending Exit or
        /// LogOut still applies on the next GetNextState call.
        /// </summary>
        public virtual void Release()
        {
            IsLoggedIn = false;
            stmError = StmError.NONE;
            stmTask = StmTask.NONE;
        }

        public virtual void Dispose()
        {
            // Unlike Release, this also sets the user request to None.
            Release();


            userAction = UserAction.None;
        }

        /// <summary>
        /// The single write point for stmTask; it returns the stored value so each branch records
        /// and reports in one statement, and an override can observe every transition.
        /// </summary>
        protected virtual StmTask SetValue(StmTask currTask)
        {
            return stmTask = currTask;
        }

        /// <summary>
        /// Handles INIT_CONN: no error goes to VRF_LICENSING_S, a network or web connection error
        /// goes to ERROR_NET_CONN, and anything else goes to STOPING.
        /// </summary>
        protected virtual StmTask GetNextStateInitializing()
        {
            if (StmError.NONE == stmError)
            {
                return SetValue(StmTask.VRF_LICENSING_S);
            }
            else if (StmError.CONNECTION == (stmError ^ StmError.NET_CONN) || StmError.CONNECTION == (stmError ^ StmError.WEB_CONN))
            {
                return SetValue(StmTask.ERROR_NET_CONN);
            }
            else if (StmError.CONNECTION != (stmError ^ StmError.NET_CONN) && StmError.CONNECTION != (stmError ^ StmError.WEB_CONN))
            {
                return SetValue(StmTask.STOPING);
            }


            return SetValue(StmTask.STOPING);
        }

        /// <summary>
        /// Handles LOGIN the same way, with VRF_VERSION as the success step.
        /// </summary>
        protected virtual StmTask GetNextStateloggingIn()
        {
            if (StmError.NONE == stmError)
            {
                return SetValue(StmTask.VRF_VERSION);
            }
            else if (StmError.CONNECTION == (stmError ^ StmError.NET_CONN) || StmError.CONNECTION == (stmError ^ StmError.WEB_CONN))
            {
                return SetValue(StmTask.ERROR_NET_CONN);
            }
            else if (StmError.CONNECTION != (stmError ^ StmError.NET_CONN) && StmError.CONNECTION != (stmError ^ StmError.WEB_CONN))
            {
                return SetValue(StmTask.STOPING);
            }


            return SetValue(StmTask.STOPING);
        }

        /// <summary>
        /// VRF_LICENSING_S has no recovery path: any error stops the sequence.
        /// </summary>
        protected virtual StmTask GetNextStateLicensingS()
        {
            if (StmError.NONE == stmError)
            {
                return SetValue(StmTask.LOGIN);
            }


            return SetValue(StmTask.STOPING);
        }

        protected virtual StmTask GetNextStateRecivingMSG()
        {
            // GetNextState calls this only when stmError is NONE, so it always steps on to
            // VRF_LICENSING_R.
            return SetValue(StmTask.VRF_LICENSING_R);
        }

        protected virtual StmTask GetNextStateLicensingR()
        {
            if (StmError.NONE == stmError)
            {
                return SetValue(StmTask.MSG_LOOP);
            }
            else if (StmError.LICENSING == stmError || StmError.LICENSING == (stmError ^ StmError.CONNECTION))
            {
                return SetValue(StmTask.STOPING);
            }
            else if (StmError.CONNECTION == (stmError ^ StmError.NET_CONN) || StmError.CONNECTION == (stmError ^ StmError.WEB_CONN))
            {
                return SetValue(StmTask.ERROR_NET_CONN);
            }


            return SetValue(StmTask.STOPING);
        }

        /// <summary>
        /// Handles INIT_NET_LIST by the same pattern, with VRF_P2P_CONN as the success step.
        /// </summary>
        protected virtual StmTask GetNextStateNetInitializing()
        {
            if (StmError.NONE == stmError)
            {
                return SetValue(StmTask.VRF_P2P_CONN);
            }
            else if (StmError.CONNECTION == (stmError ^ StmError.NET_CONN) || StmError.CONNECTION == (stmError ^ StmError.WEB_CONN))
            {
                return SetValue(StmTask.ERROR_NET_CONN);
            }
            else if (StmError.CONNECTION != (stmError ^ StmError.NET_CONN) && StmError.CONNECTION != (stmError ^ StmError.WEB_CONN))
            {
                return SetValue(StmTask.STOPING);
            }


            return SetValue(StmTask.STOPING);
        }
    }
}
