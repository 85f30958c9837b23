using System;
using System.IO;
using Vulcan;
using Vulcan.Internal;
using Vulcan.VO;
using RT = VulcanRTFuncs.Functions;

/// <summary>
/// The main window: one local folder in a FileListView, with buttons to create a folder in it and
/// to show another. The folder shown is kept in the Windows profile.
/// </summary>
public class FtpWindow : DialogWindow
{
    protected FixedText oDCLocalDir;
    protected FileListView oDCLocalBox;
    protected PushButton oCCCreateDir;
    protected PushButton oCCCurDir;
    protected WinIniFileSpec oIni = new WinIniFileSpec();

    public FtpWindow() : base(null, "FTP Explorer", 560, 400, false)
    {
        // Without a stored folder the current one is shown.
        oDCLocalDir = new FixedText(this, SymbolTable.LOCALDIR, 10, 10, 540, 20, (string)oIni.GetString("FTP_Explorer", "LocalDir", Directory.GetCurrentDirectory()));
        oDCLocalBox = new FileListView(this, SymbolTable.LOCALBOX, 10, 35, 540, 320);
        oDCLocalBox.AddColumn(SymbolTable.NAME, "Name", 200);
        oDCLocalBox.AddColumn(SymbolTable.SIZE, "Size", 90);
        oDCLocalBox.AddColumn(SymbolTable.DATE, "Date", 90);
        oDCLocalBox.AddColumn(SymbolTable.TIME, "Time", 70);
        oDCLocalBox.AddColumn(SymbolTable.ATTR, "Attr", 50);
        oCCCreateDir = new PushButton(this, SymbolTable.CREATEDIR, 10, 365, 120, 28, "New folder...");
        oCCCurDir = new PushButton(this, SymbolTable.CURDIR, 140, 365, 120, 28, "Other folder...");
        this.RefreshListView();
    }

    /// <summary>The rows of the folder shown, its subfolders included.</summary>
    protected virtual __Array LocalFiles()
    {
        return RT.Directory(Path.Combine(oDCLocalDir.TextValue, "*"), "D");
    }

    /// <summary>Reads the folder again; F5 in the list sends it.</summary>
    [ClipperCallingConvention(new string[] { "oListView" })]
    public virtual __Usual RefreshListView(params __Usual[] __args)
    {
        oDCLocalBox.FillUsing(this.LocalFiles());
        return default(__Usual);
    }

    /// <summary>A column click sorts by that column; the same column again reverses the order.</summary>
    [ClipperCallingConvention(new string[] { "oEvent" })]
    public virtual __Usual ListViewColumnClick(params __Usual[] __args)
    {
        oDCLocalBox.ColumnName = ((ListViewColumnClickEvent)__Usual.ToObject(__args[0])).NameSym;
        return default(__Usual);
    }

    /// <summary>Asks for a name that the folder does not hold yet and creates that folder.</summary>
    [ClipperCallingConvention(new string[] { })]
    public virtual __Usual CreateDir(params __Usual[] __args)
    {
        NewDirDialog oDlg = new NewDirDialog(this, this.LocalFiles());
        oDlg.Show();
        if (oDlg.Result == 1)
        {
            Directory.CreateDirectory(Path.Combine(oDCLocalDir.TextValue, (string)oDlg.NewDir));
            this.RefreshListView();
        }
        return default(__Usual);
    }

    /// <summary>Asks for another folder, shows it and keeps it in the profile.</summary>
    [ClipperCallingConvention(new string[] { })]
    public virtual __Usual CurDir(params __Usual[] __args)
    {
        InputDialog oDlg = new InputDialog();
        oDlg.Show();
        if (!RT.IsNil(oDlg.Input))
        {
            oDCLocalDir.TextValue = (string)oDlg.Input;
            oIni.WriteString("FTP_Explorer", "LocalDir", oDlg.Input);
            this.RefreshListView();
        }
        return default(__Usual);
    }
}

namespace FTP_Explorer.Exe
{
    public static class Functions
    {
        /// <summary>Handle of the language resource module; nothing loads one, so resource strings keep their defaults.</summary>
        public static IntPtr nPLangHandle;

        [STAThread]
        public static void Main()
        {
            Start();
        }

        /// <summary>Creates the application and its main window and runs them until the window closes.</summary>
        [ClipperCallingConvention(new string[] { })]
        public static __Usual Start(params __Usual[] __args)
        {
            VulcanApp oApp = new VulcanApp();
            new FtpWindow().Show();
            oApp.Exec();
            return default(__Usual);
        }

        /// <summary>Shows the program's error message box over its owner.</summary>
        public static void ErrBox(DialogWindow oOwner, string cText)
        {
            new ErrorBox(oOwner, cText).Show();
        }
    }
}
