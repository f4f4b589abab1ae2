/*
 * Declares managed copies of Windows native structures and constants for use with native calls:
 * network share records, shell column and display-name values, process start flags, service
 * settings, window z-order, token data and toolbar messages and notifications. Enums for the
 * program's own stages, errors and start options sit beside them. The file holds no methods and no
 * state. Each struct's field order and width and each enum's numeric value must match the native
 * side, so reordering fields or inserting a member changes what is marshaled.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace RallaLix.Model.utils
{
	public struct SHARE_INFO_2
	{
		/// <summary>
		/// The string fields marshal as pointers to UTF-16 text, while the password stays a raw
		/// IntPtr for the caller to read.
		/// </summary>
		[MarshalAs(UnmanagedType.LPWStr)]
		public string shi2_netname;

		/// <summary>
		/// Holds SHARE_TYPE values; the high bit marks a special share, so 2147483648 | 0 is a
		/// special disk share and masking off that bit leaves the base type.
		/// </summary>
		public uint shi2_type;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string shi2_remark;

		public int shi2_permissions;

		public int shi2_max_uses;

		public int shi2_current_uses;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string shi2_path;

		public IntPtr shi2_passwd;
	}

	public struct SHARE_INFO_502
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string shi502_netname;

		public uint shi502_type;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string shi502_remark;

		public int shi502_permissions;

		public int shi502_max_uses;

		public int shi502_current_uses;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string shi502_path;

		public IntPtr shi502_passwd;

		/// <summary>
		/// Beyond the fields of SHARE_INFO_2, this record adds a reserved word and a pointer to the
		/// share's security descriptor.
		/// </summary>
		public int shi502_reserved;

		public IntPtr shi502_security_descriptor;
	}

	public enum SHARE_TYPE : ulong
	{
		STYPE_DISKTREE = 0UL,
		STYPE_PRINTQ = 1UL,
		STYPE_DEVICE = 2UL,
		STYPE_IPC = 3UL,
		STYPE_SPECIAL = 2147483648UL
	}

	/// <summary>
	/// One value packs flags in the high 16 bits (SHCIDS_BITMASK) and a column index in the low 16
	/// (SHCIDS_COLUMNMASK), so value &amp; 65535 yields the column.
	/// </summary>
	public enum SHCIDS : uint
	{
		SHCIDS_ALLFIELDS = 2147483648u,
		SHCIDS_CANONICALONLY = 268435456u,
		SHCIDS_BITMASK = 4294901760u,
		SHCIDS_COLUMNMASK = 65535u
	}

	[Flags]
	[ComVisible(false)]
	public enum SHCOLSTATE
	{
		TYPE_STR = 1,
		TYPE_INT = 2,
		TYPE_DATE = 3,
		/// <summary>
		/// TYPE_STR, TYPE_INT and TYPE_DATE are values in the low four bits, not flags. TYPE_DATE
		/// (3) equals TYPE_STR | TYPE_INT, so compare (state &amp; TYPEMASK) with a type rather
		/// than testing single bits.
		/// </summary>
		TYPEMASK = 15,
		ONBYDEFAULT = 16,
		SLOW = 32,
		EXTENDED = 64,
		SECONDARYUI = 128,
		HIDDEN = 256,
		PREFER_VARCMP = 512
	}

	[ComVisible(false)]
	public struct SHCOLUMNID
	{
		public Guid fmtid;

		public uint pid;
	}

	public enum SHGFP_TYPE
	{
		SHGFP_TYPE_CURRENT,
		SHGFP_TYPE_DEFAULT
	}

	public enum SHGNO
	{
		/// <summary>
		/// NORMAL and INFOLDER are 0 and 1, and the others are bits that combine with them;
		/// INFOLDER | FORPARSING gives 32769.
		/// </summary>
		SHGDN_NORMAL,
		SHGDN_INFOLDER,
		SHGDN_FOREDITING = 4096,
		SHGDN_FORADDRESSBAR = 16384,
		SHGDN_FORPARSING = 32768
	}

	public struct SHITEMID
	{
		public ushort cb;

		[MarshalAs(UnmanagedType.LPArray)]
		public byte[] abID;
	}

	[Flags]
	public enum SLGP_FLAGS
	{
		SLGP_SHORTPATH = 1,
		SLGP_UNCPRIORITY = 2,
		SLGP_RAWPATH = 4
	}

	[Flags]
	public enum STARTF : uint
	{
		STARTF_USESHOWWINDOW = 1u,
		STARTF_USESIZE = 2u,
		STARTF_USEPOSITION = 4u,
		STARTF_USECOUNTCHARS = 8u,
		STARTF_USEFILLATTRIBUTE = 16u,
		STARTF_RUNFULLSCREEN = 32u,
		STARTF_FORCEONFEEDBACK = 64u,
		STARTF_FORCEOFFFEEDBACK = 128u,
		STARTF_USESTDHANDLES = 256u
	}

	/// <summary>
	/// The members at offset 4 overlap. Only the one that uType names (a STRRET_TYPE value) holds
	/// data, so read that one alone. That offset holds in a 32-bit process; in a 64-bit one the
	/// native union starts at 8, so there hand the struct to StrRetToBSTR. Size covers the union's
	/// MAX_PATH bytes of cStr text in either.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 272)]
	public struct STRRET
	{
		[FieldOffset(0)]
		public uint uType;

		[FieldOffset(4)]
		public IntPtr pOleStr;

		[FieldOffset(4)]
		public IntPtr pStr;

		[FieldOffset(4)]
		public uint uOffset;

		[FieldOffset(4)]
		public IntPtr cStr;
	}

	/// <summary>
	/// These values are the ones STRRET.uType takes to say which overlapping member holds the text.
	/// </summary>
	public enum STRRET_TYPE
	{
		STRRET_WSTR,
		STRRET_OFFSET,
		STRRET_CSTR
	}

	public struct STYLESTRUCT
	{
		public int styleOld;

		public int styleNew;
	}

	public enum SUPPORTS_BINDING_INTERFACE_FLAGS
	{
		NCF_LOWER = 1,
		NCF_UPPER
	}

	[Flags]
	public enum SendMessageTimeoutFlags : uint
	{
		/// <summary>
		/// SMTO_NORMAL is 0, so it adds nothing when combined; SMTO_BLOCK | SMTO_ABORTIFHUNG gives
		/// 3.
		/// </summary>
		SMTO_NORMAL = 0u,
		SMTO_BLOCK = 1u,
		SMTO_ABORTIFHUNG = 2u,
		SMTO_NOTIMEOUTIFNOTHUNG = 8u,
		SMTO_ERRORONEXIT = 32u
	}

	public enum ServiceConfig2InfoLevel
	{
		SERVICE_CONFIG_DESCRIPTION = 1,
		SERVICE_CONFIG_FAILURE_ACTIONS,
		SERVICE_CONFIG_DELAYED_AUTO_START_INFO
	}

	public enum ServiceError
	{
		SERVICE_ERROR_IGNORE,
		SERVICE_ERROR_NORMAL,
		SERVICE_ERROR_SEVERE,
		SERVICE_ERROR_CRITICAL,
		/// <summary>
		/// Normal is an alias of SERVICE_ERROR_NORMAL (1), just as AutoStart and KernelDriver below
		/// alias 2 and 1.
		/// </summary>
		Normal = SERVICE_ERROR_NORMAL
	}

	public enum ServiceStart : uint
	{
		SERVICE_BOOT_START,
		SERVICE_SYSTEM_START,
		SERVICE_AUTO_START,
		SERVICE_DEMAND_START,
		SERVICE_DISABLED,
		AutoStart = SERVICE_AUTO_START
	}

	[Flags]
	public enum ServiceType : uint
	{
		SERVICE_KERNEL_DRIVER = 1u,
		SERVICE_FILE_SYSTEM_DRIVER = 2u,
		SERVICE_WIN32_OWN_PROCESS = 16u,
		SERVICE_WIN32_SHARE_PROCESS = 32u,
		SERVICE_INTERACTIVE_PROCESS = 256u,
		KernelDriver = SERVICE_KERNEL_DRIVER
	}

	public enum SetWindowPosZOrder
	{
		HWND_TOP,
		HWND_BOTTOM,
		/// <summary>
		/// The negative members stand for special window handles and must be widened to IntPtr when
		/// passed as one; -1 becomes the all-ones pointer value.
		/// </summary>
		HWND_TOPMOST = -1,
		HWND_NOTOPMOST = -2
	}

	public enum ShowMsg
	{
		Yes,
		No,
		None
	}

	public enum SimpleServiceCustomCommands
	{
		/// <summary>
		/// Custom service control codes run from 128 to 255, so these take 128, 129 and 130.
		/// </summary>
		StopWorker = 128,
		RestartWorker,
		CheckWorker
	}

	[Flags]
	public enum StartAppType
	{
		None = 0,
		AutoLogin = 1,
		NonAutoLogin = 2,
		Silent = 4,
		INSTALL = 8,
		LAUNCH = 16,
		/// <summary>
		/// The upper-case names alias the bits above, with both SILENT_MODE and QUIET equal to 4,
		/// so formatting a value may show any of its alias names.
		/// </summary>
		NONE = None,
		AUTO_LOGIN = AutoLogin,
		NO_AUTO_LOGIN = NonAutoLogin,
		SILENT_MODE = Silent,
		QUIET = Silent
	}

	[Flags]
	public enum StmError
	{
		/// <summary>
		/// Each error is a distinct bit from 1 to 65536, so several can be held at once; LOGIN |
		/// CONNECTION is 3, and NoError equals 0.
		/// </summary>
		NONE = 0,
		LOGIN = 1,
		CONNECTION = 2,
		INIT_P2P = 4,
		REM_P2P = 8,
		WAIT_INIT_P2P = 16,
		ENVIRONMENT = 32,
		INIT_SERV_6887 = 64,
		VRF_NET_CONN = 128,
		VERSION = 256,
		WEB_CONN = 512,
		NET_CONN = 1024,
		WEB_METHOD = 2048,
		WEB_CONN_RESTORE = 4096,
		LOGIN_EMPTY_ACT = 8192,
		LICENSING = 16384,
		RemoteServiceUnavailableError = 32768,
		RemoteServiceRestrictedError = 65536,
		NoError = NONE
	}

	public enum StmTask
	{
		/// <summary>
		/// Unlike StmError, these are sequential stages from 0 to 24, not bits, and login reuses
		/// LOGIN's 3. Inserting a member renumbers every later one.
		/// </summary>
		NONE,
		INIT_WEB,
		INIT_CONN,
		LOGIN,
		INIT_P2P,
		INIT_NET_LIST,
		VRF_P2P_CONN,
		VRF_NET_CONN,
		VRF_WEB_CONN,
		VRF_DBSIZE,
		VRF_VERSION,
		VRF_LICENSING_S,
		VRF_LICENSING_R,
		LOST_NET_CONN,
		ERROR_NET_CONN,
		ERROR_WEB_CONN,
		MSG_RECEIVING,
		MSG_LOOP,
		STOPING,
		STOPED,
		maint,
		ie401,
		gethints,
		data,
		netlogin,
		login = LOGIN
	}

	public enum SubItemPortion
	{
		LVIR_BOUNDS,
		LVIR_ICON,
		LVIR_LABEL
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct TOKEN_LINKED_TOKEN
	{
		public IntPtr LinkedToken;
	}

	public enum TOKEN_TYPE
	{
		TokenPrimary = 1,
		TokenImpersonation
	}

	public enum ThreadAbortState
	{
		None,
		Aborting,
		Aborted
	}

	/// <summary>
	/// Pack = 1 puts Luid at offset 4 and Attr at 12, for 16 bytes matching a TOKEN_PRIVILEGES with
	/// one entry. Default packing would align the long to offset 8 and make the struct 24 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct TokPriv1Luid
	{
		public int Count;

		public long Luid;

		public uint Attr;
	}

	public enum ToolBarButtonInfoFlags
	{
		TBIF_IMAGE = 1,
		TBIF_TEXT,
		TBIF_STATE = 4,
		TBIF_STYLE = 8,
		TBIF_LPARAM = 16,
		TBIF_COMMAND = 32,
		TBIF_SIZE = 64,
		/// <summary>
		/// These two are sentinel image indexes, not flags to combine with the TBIF bits.
		/// </summary>
		I_IMAGECALLBACK = -1,
		I_IMAGENONE = -2
	}

	public enum ToolBarButtonStates
	{
		TBSTATE_CHECKED = 1,
		TBSTATE_PRESSED,
		TBSTATE_ENABLED = 4,
		TBSTATE_HIDDEN = 8,
		TBSTATE_INDETERMINATE = 16,
		TBSTATE_WRAP = 32,
		TBSTATE_ELLIPSES = 64,
		TBSTATE_MARKED = 128
	}

	public enum ToolBarExStyles
	{
		TBSTYLE_EX_DRAWDDARROWS = 1,
		TBSTYLE_EX_HIDECLIPPEDBUTTONS = 16,
		TBSTYLE_EX_DOUBLEBUFFER = 128
	}

	public enum ToolBarMessages
	{
		/// <summary>
		/// A member without a value takes the previous one plus one, so the explicit values restart
		/// the count. TB_ENABLEBUTTON is 1025, and the A and unsuffixed add/insert names share 1044
		/// and 1045. TB_REPLACEBITMAP resumes at 1070 after TB_GETBUTTONTEXTW's 1099.
		/// </summary>
		WM_USER = 1024,
		TB_ENABLEBUTTON,
		TB_CHECKBUTTON,
		TB_PRESSBUTTON,
		TB_HIDEBUTTON,
		TB_INDETERMINATE,
		TB_MARKBUTTON,
		TB_ISBUTTONENABLED = 1033,
		TB_ISBUTTONCHECKED,
		TB_ISBUTTONPRESSED,
		TB_ISBUTTONHIDDEN,
		TB_ISBUTTONINDETERMINATE,
		TB_ISBUTTONHIGHLIGHTED,
		TB_SETSTATE = 1041,
		TB_GETSTATE,
		TB_ADDBITMAP,
		TB_ADDBUTTONSA,
		TB_INSERTBUTTONA,
		TB_ADDBUTTONS = 1044,
		TB_INSERTBUTTON,
		TB_DELETEBUTTON,
		TB_GETBUTTON,
		TB_BUTTONCOUNT,
		TB_COMMANDTOINDEX,
		TB_SAVERESTOREA,
		TB_CUSTOMIZE,
		TB_ADDSTRINGA,
		TB_GETITEMRECT,
		TB_BUTTONSTRUCTSIZE,
		TB_SETBUTTONSIZE,
		TB_SETBITMAPSIZE,
		TB_AUTOSIZE,
		TB_GETTOOLTIPS = 1059,
		TB_SETTOOLTIPS,
		TB_SETPARENT,
		TB_SETROWS = 1063,
		TB_GETROWS,
		TB_GETBITMAPFLAGS,
		TB_SETCMDID,
		TB_CHANGEBITMAP,
		TB_GETBITMAP,
		TB_GETBUTTONTEXTA,
		TB_GETBUTTONTEXTW = 1099,
		TB_REPLACEBITMAP = 1070,
		TB_SETINDENT,
		TB_SETIMAGELIST,
		TB_GETIMAGELIST,
		TB_LOADIMAGES,
		TB_GETRECT,
		TB_SETHOTIMAGELIST,
		TB_GETHOTIMAGELIST,
		TB_SETDISABLEDIMAGELIST,
		TB_GETDISABLEDIMAGELIST,
		TB_SETSTYLE,
		TB_GETSTYLE,
		TB_GETBUTTONSIZE,
		TB_SETBUTTONWIDTH,
		TB_SETMAXTEXTROWS,
		TB_GETTEXTROWS,
		TB_GETOBJECT,
		TB_GETBUTTONINFOW,
		TB_SETBUTTONINFOW,
		TB_GETBUTTONINFOA,
		TB_SETBUTTONINFOA,
		TB_INSERTBUTTONW,
		TB_ADDBUTTONSW,
		TB_HITTEST,
		TB_SETDRAWTEXTFLAGS,
		TB_GETHOTITEM,
		TB_SETHOTITEM,
		TB_SETANCHORHIGHLIGHT,
		TB_GETANCHORHIGHLIGHT,
		TB_SAVERESTOREW = 1100,
		TB_ADDSTRINGW,
		TB_MAPACCELERATORA,
		TB_GETINSERTMARK,
		TB_SETINSERTMARK,
		TB_INSERTMARKHITTEST,
		TB_MOVEBUTTON,
		TB_GETMAXSIZE,
		TB_SETEXTENDEDSTYLE,
		TB_GETEXTENDEDSTYLE,
		TB_GETPADDING,
		TB_SETPADDING,
		TB_SETINSERTMARKCOLOR,
		TB_GETINSERTMARKCOLOR
	}

	public enum ToolBarNotifications
	{
		/// <summary>
		/// These negative codes arrive in a notification's header code field; the tooltip range
		/// sits near -520 and the toolbar range near -700.
		/// </summary>
		TTN_NEEDTEXTA = -520,
		TTN_NEEDTEXTW = -530,
		TBN_QUERYINSERT = -706,
		TBN_DROPDOWN = -710,
		TBN_HOTITEMCHANGE = -713
	}
}
