using System;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using RallaLix.Model.utils;

namespace PelnoRex
{
    [Serializable, ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual)]
    public class DispatchObject : System.MarshalByRefObject, RallaLix.Model.utils.IObjectSafety, IReflect, IDisposable
    {

        protected Boolean extendLiveTime;
        protected string instanceId = Guid.NewGuid().ToString();

        public DispatchObject()
        {
        }

        ~DispatchObject() 
        {
            Dispose();
        }

        #region IObjectSafety Members

        public int GetInterfaceSafetyOptions(ref Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
        {
            pdwSupportedOptions = 3;
            pdwEnabledOptions = pdwSupportedOptions;
            return 0;
        }

        public int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            return 0;
        }
        
        #endregion
        #region IReflect Members

        public string ToString
        {
            get
            {
                return base.ToString();
            }
        }

        public System.Reflection.FieldInfo GetField(string name, BindingFlags bindingAttr)
        {
            return this.GetType().GetField(name, bindingAttr);
        }

        public FieldInfo[] GetFields(BindingFlags bindingAttr)
        {
            return this.GetType().GetFields(bindingAttr);
        }

        public MemberInfo[] GetMember(string name, BindingFlags bindingAttr)
        {
            return this.GetType().GetMember(name, bindingAttr);
        }

        public MemberInfo[] GetMembers(BindingFlags bindingAttr)
        {
            return this.GetType().GetMembers(bindingAttr);
        }

        public MethodInfo GetMethod(string name, BindingFlags bindingAttr)
        {
            return this.GetType().GetMethod(name, bindingAttr);
        }

        public MethodInfo GetMethod(string name, BindingFlags bindingAttr, Binder binder, Type[] types, ParameterModifier[] modifiers)
        {
            return this.GetType().GetMethod(name, bindingAttr, binder, types, modifiers);
        }

        public MethodInfo[] GetMethods(BindingFlags bindingAttr)
        {
            return this.GetType().GetMethods(bindingAttr);
        }

        public PropertyInfo[] GetProperties(BindingFlags bindingAttr)
        {
            return this.GetType().GetProperties(bindingAttr);
        }

        public PropertyInfo GetProperty(string name, BindingFlags bindingAttr, Binder binder, Type returnType, Type[] types, ParameterModifier[] modifiers)
        {
            return this.GetType().GetProperty(name, bindingAttr, binder, returnType, types, modifiers);
        }

        public PropertyInfo GetProperty(string name, BindingFlags bindingAttr)
        {
            return this.GetType().GetProperty(name, bindingAttr);
        }

        public object InvokeMember(string name, BindingFlags invokeAttr, Binder binder, object target, object[] args, ParameterModifier[] modifiers, System.Globalization.CultureInfo culture, string[] namedParameters)
        {
            try
            {
                if ((invokeAttr & BindingFlags.CreateInstance) == BindingFlags.CreateInstance)
                {
                    return CreateInstance();
                }
                else
                {
                    return target.GetType().InvokeMember(name, invokeAttr, binder, target, args, modifiers, culture, namedParameters);
                }
            }
            catch (Exception ex)
            {
                StringBuilder argsText = new StringBuilder();
                foreach (object o in args)
                {
                    if (o == null)
                    {
                        argsText.Append("param: null");
                        argsText.Append(" ; ");
                    }
                    else if (!Marshal.IsComObject(o))
                    {
                        argsText.Append("param: ");
                        argsText.Append(o.ToString());
                        argsText.Append(" , type: ");
                        argsText.Append(o.GetType().Name);
                        argsText.Append(" ; ");
                    }
                    else
                    {
                        argsText.Append("param: obj");
                        argsText.Append(" , type: ");
                        argsText.Append("__ComObject ; ");
                    }
                }
                Configuration.ToConsole("DispatchObject.InvokeMember Exception: {0}, Method={1}, args={2}, id = {3}", ex.Message, name, argsText.ToString(), instanceId);
                return null;
            }
        }

        public Type UnderlyingSystemType
        {
            get
            {
                return this.GetType().UnderlyingSystemType;
            }
        }
        #endregion

        protected virtual DispatchObject CreateInstance()
        {
            return (DispatchObject)Activator.CreateInstance(this.GetType());
        }


        #region IDisposable Members

        public virtual void Dispose()
        {
            GC.Collect();
        }
        
        #endregion
    }
}
