// Stand-in for the Vulcan.NET runtime (Vulcan, Vulcan.Internal, VulcanRTFuncs.Functions): only the
// types and functions that src/ calls, with the runtime's documented behaviour for what it passes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Vulcan;

namespace Vulcan
{
    /// <summary>A value of any type: nil (null), number, string, logic, date, array, symbol, code block or object.</summary>
    public struct __Usual
    {
        internal readonly object v;
        public __Usual(object o) { v = o is __Usual u ? u.v : o; }
        public static object ToObject(__Usual u) => u.v;
        internal static bool IsNum(object o) => o is IConvertible c && c.GetTypeCode() >= TypeCode.SByte && c.GetTypeCode() <= TypeCode.Decimal;
        static int Cmp(__Usual a, __Usual b) => IsNum(a.v) && IsNum(b.v) ? Convert.ToDouble(a.v).CompareTo(Convert.ToDouble(b.v))
            : a.v is string s ? string.CompareOrdinal(s, (string)b.v) : ((IComparable)a.v).CompareTo(b.v);
        public static bool operator ==(__Usual a, __Usual b) => a.v == null || b.v == null ? a.v == b.v
            : IsNum(a.v) && IsNum(b.v) || a.v is string ? Cmp(a, b) == 0 : a.v.Equals(b.v);
        public static bool operator !=(__Usual a, __Usual b) => !(a == b);
        public static bool operator <(__Usual a, __Usual b) => Cmp(a, b) < 0;
        public static bool operator >(__Usual a, __Usual b) => Cmp(a, b) > 0;
        public static bool operator !(__Usual a) => !(bool)a.v;
        public static implicit operator __Usual(int n) => new __Usual(n);
        public static implicit operator __Usual(bool l) => new __Usual(l);
        public static implicit operator __Usual(string c) => new __Usual(c);
        public static implicit operator __Usual(__Array a) => new __Usual(a);
        public static implicit operator __Usual(__Symbol s) => new __Usual(s);
        public static implicit operator __Usual(Codeblock b) => new __Usual(b);
        public static explicit operator string(__Usual u) => (string)u.v;
        public static explicit operator int(__Usual u) => Convert.ToInt32(u.v);
        public static explicit operator uint(__Usual u) => Convert.ToUInt32(u.v);
        public static explicit operator __Symbol(__Usual u) => (__Symbol)u.v;
        public override bool Equals(object o) => o is __Usual u && this == u;
        public override int GetHashCode() => v?.GetHashCode() ?? 0;
    }

    public class __Array
    {
        internal readonly List<__Usual> a;
        public __Array(__Usual[] items) { a = new List<__Usual>(items); }
        public __Usual __GetElement(int i) => a[i];
    }

    /// <summary>An interned name; symbols are upper case, so one name is one object.</summary>
    public sealed class __Symbol
    {
        static readonly Dictionary<string, __Symbol> table = new Dictionary<string, __Symbol>();
        readonly string name;
        __Symbol(string c) { name = c; }
        public static implicit operator __Symbol(string c)
        {
            lock (table)
            {
                c = c.ToUpperInvariant();
                if (!table.TryGetValue(c, out __Symbol s)) table[c] = s = new __Symbol(c);
                return s;
            }
        }
        public static explicit operator string(__Symbol s) => s.name;
        public override string ToString() => name;
    }

    /// <summary>A pointer to a zero-terminated ANSI string.</summary>
    public unsafe struct __Psz
    {
        internal readonly IntPtr p;
        public __Psz(IntPtr ptr) { p = ptr; }
        public static explicit operator __Psz(void* ptr) => new __Psz((IntPtr)ptr);
        internal string Text => p == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(p);
    }

    public abstract class Codeblock { public abstract __Usual Eval(params __Usual[] args); }

    public class DelegateCodeBlock : Codeblock
    {
        readonly Delegate d;
        public DelegateCodeBlock(Delegate del) { d = del; }
        public override __Usual Eval(params __Usual[] args) => (__Usual)d.DynamicInvoke(args.Cast<object>().ToArray());
    }

    public delegate TR UsualDelegate<T, TR>(T arg);
}

namespace Vulcan.Internal
{
    /// <summary>Marks a method whose arguments come as one array, in the order of these names.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ClipperCallingConventionAttribute : Attribute
    {
        public ClipperCallingConventionAttribute(string[] names) { Names = names; }
        public string[] Names { get; }
    }

    public static class CompilerServices
    {
        public static IntPtr String2Psz(string c, List<IntPtr> strings)
        {
            IntPtr p = Marshal.StringToHGlobalAnsi(c);
            strings.Add(p);
            return p;
        }
        public static void String2PszRelease(List<IntPtr> strings) => strings.ForEach(Marshal.FreeHGlobal);
    }
}

namespace VulcanRTFuncs
{
    public static unsafe class Functions
    {
        public static void Default(ref __Usual u, __Usual value) { if (u.v == null) u = value; }
        public static bool IsNil(__Usual u) => u.v == null;
        public static bool IsNumeric(__Usual u) => __Usual.IsNum(u.v);
        public static bool IsString(__Usual u) => u.v is string;

        public static void* MemAlloc(uint n)
        {
            byte* p = (byte*)Marshal.AllocHGlobal((int)n);
            for (uint i = 0; i < n; i++) p[i] = 0;
            return p;
        }
        public static void MemFree(void* p) => Marshal.FreeHGlobal((IntPtr)p);
        public static string Mem2String(void* p, uint n) => Marshal.PtrToStringAnsi((IntPtr)p, (int)n);
        public static string Psz2String(__Psz p) => p.Text;

        public static string Chr(uint n) => ((char)n).ToString();
        /// <summary>1-based position of cSearch in cTarget, searching from position nStart on; 0 when absent.</summary>
        public static uint At3(string cSearch, string cTarget, uint nStart) =>
            nStart > cTarget.Length ? 0 : (uint)(cTarget.IndexOf(cSearch, (int)nStart - 1, StringComparison.Ordinal) + 1);
        public static string Left(string c, uint n) => c.Substring(0, (int)Math.Min(n, c.Length));
        public static string SubStr2(string c, uint nStart) => nStart > c.Length ? "" : c.Substring((int)nStart - 1);
        public static string AllTrim(string c) => c.Trim(' ');
        public static string Upper(string c) => c.ToUpperInvariant();
        public static string StrTran(string c, string cSearch, string cReplace) => c.Replace(cSearch, cReplace);
        /// <summary>A number right-aligned in ten places.</summary>
        public static string Str(__Usual n) => Convert.ToString(n.v, CultureInfo.InvariantCulture).PadLeft(10);
        /// <summary>
        /// A date is always written as MM/dd/yyyy here, while the runtime's AsString follows the
        /// current date format setting; every other value goes through Convert.ToString with the
        /// invariant culture.
        /// </summary>
        public static string AsString(__Usual u) => u.v is DateTime d ? d.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) : Convert.ToString(u.v, CultureInfo.InvariantCulture);

        /// <summary>A number through a picture of 9s, commas and a point: a comma shows only between digits.</summary>
        public static string Transform(__Usual u, string cPicture)
        {
            string[] pic = cPicture.Split('.');
            int nDec = pic.Length > 1 ? pic[1].Length : 0;
            string[] num = Math.Abs(Convert.ToDouble(u.v)).ToString("F" + nDec, CultureInfo.InvariantCulture).Split('.');
            string cInt = Convert.ToDouble(u.v) < 0 ? "-" + num[0] : num[0], cOut = "";
            int nDigit = cInt.Length;
            for (int i = pic[0].Length - 1; i >= 0; i--)
                cOut = (pic[0][i] != '9' ? (nDigit > 0 ? pic[0][i] : ' ') : nDigit > 0 ? cInt[--nDigit] : ' ') + cOut;
            if (nDigit > 0) return new string('*', cPicture.Length);
            return nDec > 0 ? cOut + "." + num[1] : cOut;
        }

        /// <summary>No resource module is loaded here, so no handle holds the string: the default stands.</summary>
        public static string LoadResString(string cDefault, int nID, IntPtr hModule) => cDefault;

        public static uint ALen(__Array a) => (uint)a.a.Count;
        public static void AAdd(__Array a, __Usual u) => a.a.Add(u);
        /// <summary>The 1-based position of the first element for which the code block is true; 0 when none.</summary>
        public static uint AScan(__Usual a, __Usual block)
        {
            if (a.v == null) return 0;
            // Only a code block is handled here, and it must return a logic for each element; the
            // runtime's AScan also takes a plain value as its second argument and compares each
            // element with it, a case this stub does not handle.
            int i = ((__Array)a.v).a.FindIndex(e => (bool)((Codeblock)block.v).Eval(e).v);
            return (uint)(i + 1);
        }

        /// <summary>The files of a folder matching cSpec as rows {name, size, date, time, attributes}; "D" adds folders.</summary>
        public static __Array Directory(string cSpec, string cAttributes = "")
        {
            var aDir = new __Array(new __Usual[0]);
            var dir = new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(cSpec));
            if (!dir.Exists) return aDir;
            foreach (var f in dir.GetFileSystemInfos(System.IO.Path.GetFileName(cSpec)))
            {
                bool lDir = f is System.IO.DirectoryInfo;
                if (lDir && !cAttributes.ToUpperInvariant().Contains("D")) continue;
                DateTime t = f.LastWriteTime;
                // Each row holds name, size (0 for a folder), date, time and a flag string. The
                // stub sets "H" on any name that starts with a dot rather than from the Hidden
                // attribute, and lists such entries even without "H" in cAttributes. The runtime's
                // Directory reads the file system's Hidden attribute and lists hidden files only
                // when "H" is asked for.
                aDir.a.Add(new __Array(new[] { f.Name, new __Usual(lDir ? 0L : ((System.IO.FileInfo)f).Length), new __Usual(t.Date),
                    t.ToString("HH:mm:ss"), (lDir ? "D" : "") + ((f.Attributes & System.IO.FileAttributes.ReadOnly) != 0 ? "R" : "") + (f.Name.StartsWith(".") ? "H" : "") }));
            }
            return aDir;
        }

        static MemberInfo Member(object o, string cName) =>
            o?.GetType().GetMember(cName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase).FirstOrDefault();
        public static __Usual IVarGet(object o, string cName)
        {
            MemberInfo m = Member(o, cName);
            return new __Usual(m is PropertyInfo p ? p.GetValue(o) : ((FieldInfo)m).GetValue(o));
        }
        public static bool IsMethod(object o, string cName) => Member(o, cName) is MethodInfo;
        public static __Usual Send(__Usual o, __Usual symMethod, params __Usual[] args) => __InternalSend(o, symMethod.v.ToString(), args);
        /// <summary>Calls a method by name; a Clipper-style method gets the arguments as its array.</summary>
        public static __Usual __InternalSend(__Usual o, string cName, __Usual[] args)
        {
            var m = (MethodInfo)Member(o.v, cName);
            ParameterInfo[] ps = m.GetParameters();
            object[] a = ps.Length == 1 && ps[0].ParameterType == typeof(__Usual[]) ? new object[] { args } : args.Cast<object>().ToArray();
            return new __Usual(m.Invoke(o.v, a));
        }
    }
}
