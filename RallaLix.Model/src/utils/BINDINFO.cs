/*
 * Mirrors the Windows URL moniker BINDINFO structure so it can be passed to COM. Sequential layout
 * keeps the native field order, and each MarshalAs fixes a field's native form: four-byte unsigned
 * integers, wide-string pointers, embedded structs and an IUnknown pointer. The explicit LPWStr
 * attributes keep strings wide whatever CharSet.Auto would choose.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace RallaLix.Model.utils
{
    /// <summary>
    /// 标示绑定的信息（包括：函数的回调,绑定的方式,要绑定对象的信息等等）
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct BINDINFO
    {
        /// <summary>
        /// Native code reads this to tell which fields exist, so set it to Marshal.SizeOf of this
        /// struct before passing it.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 cbSize; //指明结构体大小           
        [MarshalAs(UnmanagedType.LPWStr)]
        public String szExtraInfo; //保留未用,设为NULL       
        [MarshalAs(UnmanagedType.Struct)]
        public STGMEDIUM stgmedData; //和绑定请求有关的附加数据       
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 grfBindInfoF; //下载选项，指明缓冲的方式      
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 dwBindVerb; //HTTP请求的方式和任何附加信息      
        [MarshalAs(UnmanagedType.LPWStr)]
        public String szCustomVerb; //HTTP请求方式为自定义时请求的方式       
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 cbstgmedData; //绑定请求时提取的附加数据的大小     
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 dwOptions; //扩展缓冲的方式，一般为0         
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 dwOptionsFlags; //操作的选项      
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 dwCodePage; //安全操作的代码页标识符  
        [MarshalAs(UnmanagedType.Struct)]
        public SECURITY_ATTRIBUTES securityAttributes; //安全属性        
        /// <summary>
        /// A Guid is blittable and sits inline as 16 bytes, so it needs no MarshalAs.
        /// </summary>
        public Guid iid;//指向IUnknown的指针，URL绑定到该输出对象
        [MarshalAs(UnmanagedType.IUnknown)]
        public Object punk;//指示调用代码的应用程序的线程模式      
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 dwReserved; //保留未用
    }
}
