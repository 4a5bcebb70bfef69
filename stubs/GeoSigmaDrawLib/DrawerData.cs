// Stand-in for the drawing library's DrawerData: OpenFile and pXy only. The drawing is read and held by the
// native stand-in (stubs/native), and pXy is its handle, IntPtr.Zero when the file can't be read.
using System;
using System.Runtime.InteropServices;

namespace GeoSigmaDrawLib
{
    public class DrawerData
    {
        [DllImport("MeshProcessInterfaceCPP.dll", EntryPoint = "Drawer_OpenFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private extern static IntPtr Drawer_OpenFile(string fileName);

        public IntPtr pXy { get; private set; } = IntPtr.Zero;

        public void OpenFile(string fileName)
        {
            pXy = Drawer_OpenFile(fileName);
        }
    }
}
