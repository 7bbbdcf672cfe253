// Win32 ABC: the overhangs (A, C) and ink width (B) of a string, as GdiTextHelper measures it.
// The files spell the fields abcA/abcB/abcC, AbcA/AbcB/AbcC and a (= abcA).
using System.Runtime.InteropServices;

namespace e
{
    [StructLayout(LayoutKind.Sequential)]
    public struct CharAbc
    {
        public int abcA;
        public int abcB;
        public int abcC;

        public int AbcA { get { return abcA; } set { abcA = value; } }
        public int AbcB { get { return abcB; } set { abcB = value; } }
        public int AbcC { get { return abcC; } set { abcC = value; } }
        public int a { get { return abcA; } set { abcA = value; } }
        /// <summary>Whole advance width: A + B + C.</summary>
        public int Width { get { return abcA + abcB + abcC; } }
    }
}
