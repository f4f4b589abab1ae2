namespace Microsoft.Win32.TaskScheduler
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Xml.Serialization;

    public interface IBindAsExecAction
    {
        string GetPowerShellCommand();
    }

    /// <summary>
    /// COM calls go by vtable slot, so keep the methods in this order.
    /// </summary>
    [ComImport, SuppressUnmanagedCodeSecurity, Guid("EAEC7A8F-27A0-4DDC-8675-14726A01A38A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITaskHandlerStatus
    {
        void UpdateStatus([In] short percentComplete, [In, MarshalAs(UnmanagedType.BStr)] string statusMessage);
        /// <summary>
        /// UnmanagedType.Error passes the int as an HRESULT.
        /// </summary>
        void TaskCompleted([In, MarshalAs(UnmanagedType.Error)] int taskErrCode);
    }

    public interface ITriggerDelay
    {
        TimeSpan Delay { get; set; }
    }

    public interface ITriggerUserId
    {
        string UserId { get; set; }
    }

    /// <summary>
    /// Declared out of numeric order. Execute is 0, so an unset value means Execute.
    /// </summary>
    public enum TaskActionType
    {
        ComHandler = 5,
        Execute = 0,
        SendEmail = 6,
        ShowMessage = 7
    }

    public enum TaskCompatibility
    {
        AT = 0,
        V1 = 1,
        V2 = 2,
        V2_1 = 3,
        V2_2 = 4
    }

    public enum TaskCreation
    {
        /// <summary>
        /// The values are bits even without [Flags]: CreateOrUpdate 6 is Create 2 | Update 4.
        /// </summary>
        Create = 2,
        CreateOrUpdate = 6,
        Disable = 8,
        DontAddPrincipalAce = 0x10,
        IgnoreRegistrationTriggers = 0x20,
        Update = 4,
        ValidateOnly = 1
    }

    public enum TaskInstancesPolicy
    {
        Parallel,
        Queue,
        IgnoreNew,
        StopExisting
    }

    public enum TaskProcessTokenSidType
    {
        None,
        Unrestricted,
        Default
    }

    [Flags]
    public enum TaskRights
    {
        /// <summary>
        /// Execute and Read are both 0x120089, so ToString may return either name. FullControl
        /// 0x1f01ff includes every listed bit.
        /// </summary>
        AppendData = 4,
        ChangePermissions = 0x40000,
        Delete = 0x10000,
        DeleteChild = 0x40,
        Execute = 0x120089,
        ExecuteFile = 0x20,
        FullControl = 0x1f01ff,
        Read = 0x120089,
        ReadAttributes = 0x80,
        ReadData = 1,
        ReadExtendedAttributes = 8,
        ReadPermissions = 0x20000,
        Synchronize = 0x100000,
        TakeOwnership = 0x80000,
        Write = 0x120116,
        WriteAttributes = 0x100,
        WriteData = 2,
        WriteExtendedAttributes = 0x10
    }

    [Flags]
    public enum TaskRunFlags
    {
        AsSelf = 1,
        IgnoreConstraints = 2,
        NoFlags = 0,
        UseSessionId = 4,
        UserSID = 8
    }

    public enum TaskRunLevel
    {
        /// <summary>
        /// XML uses the XmlEnum names, so LUA is written as "LeastPrivilege".
        /// </summary>
        [XmlEnum(Name="LeastPrivilege")]
        LUA,
        [XmlEnum(Name="HighestAvailable")]
        Highest
    }

    /// <summary>
    /// Values 5 and 6 are not defined here.
    /// </summary>
    public enum TaskSessionStateChangeType
    {
        ConsoleConnect = 1,
        ConsoleDisconnect = 2,
        RemoteConnect = 3,
        RemoteDisconnect = 4,
        SessionLock = 7,
        SessionUnlock = 8
    }

    public enum TaskState
    {
        Disabled = 1,
        Queued = 2,
        Ready = 3,
        Running = 4,
        /// <summary>
        /// Unknown is 0, so a default TaskState reads as Unknown.
        /// </summary>
        Unknown = 0
    }

    /// <summary>
    /// Stored as short. AllWeeks 0x1f is 1|2|4|8|0x10, First through Last week.
    /// </summary>
    [Flags]
    public enum WhichWeek : short
    {
        AllWeeks = 0x1f,
        FirstWeek = 1,
        FourthWeek = 8,
        LastWeek = 0x10,
        SecondWeek = 2,
        ThirdWeek = 4
    }
}
