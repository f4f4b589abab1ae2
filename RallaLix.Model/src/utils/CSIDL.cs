using System;

namespace RallaLix.Model.utils
{
    /// <summary>
    /// Shell special folder ids (the CSIDL_ numbers, which Environment.SpecialFolder shares). Both
    /// spellings the callers use name the same number.
    /// </summary>
    public enum CSIDL
    {
        CSIDL_DESKTOP = 0x0000,
        MYDOCUMENTS = 0x0005,
        MYMUSIC = 0x000d,
        MYVIDEO = 0x000e,
        COMMON_PROGRAMS = 0x0017,
        COMMON_DESKTOPDIRECTORY = 0x0019,
        WINDOWS = 0x0024,
        SYSTEM = 0x0025,
        MYPICTURES = 0x0027,
        PROFILE = 0x0028,
        COMPUTERSNEARME = 0x003d,
        CSIDL_COMMON_DESKTOPDIRECTORY = COMMON_DESKTOPDIRECTORY,
        CSIDL_PROFILE = PROFILE
    }

    /// <summary>
    /// Shell known folders; Id is the folder's KNOWNFOLDERID, as SHGetKnownFolderPath takes it.
    /// </summary>
    public sealed class KnownFolder
    {
        public static readonly KnownFolder ControlPanelFolder = new KnownFolder("82A74AEB-AEB4-465C-A014-D097EE346D63");
        public static readonly KnownFolder RecycleBinFolder = new KnownFolder("B7534046-3ECB-4C18-BE4E-64CD4CB7D6AC");
        public static readonly KnownFolder AdminTools = new KnownFolder("724EF170-A42D-4FEF-9F26-B60E846FBA4F");
        public static readonly KnownFolder CommonAdminTools = new KnownFolder("D0384E7D-BAC3-4797-8F14-CBA229B392B5");
        public static readonly KnownFolder ConnectionsFolder = new KnownFolder("6F0CD92B-2E97-45D1-88FF-B0D186B8DEDD");
        public static readonly KnownFolder NetHood = new KnownFolder("C5ABBF53-E17F-4121-8900-86626FC2C973");
        public static readonly KnownFolder NetworkFolder = new KnownFolder("D20BEEC4-5CA8-4905-AE3B-BF251EA09B53");
        public static readonly KnownFolder PrintersFolder = new KnownFolder("76FC4E2D-D6AD-4519-A663-37BD56068185");
        public static readonly KnownFolder PrintHood = new KnownFolder("9274BD8D-CFD1-41C3-B35E-B13F55A758F4");
        public static readonly KnownFolder ProgramFiles = new KnownFolder("905E63B6-C1BF-494E-B29C-65B732D3D21A");
        public static readonly KnownFolder ProgramFilesX64 = new KnownFolder("6D809377-6AF0-444B-8957-A3773F02200E");
        public static readonly KnownFolder ProgramFilesX86 = new KnownFolder("7C5A40EF-A0FB-4BFC-874A-C0F2E0B9FA8E");
        public static readonly KnownFolder ProgramFilesCommon = new KnownFolder("F7F1ED05-9F6D-47A2-AAAE-29D317C6F066");
        public static readonly KnownFolder ProgramFilesCommonX64 = new KnownFolder("6365D5A7-0F0D-45E5-87F6-0DA56B6A4F7D");
        public static readonly KnownFolder ProgramFilesCommonX86 = new KnownFolder("DE974D24-D9C6-4D3E-BF91-F4455120B917");
        public static readonly KnownFolder Windows = new KnownFolder("F38BF404-1D43-42F2-9305-67DE0B28FC23");
        public static readonly KnownFolder System = new KnownFolder("1AC14E77-02E7-4E5D-B744-2EB1AE5198B7");
        public static readonly KnownFolder SystemX86 = new KnownFolder("D65231B0-B2F1-4857-A4CE-A8E7C6EA7D27");

        public readonly Guid Id;

        private KnownFolder(string id)
        {
            Id = new Guid(id);
        }
    }
}
