using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Reflection;

namespace PelnoRex
{
    public abstract class Marshaler
    {
        protected string[] GetParameters(object optionalParams)
        {
            List<string> parameters = new List<string>();
            if (Marshal.IsComObject(optionalParams))
            {
                IReflect ir = optionalParams as IReflect;
                PropertyInfo[] pis = null;
                if (ir != null)
                {
                    pis = ir.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);
                    foreach (PropertyInfo pi in pis)
                    {
                        object obj = pi.GetValue(ir, null);
                        if (!Marshal.IsComObject(obj))
                        {
                            parameters.Add(obj.ToString());
                        }
                    }
                }
            }
            else if (!(optionalParams is System.Reflection.Missing))
            {
                parameters.Add(optionalParams.ToString());
            }
            return parameters.ToArray();
        }

        protected bool GetBoolean(object prms)
        {
            if (Marshal.IsComObject(prms))
            {
                IReflect ir = prms as IReflect;
                PropertyInfo[] pis = null;
                if (ir != null)
                {
                    pis = ir.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);
                    foreach (PropertyInfo pi in pis)
                    {
                        return Convert.ToBoolean(pi.GetValue(ir, null));
                    }
                }
            }
            else if (!(prms is System.Reflection.Missing))
            {
                return Convert.ToBoolean(prms);
            }
            return false;
        }

        protected string GetString(object prms)
        {
            if (Marshal.IsComObject(prms))
            {
                IReflect ir = prms as IReflect;
                PropertyInfo[] pis = null;
                if (ir != null)
                {
                    pis = ir.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);
                    foreach (PropertyInfo pi in pis)
                    {
                        return pi.GetValue(ir, null).ToString();
                    }
                }
            }
            else if (!(prms is System.Reflection.Missing))
            {
                return prms.ToString();
            }
            return string.Empty;
        }

        protected void ReleaseComObject(object obj)
        {
            if (Marshal.IsComObject(obj))
            {
                Marshal.ReleaseComObject(obj);
            }
        }
    }
}
