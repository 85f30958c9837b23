// Stand-in for the VO Win32 API library (VulcanVOWin32APILibrary.Functions): the profile functions
// keep win.ini in the folder named by WINDIR (else the home folder) with the profile API's rules; the
// list view and message functions work on the WinForms control behind a window handle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Vulcan;

namespace VulcanVOWin32APILibrary
{
    public static class Functions
    {
        static string IniPath => Path.Combine(Environment.GetEnvironmentVariable("WINDIR") ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "win.ini");
        static List<string> ReadIni() => File.Exists(IniPath) ? File.ReadAllLines(IniPath).ToList() : new List<string>();
        static bool IsSection(string line, string cSection) => string.Equals(line.Trim(), "[" + cSection + "]", StringComparison.OrdinalIgnoreCase);
        static string Key(string line) => line.Contains('=') ? line.Substring(0, line.IndexOf('=')).Trim() : null;

        /// <summary>The entries of a section as name and value, in the file's order.</summary>
        static List<KeyValuePair<string, string>> Section(string cSection)
        {
            var entries = new List<KeyValuePair<string, string>>();
            bool lIn = false;
            foreach (string line in ReadIni())
            {
                if (line.TrimStart().StartsWith("[")) lIn = IsSection(line, cSection);
                else if (lIn && Key(line) != null) entries.Add(new KeyValuePair<string, string>(Key(line), line.Substring(line.IndexOf('=') + 1).Trim()));
            }
            return entries;
        }
        static string Lookup(__Psz app, __Psz key) =>
            Section(app.Text).Where(e => string.Equals(e.Key, key.Text, StringComparison.OrdinalIgnoreCase)).Select(e => e.Value).FirstOrDefault();

        public static int GetProfileInt(__Psz app, __Psz key, int nDefault)
        {
            string c = Lookup(app, key);
            if (c == null) return nDefault;
            string digits = new string(c.TakeWhile((ch, i) => char.IsDigit(ch) || i == 0 && ch == '-').ToArray());
            return int.TryParse(digits, out int n) ? n : 0;
        }

        /// <summary>Copies the entry's value, or with a null key every entry name followed by a zero and one more
        /// zero at the end; returns the characters copied without the last zero.</summary>
        public static int GetProfileString(__Psz app, __Psz key, __Psz def, __Psz buffer, uint nSize)
        {
            string c = key.p == IntPtr.Zero ? string.Concat(Section(app.Text).Select(e => e.Key + "\0")) : Lookup(app, key) ?? def.Text ?? "";
            byte[] bytes = System.Text.Encoding.Default.GetBytes(c);
            int n = Math.Min(bytes.Length, (int)nSize - (key.p == IntPtr.Zero ? 2 : 1));
            Marshal.Copy(bytes, 0, buffer.p, n);
            Marshal.WriteByte(buffer.p, n, 0);
            if (key.p == IntPtr.Zero) Marshal.WriteByte(buffer.p, n + 1, 0);
            return n;
        }

        /// <summary>Sets an entry, replacing it where it exists; every other line of the file stays.</summary>
        public static bool WriteProfileString(__Psz app, __Psz key, __Psz value)
        {
            List<string> lines = ReadIni();
            string entry = key.Text + "=" + value.Text;
            int nSection = lines.FindIndex(l => IsSection(l, app.Text));
            if (nSection < 0)
            {
                lines.Add("[" + app.Text + "]");
                lines.Add(entry);
            }
            else
            {
                int nEnd = lines.FindIndex(nSection + 1, l => l.TrimStart().StartsWith("["));
                if (nEnd < 0) nEnd = lines.Count;
                int nKey = lines.FindIndex(nSection + 1, nEnd - nSection - 1, l => string.Equals(Key(l), key.Text, StringComparison.OrdinalIgnoreCase));
                if (nKey < 0) lines.Insert(nEnd, entry); else lines[nKey] = entry;
            }
            File.WriteAllLines(IniPath, lines);
            return true;
        }

        /// <summary>The next item after iStart (-1: from the top) that has the flags asked for (LVNI_SELECTED), or -1.</summary>
        public static int ListView_GetNextItem(IntPtr hWnd, int iStart, uint nFlags)
        {
            var lv = (System.Windows.Forms.ListView)Control.FromHandle(hWnd);
            for (int i = iStart + 1; i < lv.Items.Count; i++)
                if ((nFlags & 2) == 0 || lv.Items[i].Selected) return i;
            return -1;
        }

        /// <summary>Sets the state bits in nMask (LVIS_SELECTED) as in nState on item i, or on every item when i is -1.</summary>
        public static void ListView_SetItemState(IntPtr hWnd, int i, uint nState, uint nMask)
        {
            var lv = (System.Windows.Forms.ListView)Control.FromHandle(hWnd);
            for (int n = 0; n < lv.Items.Count; n++)
                if ((i == -1 || n == i) && (nMask & 2) != 0) lv.Items[n].Selected = (nState & 2) != 0;
        }

        /// <summary>Hands the message to the control's own message handling.</summary>
        public static int SendMessage(IntPtr hWnd, uint nMsg, uint wParam, int lParam)
        {
            var args = new object[] { Message.Create(hWnd, (int)nMsg, (IntPtr)(long)wParam, (IntPtr)lParam) };
            typeof(Control).GetMethod("WndProc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Control.FromHandle(hWnd), args);
            return (int)((Message)args[0]).Result;
        }
    }
}
