/*
 * Keeps settings in the Windows system profile (win.ini) through the Win32 profile functions, and
 * supplies an input dialog, a new-folder dialog, the application class and a table of interned
 * symbols. Each WinIniFileSpec method unpacks its Clipper-style argument array by position, turns
 * string arguments into native strings tracked in a per-call list, and releases them in a finally
 * block once the Win32 call has returned. GetSection asks the API for a section's key names and
 * then calls GetString once per name. Both dialogs store their result in a field before calling
 * EndDialog, and the owner reads that field afterwards through a property.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using Vulcan;
using Vulcan.Internal;
using Vulcan.VO;
using RT = VulcanRTFuncs.Functions;
using Win32 = VulcanVOWin32APILibrary.Functions;

/// <summary>
/// Overrides the IniFileSpec accessors with the Win32 profile calls, which take no file name and
/// therefore always address the Windows system profile.
/// </summary>
public class WinIniFileSpec : IniFileSpec
{

    /// <summary>Retrieve an integer value from an entry in an INI file </summary>
    /// <param name="__args">sSection, sEntry, nDefault.</param>
    [ClipperCallingConvention(new string[] { "sSection", "sEntry", "nDefault" })]
    public override __Usual @GetInt(params __Usual[] __args)  
    {
        // A missing argument keeps its default value, and arguments beyond the third are ignored.
        __Usual sSection = default; __Usual sEntry = default; __Usual nDefault = default;
        if (__args != null)
        {
            if (__args.Length > 0) sSection=__args[0];
            if (__args.Length > 1) sEntry=__args[1];
            if (__args.Length > 2) nDefault=__args[2];
        }
        // Every String2Psz call below adds its native pointer to this list, and the finally block
        // frees them all. The pointers therefore stay valid through the Win32 call and are freed
        // even if a cast or the call throws.
        List<IntPtr> __vStrings = new List<IntPtr>();
        try
        {
            // With no nDefault given, 0 is used, so an entry that does not exist reads as 0.
            RT.Default(ref nDefault, 0);
            return Win32.GetProfileInt(new __Psz(CompilerServices.String2Psz((string)sSection, __vStrings)), new __Psz(CompilerServices.String2Psz((string)sEntry, __vStrings)), (int)nDefault);
        }
        finally
        {
            CompilerServices.String2PszRelease(__vStrings);
        }
    }
    /// <summary>Retrieve all of the entries within a particular INI file section</summary>
    /// <param name="__args">sSection.</param>
    [ClipperCallingConvention(new string[] { "sSection" })]
    public override unsafe __Usual @GetSection(params __Usual[] __args)  
    {
        __Usual sSection = default;
        // Only the first argument is used, and any others are ignored.
        if (__args != null && __args.Length > 0) sSection=__args[0];
        List<IntPtr> __vStrings = new List<IntPtr>();
        try
        {
            string cEntries = "";
            string cEntry = "";
            __Array aSection = new __Array(new __Usual[0]);
            // The 8192-byte buffer limits the key list, and the API truncates a longer list to fit
            // it.
            void* pEntries = RT.MemAlloc(8192u);
            // Passing a null key name makes GetProfileString copy every key name in the section,
            // each ending in a NUL. The return value is the count of characters copied, not
            // counting the final terminator.
            uint dwBytesReturned = (uint)(short)Win32.GetProfileString(new __Psz(CompilerServices.String2Psz((string)sSection, __vStrings)), new __Psz(IntPtr.Zero), new __Psz(CompilerServices.String2Psz("", __vStrings)), (__Psz)pEntries, 8192u);
            // Copying an exact length keeps the embedded NULs, which the loop below uses to split
            // the names. A section with keys a and bb gives the string "a", NUL, "bb", NUL.
            cEntries = RT.Mem2String(pEntries, dwBytesReturned);
            RT.MemFree(pEntries);
            // dwBytesReturned is reused to hold the position of the next NUL, which marks where
            // the current name ends. For "bb" followed by a NUL, position 3 yields "bb", and the
            // rest starts at position 4. When no NUL remains, At3 returns 0 and the loop ends, so
            // an empty or missing section skips the loop.
            while ((dwBytesReturned = RT.At3(RT.Chr(0u), cEntries, 2u)) != 0)
            {
                cEntry = RT.Left(cEntries, dwBytesReturned - 1);
                // Each row is a two-element array of name and value. The value comes from a
                // separate GetString call, so a key with an empty value gets GetString's
                // single-space default.
                RT.AAdd(aSection, new __Array(new __Usual[] { cEntry, this.GetString(sSection, cEntry) }));
                cEntries = RT.SubStr2(cEntries, dwBytesReturned + 1);
            }
            // For a section with no keys, this is an empty array.
            return (__Usual) (aSection);
        }
        finally
        {
            CompilerServices.String2PszRelease(__vStrings);
        }
    }
    /// <summary>Locate the value for a specific INI file entry within a  section</summary>
    /// <param name="__args">sSection, sEntry, sDefault.</param>
    [ClipperCallingConvention(new string[] { "sSection", "sEntry", "sDefault" })]
    public override unsafe __Usual @GetString(params __Usual[] __args)  
    {
        __Usual sSection = default; __Usual sEntry = default; __Usual sDefault = default;
        if (__args != null)
        {
            if (__args.Length > 0) sSection=__args[0];
            if (__args.Length > 1) sEntry=__args[1];
            if (__args.Length > 2) sDefault=__args[2];
        }
        List<IntPtr> __vStrings = new List<IntPtr>();
        try
        {
            string cIniString = "";

            // Without an sDefault, a missing entry reads as a single space rather than an empty
            // string.
            RT.Default(ref sDefault, " ");
            void* pIniEntry = RT.MemAlloc(8192u);
            Win32.GetProfileString(new __Psz(CompilerServices.String2Psz((string)sSection, __vStrings)), new __Psz(CompilerServices.String2Psz((string)sEntry, __vStrings)), new __Psz(CompilerServices.String2Psz((string)sDefault, __vStrings)), (__Psz)pIniEntry, 8192u);
            // The text is copied up to the first NUL before the buffer is freed on the next line,
            // so this order must stay.
            cIniString = RT.Psz2String((__Psz)pIniEntry);
            RT.MemFree(pIniEntry);
            return (__Usual) (cIniString);
        }
        finally
        {
            CompilerServices.String2PszRelease(__vStrings);
        }
    }
    /// <summary>Write an integer INI file entry  </summary>
    /// <param name="__args">sSection, sEntry, nInt.</param>
    [ClipperCallingConvention(new string[] { "sSection", "sEntry", "nInt" })]
    public override __Usual @WriteInt(params __Usual[] __args)  
    {
        __Usual sSection = default; __Usual sEntry = default; __Usual nInt = default;
        if (__args != null)
        {
            if (__args.Length > 0) sSection=__args[0];
            if (__args.Length > 1) sEntry=__args[1];
            if (__args.Length > 2) nInt=__args[2];
        }
        List<IntPtr> __vStrings = new List<IntPtr>();
        try
        {
            // Str pads the number to a fixed width, and AllTrim strips that padding so the entry
            // is stored as, for example, "42".
            Win32.WriteProfileString(new __Psz(CompilerServices.String2Psz((string)sSection, __vStrings)), new __Psz(CompilerServices.String2Psz((string)sEntry, __vStrings)), new __Psz(CompilerServices.String2Psz(RT.AllTrim(RT.Str(nInt)), __vStrings)));
            // The Win32 result is not passed on, and the method returns the object itself.
            return (__Usual) (this);
        }
        finally
        {
            CompilerServices.String2PszRelease(__vStrings);
        }
    }
    /// <summary>Write a character INI file entry </summary>
    /// <param name="__args">sSection, sEntry, sString.</param>
    [ClipperCallingConvention(new string[] { "sSection", "sEntry", "sString" })]
    public override __Usual @WriteString(params __Usual[] __args)  
    {
        __Usual sSection = default; __Usual sEntry = default; __Usual sString = default;
        if (__args != null)
        {
            if (__args.Length > 0) sSection=__args[0];
            if (__args.Length > 1) sEntry=__args[1];
            if (__args.Length > 2) sString=__args[2];
        }
        List<IntPtr> __vStrings = new List<IntPtr>();
        try
        {
            // The value is passed to WriteProfileString as given, with no trimming or conversion.
            Win32.WriteProfileString(new __Psz(CompilerServices.String2Psz((string)sSection, __vStrings)), new __Psz(CompilerServices.String2Psz((string)sEntry, __vStrings)), new __Psz(CompilerServices.String2Psz((string)sString, __vStrings)));
            return (__Usual) (this);
        }
        finally
        {
            CompilerServices.String2PszRelease(__vStrings);
        }
    }

} 

/// <summary>
/// Adds to the generated input dialog the storing of the entered value on OK.
/// </summary>
public class InputDialog : _InputDialog
{
    /// <summary>Input value.  </summary>
    protected __Usual uInput;
    /// <summary>Optional value. </summary>
    protected bool lOption;

    /// <summary>Input value</summary>
    public virtual __Usual Input
    {
        get
        {
            // This holds a value only after OK has been pressed, and otherwise stays NIL.
            return uInput;
        }
    }
    /// <summary>Optional Value </summary>
    public virtual __Usual Option
    {
        get
        {
            return (__Usual) (lOption);
        }
    }
    /// <summary>User pressed the pushbutton Ok</summary>
    [ClipperCallingConvention(new string[] { })]
    public virtual __Usual OkButton(params __Usual[] __args) 
    {
        oCCOKButton.SetFocus();
        // The edit value is captured before EndDialog closes the dialog.
        uInput = oDCInputText.Value;
        // A result of 1 marks the OK path, and CancelButton in NewDirDialog uses 2.
        this.EndDialog(1);
        return default(__Usual);
    }

} 

/// <summary>
/// Asks for a folder name and rejects, case-insensitively, any name already present in the listing
/// given at construction.
/// </summary>
public class NewDirDialog : _NewDirDialog
{
    /// <summary>New directory name</summary>
    protected string cNewDir;
    /// <summary>
    /// Listing of the target folder; the first element of each row is taken as the name. The
    /// creator hands it in.
    /// </summary>
    protected __Array aFiles;
    /// <summary>Dialog over oOwner for a new folder in the folder listed by aDir</summary>
    public NewDirDialog(DialogWindow oOwner, __Array aDir) : base(oOwner) { aFiles = aDir; }
    /// <summary>New directory name</summary>
    public virtual __Usual NewDir
    {
        get
        {
            return (__Usual) (cNewDir);
        }
    }
    /// <summary>User cancelled the operation</summary>
    [ClipperCallingConvention(new string[] { })]
    public override __Usual CancelButton(params __Usual[] __args) 
    {
        // Clearing the name makes NewDir return an empty string after a cancel, even if OK was
        // pressed earlier and rejected.
        cNewDir = "";
        this.EndDialog(2);
        return default(__Usual);
    }

    /// <summary>Collect new directory name </summary>
    [ClipperCallingConvention(new string[] { })]
    public virtual __Usual OKButton(params __Usual[] __args) 
    {
        string cTemp = "";
        // Upper-casing both sides makes the comparison below case-insensitive.
        cTemp = RT.Upper(this.oDCNewDir.TextValue);
        // AScan runs the block on each row, compares the upper-cased first element with cTemp, and
        // returns the 1-based position of the first match or 0. For example, typing "docs" when
        // the listing holds "Docs" gives a match.
        if ((int)RT.AScan((__Usual)aFiles, (__Usual)new DelegateCodeBlock(new UsualDelegate<__Usual, __Usual>((__Usual o) =>
            (__Usual)(RT.Upper((string)((__Array)__Usual.ToObject(o)).__GetElement(0)) == cTemp)))) > 0)
        {
            // The message comes from resource string 1062, with %1 replaced by the upper-cased
            // name. The dialog stays open, so the user can enter another name.
            FTP_Explorer.Exe.Functions.ErrBox(this,
                RT.StrTran(
                    RT.LoadResString("Verzeichnis %1 besteht bereits!", 1062, FTP_Explorer.Exe.Functions.nPLangHandle),
                    "%1", cTemp));
        }
        else
        {
            // The name is stored exactly as typed, not upper-cased, and the dialog closes with
            // result 1.
            cNewDir = this.oDCNewDir.TextValue;
            this.EndDialog(1);
        }
        return default(__Usual);
    }

} 

/// <summary>This class represents a VO/Vulcan.NET Visual Objects application.</summary>
public class VulcanApp : Vulcan.VO.App
{
    public VulcanApp() : base()
    {
    }
}

/// <summary>
/// Holds symbols that are created once on first use of the class, so code elsewhere can use these
/// fields instead of building the same symbols from strings each time.
/// </summary>
static internal class SymbolTable
{

    internal static readonly __Symbol GRID = "GRID";
    internal static readonly __Symbol OKBUTTON = "OKBUTTON";
    internal static readonly __Symbol FILTERBUTTON = "FILTERBUTTON";
    internal static readonly __Symbol CANCELBUTTON = "CANCELBUTTON";
    internal static readonly __Symbol __CHOICEDIALOG = "_CHOICEDIALOG";
    internal static readonly __Symbol PRINT = "PRINT";
    internal static readonly __Symbol SURFACE = "SURFACE";
    internal static readonly __Symbol SETKEY = "SETKEY";
    internal static readonly __Symbol DIALOGWINDOW = "DIALOGWINDOW";
    internal static readonly __Symbol SLEINIT = "SLEINIT";
    internal static readonly __Symbol __XX = "_XX";
    internal static readonly __Symbol FTPDELETEFILE = "FTPDELETEFILE";
    internal static readonly __Symbol FTPGETFILE = "FTPGETFILE";
    internal static readonly __Symbol FTPCREATEDIR = "FTPCREATEDIR";
    internal static readonly __Symbol FTPREMOVEDIR = "FTPREMOVEDIR";
    internal static readonly __Symbol REFRESHFB = "REFRESHFB";
    internal static readonly __Symbol ATTR = "ATTR";
    internal static readonly __Symbol NAME = "NAME";
    internal static readonly __Symbol SIZE = "SIZE";
    internal static readonly __Symbol DATE = "DATE";
    internal static readonly __Symbol TIME = "TIME";
    internal static readonly __Symbol REFRESHLISTVIEW = "REFRESHLISTVIEW";
    internal static readonly __Symbol MYSORT = "MYSORT";
    internal static readonly __Symbol ITALIAN = "ITALIAN";
    internal static readonly __Symbol CHTTP = "CHTTP";
    internal static readonly __Symbol FILEBOX = "FILEBOX";
    internal static readonly __Symbol LOCALBOX = "LOCALBOX";
    internal static readonly __Symbol DIMENSION = "DIMENSION";
    internal static readonly __Symbol SC_SERVER = "SC_SERVER";
    internal static readonly __Symbol FTPSERVER = "FTPSERVER";
    internal static readonly __Symbol SEARCHSERVER = "SEARCHSERVER";
    internal static readonly __Symbol FTPCONNECT = "FTPCONNECT";
    internal static readonly __Symbol FTPDISCONNECT = "FTPDISCONNECT";
    internal static readonly __Symbol SC_PROXY = "SC_PROXY";
    internal static readonly __Symbol FTPPROXY = "FTPPROXY";
    internal static readonly __Symbol SAVESETUP = "SAVESETUP";
    internal static readonly __Symbol SC_FTPUSER = "SC_FTPUSER";
    internal static readonly __Symbol FTPUSER = "FTPUSER";
    internal static readonly __Symbol SC_PASSWORD = "SC_PASSWORD";
    internal static readonly __Symbol FTPPASSWORD = "FTPPASSWORD";
    internal static readonly __Symbol USEPASSIVE = "USEPASSIVE";
    internal static readonly __Symbol SC_STATUS = "SC_STATUS";
    internal static readonly __Symbol FTPSTATUS = "FTPSTATUS";
    internal static readonly __Symbol INFOBUTTON = "INFOBUTTON";
    internal static readonly __Symbol FTPBAR = "FTPBAR";
    internal static readonly __Symbol SC_LOCALDIR = "SC_LOCALDIR";
    internal static readonly __Symbol SC_CURDIR = "SC_CURDIR";
    internal static readonly __Symbol LOCALDIR = "LOCALDIR";
    internal static readonly __Symbol CURDIR = "CURDIR";
    internal static readonly __Symbol FTPPUTFILE = "FTPPUTFILE";
    internal static readonly __Symbol DELETEFILE = "DELETEFILE";
    internal static readonly __Symbol CREATEDIR = "CREATEDIR";
    internal static readonly __Symbol REMOVEDIR = "REMOVEDIR";
    internal static readonly __Symbol __FTPWINDOW = "_FTPWINDOW";
    internal static readonly __Symbol WINDOW = "WINDOW";
    internal static readonly __Symbol EVENT = "EVENT";
    internal static readonly __Symbol CANCEL = "CANCEL";
    internal static readonly __Symbol KBWEDCONTROLWINDOW = "KBWEDCONTROLWINDOW";
    internal static readonly __Symbol BOUNDINGBOX = "BOUNDINGBOX";
    internal static readonly __Symbol BUTTON = "BUTTON";
    internal static readonly __Symbol BASELISTBOX = "BASELISTBOX";
    internal static readonly __Symbol EDIT = "EDIT";
    internal static readonly __Symbol PUSHBUTTON = "PUSHBUTTON";
    internal static readonly __Symbol CHECKBOX = "CHECKBOX";
    internal static readonly __Symbol PROGVERSION = "PROGVERSION";
    internal static readonly __Symbol CREDITS = "CREDITS";
    internal static readonly __Symbol __INFODIALOG = "_INFODIALOG";
    internal static readonly __Symbol INPUTTEXT = "INPUTTEXT";
    internal static readonly __Symbol SC_INPUTTEXT = "SC_INPUTTEXT";
    internal static readonly __Symbol __INPUTDIALOG = "_INPUTDIALOG";
    internal static readonly __Symbol __X = "_X";
    internal static readonly __Symbol REFRESHLB = "REFRESHLB";
    internal static readonly __Symbol FIXEDTEXT1 = "FIXEDTEXT1";
    internal static readonly __Symbol NEWDIR = "NEWDIR";
    internal static readonly __Symbol __NEWDIRDIALOG = "_NEWDIRDIALOG";
    internal static readonly __Symbol APP = "APP";
}
