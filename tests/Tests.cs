/*
 * Tests a settings file and several forms: the file list's filling, sorting and selection, the
 * input and new-folder dialogs, and the main window's local folder pane. The constructor points
 * WINDIR at a fresh temp folder, so every WinIniFileSpec in a test reads and writes win.ini there,
 * and Dispose closes the open forms and removes that folder. Modal dialogs are driven through
 * ShowWith, which waits for the next form to open and then runs the test's actions on it. Tests
 * run one at a time because the environment variable and Application.OpenForms are shared by the
 * whole process.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Vulcan;
using Vulcan.VO;
using Xunit;
using WF = System.Windows.Forms;
using ListViewItem = Vulcan.VO.ListViewItem;
using RT = VulcanRTFuncs.Functions;
using Win32 = VulcanVOWin32APILibrary.Functions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Tests : IDisposable
{
    /// <summary>
    /// A random name under the temp path, so the win.ini and the folders of each test start empty.
    /// </summary>
    readonly string cDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    readonly DateTime dJan1 = new DateTime(2024, 1, 1), dJan2 = new DateTime(2024, 1, 2);

    public Tests()
    {
        Directory.CreateDirectory(cDir);
        Environment.SetEnvironmentVariable("WINDIR", cDir);
    }

    public void Dispose()
    {
        // The list is copied first because disposing a form removes it from OpenForms while it is
        // being walked.
        foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Dispose();
        Directory.Delete(cDir, true);
    }

    /// <summary>Runs show, which opens a modal form, and act on that form once it is up.</summary>
    static void ShowWith(Action<Form> act, Action show)
    {
        Exception err = null;
        // Forms already open take indexes below n, so the modal form show opens is expected at
        // index n.
        int n = Application.OpenForms.Count;
        // The timer ticks on the UI thread inside the modal loop that show runs, so act can touch
        // the form before show returns.
        var t = new Timer { Interval = 50 };
        t.Tick += (s, e) =>
        {
            if (Application.OpenForms.Count <= n) return;
            t.Stop();
            Form f = Application.OpenForms[n];
            // Closing the form on failure ends the modal loop, so show returns and the exception
            // is raised on the test thread.
            try { act(f); } catch (Exception x) { err = x; f.Close(); }
        };
        t.Start();
        show();
        t.Dispose();
        if (err != null) throw err;
    }
    static void Click(Form f, string cName) => ((Button)f.Controls[cName]).PerformClick();
    static string[] Texts(WF.ListView lv, int nColumn = 0) => lv.Items.Cast<WF.ListViewItem>().Select(i => i.SubItems[nColumn].Text).ToArray();
    /// <summary>
    /// Turns an array of two-string rows into "key=value" strings, so a row of "b" and "2" becomes
    /// "b=2".
    /// </summary>
    static object[] Rows(__Usual a) => ((__Array)__Usual.ToObject(a)).a.Select(r => (object)string.Join("=", ((__Array)__Usual.ToObject(r)).a.Select(u => (string)u))).ToArray();

    [Fact]
    public void SettingsAreKeptInWinIni()
    {
        var oIni = new WinIniFileSpec();
        oIni.WriteString("Server", "Host", "ftp.one");
        oIni.WriteInt("Server", "Port", 21);
        oIni.WriteString("Other", "Name", "x");
        // Section and key names match regardless of case. The new value replaces the old one, the
        // section keeps its first spelling and the key takes the new one, as the file check below
        // shows.
        oIni.WriteString("SERVER", "host", "ftp.two");
        Assert.Equal("ftp.two", (string)oIni.GetString("server", "HOST"));
        Assert.Equal(21, (int)oIni.GetInt("Server", "Port"));
        Assert.Equal(new[] { "[Server]", "host=ftp.two", "Port=21", "[Other]", "Name=x" }, File.ReadAllLines(Path.Combine(cDir, "win.ini")));
    }

    [Fact]
    public void SectionIsListedInTheFilesOrder()
    {
        var oIni = new WinIniFileSpec();
        oIni.WriteString("S", "b", "2");
        oIni.WriteString("S", "Long name", "one two");
        oIni.WriteInt("S", "a", 1);
        Assert.Equal(new object[] { "b=2", "Long name=one two", "a=1" }, Rows(oIni.GetSection("s")));
        Assert.Empty(Rows(oIni.GetSection("none")));
    }

    [Fact]
    public void MissingEntriesGiveTheirDefaults()
    {
        var oIni = new WinIniFileSpec();
        oIni.WriteString("S", "n", "12abc");
        // A missing string without a default comes back as a single space, not an empty string.
        Assert.Equal(" ", (string)oIni.GetString("S", "missing"));
        Assert.Equal("d", (string)oIni.GetString("S", "missing", "d"));
        Assert.Equal(0, (int)oIni.GetInt("S", "missing"));
        Assert.Equal(7, (int)oIni.GetInt("S", "missing", 7));
        // "12abc" reads as 12, so only the leading digits count.
        Assert.Equal(12, (int)oIni.GetInt("S", "n"));
    }

    FileListView NewList(params __Usual[] aRows)
    {
        var oWin = new DialogWindow(null, "List", 400, 200, false);
        var oList = new FileListView(oWin, "LIST", 0, 0, 400, 200);
        foreach (string c in new[] { "NAME", "SIZE", "DATE", "TIME", "ATTR" }) oList.AddColumn(c, c, 70);
        // The rows given here fill the list before it is shown, and a later FillUsing replaces
        // them.
        oList.FillUsing(new __Array(aRows));
        oWin.Show();
        return oList;
    }
    /// <summary>
    /// Columns are name, size, date, time and an empty attribute. A size of "&lt;DIR&gt;" marks a
    /// folder.
    /// </summary>
    static __Usual Row(string cName, object nSize, DateTime dDate, string cTime) => new __Array(new[] { cName, new __Usual(nSize), new __Usual(dDate), cTime, "" });
    static WF.ListView Native(FileListView oList) => (WF.ListView)oList.oCtl;

    [Fact]
    public void ListingIsShownWithItsValues()
    {
        FileListView oList = NewList(Row("old", 1, dJan1, "09:00:00"));
        oList.FillUsing(new __Array(new[] { Row("a.txt", 1234567, dJan2, "10:00:00"), Row("dir", "<DIR>", dJan1, "09:00:00") }));
        // Sizes get thousands separators, so 1234567 shows as "1,234,567".
        Assert.Equal(new[] { "a.txt", "1,234,567", "01/02/2024", "10:00:00", "" }, Native(oList).Items[0].SubItems.Cast<WF.ListViewItem.ListViewSubItem>().Select(s => s.Text));
        Assert.Equal(new[] { "a.txt", "dir" }, Texts(Native(oList)));
        Assert.Equal("<DIR>", Texts(Native(oList), 1)[1]);
        // Item numbers start at 1, so 2 is the "dir" row. It shows "<DIR>" but keeps 0 as its SIZE
        // value.
        var oDir = (ListViewItem)__Usual.ToObject(oList.GetItemAttributes(2));
        Assert.Equal(0, (int)oDir.GetValue((__Symbol)"SIZE"));
        Assert.Equal(dJan1, __Usual.ToObject(oDir.GetValue((__Symbol)"DATE")));
    }

    [Fact]
    public void ColumnNameSortsByThatColumn()
    {
        FileListView oList = NewList(Row("ab", 1, dJan1, "09:00:00"), Row("a", 9, dJan1, "09:00:00"), Row("dir", "<DIR>", dJan1, "09:00:00"), Row("a", 3, dJan1, "09:00:00"));
        oList.ColumnName = (__Symbol)"NAME";
        // The first pick sorts ascending, and rows with the same name are ordered by size, so "a"
        // with 3 comes before "a" with 9.
        Assert.Equal(new[] { "a=3", "a=9", "ab=1", "dir=<DIR>" }, Texts(Native(oList)).Zip(Texts(Native(oList), 1), (a, b) => a + "=" + b));
        oList.ColumnName = (__Symbol)"NAME";
        // Picking the same column again reverses the whole order, including the tie, so 9 now
        // comes before 3.
        Assert.Equal(new[] { "dir", "ab", "a", "a" }, Texts(Native(oList)));
        Assert.Equal(new[] { "9", "3" }, Texts(Native(oList), 1).Skip(2));
    }

    [Fact]
    public void SortRulesBreakTiesAndToggleDirection()
    {
        FileListView oList = NewList(Row("x", 2, dJan2, "08:00:00"), Row("y", 1, dJan1, "10:00:00"), Row("z", 3, dJan1, "08:00:00"), Row("w", 3, dJan2, "10:00:00"));
        oList.ColumnName = (__Symbol)"SIZE";
        Assert.Equal(new[] { "y", "x" }, Texts(Native(oList)).Take(2));
        oList.ColumnName = (__Symbol)"DATE";
        // Rows on the same date are ordered by time: z at 08:00 before y at 10:00 on the earlier
        // date, then x before w.
        Assert.Equal(new[] { "z", "y", "x", "w" }, Texts(Native(oList)));
        oList.ColumnName = (__Symbol)"DATE";
        Assert.Equal(new[] { "w", "x", "y", "z" }, Texts(Native(oList)));
        oList.ColumnName = (__Symbol)"TIME";
        // By time, the rows at 08:00 come before those at 10:00, and rows with the same time are
        // ordered by date.
        Assert.Equal(new[] { "z", "x", "y", "w" }, Texts(Native(oList)));
    }

    [Fact]
    public void SelectionIsReported()
    {
        FileListView oList = NewList(Row("a", 1, dJan1, "09:00:00"), Row("b", 2, dJan1, "09:00:00"), Row("c", 3, dJan1, "09:00:00"));
        // With nothing selected, the item number is 0, the value is empty and the selection list
        // is empty.
        Assert.Equal(0, (int)oList.CurrentItemNo);
        Assert.Equal("", (string)oList.GetItemValue());
        Assert.Empty(((__Array)__Usual.ToObject(oList.GetSelectedItems())).a);
        oList.CurrentItemNo = 2;
        Assert.Equal(2, (int)oList.CurrentItemNo);
        Assert.Equal("b", (string)oList.GetItemValue());
        // Setting another number adds that row to the selection, so both b and c are reported.
        oList.CurrentItemNo = 3;
        var aItems = ((__Array)__Usual.ToObject(oList.GetSelectedItems())).a.Select(u => (string)((ListViewItem)__Usual.ToObject(u)).GetValue((__Symbol)"NAME"));
        Assert.Equal(new[] { "b", "c" }, aItems);
        var oOther = new WF.Button();
        Native(oList).Parent.Controls.Add(oOther);
        Native(oList).Focus();
        oOther.Focus();
        // Once the list loses focus, it reports no current item.
        Assert.Equal(0, (int)oList.CurrentItemNo);
    }

    [Fact]
    public void InputDialogKeepsTheTextOnlyOnOk()
    {
        var oDlg = new InputDialog();
        ShowWith(f => { f.Controls["INPUTTEXT"].Text = "/tmp/x"; Click(f, "OKBUTTON"); }, oDlg.Show);
        Assert.Equal("/tmp/x", (string)oDlg.Input);
        Assert.Equal(1, oDlg.Result);
        oDlg = new InputDialog();
        ShowWith(f => { f.Controls["INPUTTEXT"].Text = "/tmp/x"; Click(f, "CANCELBUTTON"); }, oDlg.Show);
        // Cancel leaves Input as NIL, even though text was typed.
        Assert.True(RT.IsNil(oDlg.Input));
    }

    [Fact]
    public void NewDirDialogGivesTheNewName()
    {
        var aDir = new __Array(new[] { Row("sub", 0, dJan1, "09:00:00") });
        var oDlg = new NewDirDialog(null, aDir);
        ShowWith(f => { f.Controls["NEWDIR"].Text = "Neu"; Click(f, "OKBUTTON"); }, oDlg.Show);
        Assert.Equal(1, oDlg.Result);
        Assert.Equal("Neu", (string)oDlg.NewDir);
        oDlg = new NewDirDialog(null, aDir);
        ShowWith(f => { f.Controls["NEWDIR"].Text = "Neu"; Click(f, "CANCELBUTTON"); }, oDlg.Show);
        // Cancel gives Result 2 and an empty name, while OK gives 1.
        Assert.Equal(2, oDlg.Result);
        Assert.Equal("", (string)oDlg.NewDir);
    }

    [Fact]
    public void NewDirDialogRefusesAnExistingName()
    {
        var oDlg = new NewDirDialog(null, new __Array(new[] { Row("sub", 0, dJan1, "09:00:00") }));
        string cError = null;
        ShowWith(f =>
        {
            f.Controls["NEWDIR"].Text = "Sub";
            // The message box opens as the next form while the OK click runs, so a nested ShowWith
            // catches it and reads its text from a private field.
            ShowWith(box => { cError = (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box); box.Close(); }, () => Click(f, "OKBUTTON"));
            Assert.True(f.Visible);
            Click(f, "CANCELBUTTON");
        }, oDlg.Show);
        // "Sub" matches the listed "sub" regardless of case, and the message shows the name in
        // upper case. The dialog stays open, as checked above.
        Assert.Equal("Verzeichnis SUB besteht bereits!", cError);
    }

    FtpWindow NewMainWindow(out WF.ListView lv)
    {
        var oWin = new FtpWindow();
        oWin.Show();
        lv = (WF.ListView)oWin.oWnd.Controls["LOCALBOX"];
        return oWin;
    }

    [Fact]
    public void MainWindowShowsTheFolderAndCreatesFoldersInIt()
    {
        string cLocal = Directory.CreateDirectory(Path.Combine(cDir, "local")).FullName;
        File.WriteAllText(Path.Combine(cLocal, "a.txt"), "x");
        Directory.CreateDirectory(Path.Combine(cLocal, "sub"));
        new WinIniFileSpec().WriteString("FTP_Explorer", "LocalDir", cLocal);
        FtpWindow oWin = NewMainWindow(out WF.ListView lv);
        // Sorted here because the test does not depend on the list's own order.
        Assert.Equal(new[] { "a.txt", "sub" }, Texts(lv).OrderBy(c => c));
        ShowWith(f => { f.Controls["NEWDIR"].Text = "made"; Click(f, "OKBUTTON"); }, () => Click(oWin.oWnd, "CREATEDIR"));
        Assert.True(Directory.Exists(Path.Combine(cLocal, "made")));
        Assert.Contains("made", Texts(lv));
        ShowWith(f => { f.Controls["INPUTTEXT"].Text = Path.Combine(cLocal, "sub"); Click(f, "OKBUTTON"); }, () => Click(oWin.oWnd, "CURDIR"));
        Assert.Empty(Texts(lv));
        NewMainWindow(out lv);
        // The folder picked through CURDIR is written back to win.ini, where a new main window
        // reads it.
        Assert.Equal(Path.Combine(cLocal, "sub"), (string)new WinIniFileSpec().GetString("FTP_Explorer", "LocalDir"));
    }

    [Fact]
    public void F5InTheListRefreshesIt()
    {
        new WinIniFileSpec().WriteString("FTP_Explorer", "LocalDir", cDir);
        NewMainWindow(out WF.ListView lv);
        bool lKeyUp = false;
        lv.KeyUp += (s, e) => lKeyUp = true;
        File.WriteAllText(Path.Combine(cDir, "later.txt"), "x");
        // Two key-up messages differ only in key code. The first must leave the list unchanged,
        // and the second must reload it and still reach other KeyUp handlers.
        Win32.SendMessage(lv.Handle, 0x0101, 0x73, 0);
        Assert.DoesNotContain("later.txt", Texts(lv));
        Win32.SendMessage(lv.Handle, 0x0101, 0x74, 0);
        Assert.Contains("later.txt", Texts(lv));
        Assert.True(lKeyUp);
    }
}
