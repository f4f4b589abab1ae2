using System;
using System.Collections.Generic;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.EnterpriseServices;
using System.Runtime.InteropServices;
using System.Reflection;
using RallaLix.Model.utils;

namespace PelnoRex
{
    ////////////////////////////////////////////////////////////////
    // This class wraps the multicast delegate, so users can unsubscribe.
    // For special scenario, the consumer can specify whether it wants the last
    // event to simulate the situation that it misses out the event in the middle.

    [Guid("DD8F393F-3989-4297-A5B3-2688BA12715C")]

    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComSourceInterfaces(typeof(IRallaLixServiceEvents))]
    [ComVisible(true)]

    public class ExtendedDalvaViaServiceDelegate : System.ContextBoundObject,
		IExtendedDalvaViaServiceDelegate, IRallaLixServiceEvents_Event, IDisposable
	{
		private static object eventLock = new object();
        private object activeXCallbackObject;
        private DalvaViaServiceDelegate srvDelegate;
		private object command;
		private object[] lastData;

        public event DalvaViaServiceDelegate DalvaViaServiceEvents
        {
            add
            {
                AddEventHandler(value, EventCondition.FireToNoSubscriber);
            }
            remove
            {
                RemoveEventHandler(value, EventCondition.FireToNoSubscriber);
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public ExtendedDalvaViaServiceDelegate() 
        {
            this.srvDelegate = null;
            this.lastData = null;
            this.command = null;
        }

        public ExtendedDalvaViaServiceDelegate(ExtendedDalvaViaServiceDelegate other)
        {
            if (other != null)
            {
                this.srvDelegate = other.srvDelegate;
                this.lastData = other.lastData;
                this.command = other.command;
            }
            else
            {
                this.srvDelegate = null;
                this.lastData = null;
                this.command = null;
            }
        }


        #region IExtendedDalvaViaServiceDelegate Members
        public static ExtendedDalvaViaServiceDelegate operator + (ExtendedDalvaViaServiceDelegate del, DalvaViaServiceDelegate handler)
        {
            ExtendedDalvaViaServiceDelegate del_new = new ExtendedDalvaViaServiceDelegate(del);
            del_new.AddEventHandler(handler, EventCondition.FireToNoSubscriber);
            return del_new;
        }
        
        public static ExtendedDalvaViaServiceDelegate operator -(ExtendedDalvaViaServiceDelegate del, DalvaViaServiceDelegate handler)
        {
            ExtendedDalvaViaServiceDelegate del_new = new ExtendedDalvaViaServiceDelegate(del);
            del_new.RemoveEventHandler(handler, EventCondition.FireToNoSubscriber);
            return del_new;
        }
		public void AddEventHandler(DalvaViaServiceDelegate handler, EventCondition condition)
		{
			object[] data1;
			object com;
			lock(ExtendedDalvaViaServiceDelegate.eventLock)
			{
				data1 = this.lastData;
				com = this.command;
			}
			AddEventHandler(handler, condition, com, data1);
		}

		public void RemoveEventHandler(DalvaViaServiceDelegate handler, EventCondition condition)
		{
			object[] data1;
			object com;
			lock(ExtendedDalvaViaServiceDelegate.eventLock)
			{
				data1 = this.lastData;
				com = this.command;
			}
			RemoveEventHandler(handler, condition, com, data1);
		}


		public void AddEventHandler(DalvaViaServiceDelegate handler, EventCondition condition, object command, params object[] valueToFire)
		{
			lock(ExtendedDalvaViaServiceDelegate.eventLock)
			{
				if (this.srvDelegate != null)
				{
					this.srvDelegate += handler;
				}
				else
				{
					this.srvDelegate = handler;
				}
			}
			switch (condition)
			{
				case EventCondition.FireToCurrentSubscriber:
					handler(command, valueToFire);
					break;

				case EventCondition.FireToAllSubscribers:
					TriggerEvent(command, valueToFire);
					break;
			}
		}

		public void RemoveEventHandler(DalvaViaServiceDelegate handler, EventCondition condition, object command, params object[] valueToFire)
		{
			switch (condition)
			{
				case EventCondition.FireToCurrentSubscriber:
					handler(command, valueToFire);
					break;

				case EventCondition.FireToAllSubscribers:
					TriggerEvent(command, valueToFire);
					break;
			}

			lock(ExtendedDalvaViaServiceDelegate.eventLock)
			{
				if (this.srvDelegate != null)
				{
					this.srvDelegate -= handler;
				}
			}
		}


        public object ScriptCallbackObject
        {
            get { return this.activeXCallbackObject; }
            set
            {
                object previous;
                lock (ExtendedDalvaViaServiceDelegate.eventLock)
                {
                    previous = this.activeXCallbackObject;
                    if (!object.ReferenceEquals(value, previous))
                    {
                        try
                        {
                            if (this.activeXCallbackObject != null && Marshal.IsComObject(this.activeXCallbackObject))
                                Marshal.ReleaseComObject(this.activeXCallbackObject);
                        }
                        catch
                        { }
                    }
                    this.activeXCallbackObject = value;
                }

                if (this.activeXCallbackObject != null)
                {
                    if (previous == null)
                        this.AddEventHandler(new DalvaViaServiceDelegate(TriggerScriptCallback), EventCondition.FireToNoSubscriber);
                }
                else
                {
                    this.RemoveEventHandler(new DalvaViaServiceDelegate(TriggerScriptCallback), EventCondition.FireToNoSubscriber);
                }
            }
        }
        #endregion
        
        #region IEventSource<DalvaViaServiceDelegate> Members

        public void TriggerEvent(object command, params object[] state)
        {
            DalvaViaServiceDelegate del1 = null;
            lock (ExtendedDalvaViaServiceDelegate.eventLock)
            {
                del1 = this.srvDelegate;
                this.lastData = state;
            }
			if (del1 != null)
				del1(command, state);
        }
      
        void TriggerScriptCallback(object command, params object[] state)
        {
            if (this.activeXCallbackObject == null)
                return;

            object comObject = null;
            lock (ExtendedDalvaViaServiceDelegate.eventLock)
            {
                comObject = this.activeXCallbackObject;
            }

            System.Type oType = comObject.GetType();
            try
            {
		        List<object> myl = new List<object>();
		        myl.Add(command);
		        if (state != null)
	            {
		            foreach (object o in state)
			            myl.Add(o);
		        }
		        oType.InvokeMember("", BindingFlags.InvokeMethod, null, comObject, myl.ToArray());
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("ExtendedDalvaViaServiceDelegate.TriggerScriptCallback, Exception - {0}", ex.Message);
                this.activeXCallbackObject = null;
                RemoveEventHandler(new DalvaViaServiceDelegate(TriggerScriptCallback), EventCondition.FireToNoSubscriber);
            }
        }

        
        #endregion

        
        #region IDisposable Members

        public void Dispose()
        {
            this.ScriptCallbackObject = null;
            this.srvDelegate = null;
            this.command = null;
            this.lastData = null;
        }

        #endregion
    }
}
