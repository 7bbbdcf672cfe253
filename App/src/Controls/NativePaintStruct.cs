// PAINTSTRUCT, as the WM_PAINT handlers of the lists, trees and headers use it with BeginPaint and
// EndPaint. The files name its fields differently (hdc/hDC, rcPaint/bounds): the others are
// properties over the fields.
using System;
using System.Runtime.InteropServices;
using App.Bands;

namespace App.Controls
{
    [StructLayout(LayoutKind.Sequential)]
    public struct NativePaintStruct
    {
        public IntPtr hdc;
        public int fErase;
        public NativeRect rcPaint;
        public int fRestore;
        public int fIncUpdate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] rgbReserved;

        public IntPtr hDC { get { return hdc; } set { hdc = value; } }
        public NativeRect bounds { get { return rcPaint; } set { rcPaint = value; } }
    }
}
