// Stand-in for the VO GUI classes (Vulcan.VO): each hands on to System.Windows.Forms. App runs the
// message loop, DialogWindow is a form (modal unless told otherwise), the controls are WinForms
// controls named by their symbol, and a push button's click sends its owner the method of its name.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Vulcan;
using WF = System.Windows.Forms;
using RT = VulcanRTFuncs.Functions;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace Vulcan.VO
{
    public class App
    {
        /// <summary>Runs the message loop until the window shown first closes.</summary>
        public virtual void Exec() => WF.Application.Run(WF.Application.OpenForms[0]);
    }

    public class DialogWindow
    {
        internal readonly WF.Form oWnd = new WF.Form { StartPosition = WF.FormStartPosition.CenterScreen };
        readonly DialogWindow oOwner;
        readonly bool lModal;
        /// <summary>The value passed to EndDialog; 0 when the window was closed otherwise.</summary>
        public int Result;

        public DialogWindow(DialogWindow oOwner, string cCaption, int nWidth, int nHeight, bool lModal = true)
        {
            this.oOwner = oOwner;
            this.lModal = lModal;
            oWnd.Text = cCaption;
            oWnd.ClientSize = new Size(nWidth, nHeight);
        }
        public void Show()
        {
            if (!lModal) oWnd.Show();
            else if (oOwner == null) oWnd.ShowDialog();
            else oWnd.ShowDialog(oOwner.oWnd);
        }
        public void EndDialog(int nResult)
        {
            Result = nResult;
            oWnd.Close();
        }
    }

    /// <summary>VO's error box: a message box with the error icon over its owner.</summary>
    public class ErrorBox
    {
        readonly DialogWindow oOwner;
        readonly string cText;
        public ErrorBox(DialogWindow oOwner, string cText) { this.oOwner = oOwner; this.cText = cText; }
        public void Show() => WF.MessageBox.Show(oOwner?.oWnd, cText, "Error", WF.MessageBoxButtons.OK, WF.MessageBoxIcon.Error);
    }

    public abstract class Control
    {
        internal readonly WF.Control oCtl;
        readonly DialogWindow oParent;
        protected Control(DialogWindow oOwner, __Symbol symName, WF.Control oCtl, int x, int y, int nWidth, int nHeight, string cText)
        {
            this.oCtl = oCtl;
            oParent = oOwner;
            oCtl.Name = (string)symName;
            oCtl.Text = cText;
            oCtl.SetBounds(x, y, nWidth, nHeight);
            oOwner.oWnd.Controls.Add(oCtl);
        }
        public __Usual Owner => new __Usual(oParent);
        public IntPtr Handle() => oCtl.Handle;
        public void SetFocus() => oCtl.Focus();
        public string TextValue { get => oCtl.Text; set => oCtl.Text = value; }
        public __Usual Value => oCtl.Text;
    }

    public class FixedText : Control
    {
        public FixedText(DialogWindow oOwner, __Symbol symName, int x, int y, int nWidth, int nHeight, string cText)
            : base(oOwner, symName, new WF.Label(), x, y, nWidth, nHeight, cText) { }
    }

    public class SingleLineEdit : Control
    {
        public SingleLineEdit(DialogWindow oOwner, __Symbol symName, int x, int y, int nWidth, int nHeight)
            : base(oOwner, symName, new WF.TextBox(), x, y, nWidth, nHeight, "") { }
    }

    public class PushButton : Control
    {
        public PushButton(DialogWindow oOwner, __Symbol symName, int x, int y, int nWidth, int nHeight, string cText)
            : base(oOwner, symName, new WF.Button(), x, y, nWidth, nHeight, cText)
        {
            oCtl.Click += (s, e) => { if (RT.IsMethod(oOwner, (string)symName)) RT.Send(Owner, symName); };
        }
    }

    /// <summary>A window message as it reaches Dispatch.</summary>
    public class Event
    {
        internal WF.Message m;
        public Event(WF.Message m) { this.m = m; }
        public uint Message => (uint)m.Msg;
        public uint wParam => (uint)(long)m.WParam;
    }

    public class FocusChangeEvent
    {
        public bool GotFocus { get; }
        public FocusChangeEvent(bool lGotFocus) { GotFocus = lGotFocus; }
    }

    public class ListViewColumnClickEvent
    {
        public ListView Control { get; }
        public __Symbol NameSym { get; }
        public ListViewColumnClickEvent(ListView oControl, __Symbol symName) { Control = oControl; NameSym = symName; }
    }

    /// <summary>A details-view list; a column click goes to the owner's ListViewColumnClick, a key-up to Dispatch.</summary>
    public class ListView : Control
    {
        class Native : WF.ListView
        {
            internal ListView oVO;
            protected override void WndProc(ref WF.Message m)
            {
                if (m.Msg != 0x0101) base.WndProc(ref m);
                else
                {
                    var oEvent = new Event(m);
                    oVO.Dispatch(new __Usual(oEvent));
                    m = oEvent.m;
                }
            }
            internal void Default(ref WF.Message m) => base.WndProc(ref m);
        }
        readonly List<__Symbol> aColumns = new List<__Symbol>();
        WF.ListView List => (WF.ListView)oCtl;

        public ListView(DialogWindow oOwner, __Symbol symName, int x, int y, int nWidth, int nHeight)
            : base(oOwner, symName, new Native { View = WF.View.Details, FullRowSelect = true, HideSelection = false }, x, y, nWidth, nHeight, "")
        {
            ((Native)oCtl).oVO = this;
            List.ColumnClick += (s, e) => { if (RT.IsMethod(oOwner, "ListViewColumnClick")) RT.Send(Owner, "ListViewColumnClick", new __Usual(new ListViewColumnClickEvent(this, aColumns[e.Column]))); };
            // Enter and Leave: Mono's header takes the focus on a column click, where Windows leaves it with the list.
            List.Enter += (s, e) => FocusChange(new __Usual(new FocusChangeEvent(true)));
            List.Leave += (s, e) => FocusChange(new __Usual(new FocusChangeEvent(false)));
        }

        public void AddColumn(__Symbol symName, string cCaption, int nWidth)
        {
            aColumns.Add(symName);
            List.Columns.Add(cCaption, nWidth);
        }
        public void AddItem(__Usual oItem)
        {
            var oLVI = (ListViewItem)__Usual.ToObject(oItem);
            oLVI.oItem.Text = oLVI.GetText(aColumns[0]);
            foreach (__Symbol s in aColumns.Skip(1)) oLVI.oItem.SubItems.Add(oLVI.GetText(s));
            List.Items.Add(oLVI.oItem);
        }
        public void DeleteAll() => List.Items.Clear();
        public __Usual GetItemAttributes(__Usual nItem) => new __Usual(List.Items[(int)nItem - 1].Tag);
        public __Usual GetSelectedItem() => new __Usual(List.SelectedItems.Count > 0 ? List.SelectedItems[0].Tag : null);
        public void SelectItem(__Usual nItem) => List.Items[(int)nItem - 1].Selected = true;
        /// <summary>Sorts the items by the method named: it gets two items and returns -1, 0 or 1.</summary>
        public void SortItems(__Usual symMethod)
        {
            List.ListViewItemSorter = Comparer<object>.Create((a, b) => (int)RT.Send(new __Usual(this), symMethod, new __Usual(((WF.ListViewItem)a).Tag), new __Usual(((WF.ListViewItem)b).Tag)));
            List.Sort();
        }

        /// <summary>Gives the message its default handling.</summary>
        public virtual __Usual Dispatch(params __Usual[] args)
        {
            var oEvent = (Event)__Usual.ToObject(args[0]);
            ((Native)oCtl).Default(ref oEvent.m);
            return new __Usual((long)oEvent.m.Result);
        }
        /// <summary>Told when the list gains or loses focus; nothing more to do here.</summary>
        public virtual __Usual FocusChange(params __Usual[] args) => default(__Usual);
    }

    public class ListViewItem
    {
        internal readonly WF.ListViewItem oItem = new WF.ListViewItem();
        readonly Dictionary<__Symbol, string> aTexts = new Dictionary<__Symbol, string>();
        readonly Dictionary<__Symbol, __Usual> aValues = new Dictionary<__Symbol, __Usual>();
        public ListViewItem() { oItem.Tag = this; }
        /// <summary>The 1-based position in the list.</summary>
        public int ItemIndex => oItem.Index + 1;
        public void SetText(__Usual cText, __Usual symColumn) => aTexts[(__Symbol)symColumn] = RT.AsString(cText);
        internal string GetText(__Symbol symColumn) => aTexts.TryGetValue(symColumn, out string c) ? c : "";
        public void SetValue(__Usual uValue, __Usual symColumn) => aValues[(__Symbol)symColumn] = uValue;
        public __Usual GetValue(__Usual symColumn) => aValues.TryGetValue((__Symbol)symColumn, out __Usual u) ? u : default(__Usual);
    }
}
