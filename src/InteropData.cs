using System;
using System.Runtime.InteropServices;

namespace MeshProcess
{
    /// <summary>
    /// 视图与鼠标状态, the record written to the "DrawerViewStatus" and "DrawerMousePos" maps
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DrawerViewStatus
    {
        public IntPtr WinHandle;
        public int OperationType;
        public double CoordinateXMin;
        public double CoordinateYMax;
        public double ScaleX;
        public double ScaleY;
        public double MouseX;
        public double MouseY;
    }

    /// <summary>
    /// 点数据, as the native side reads and writes it
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PointDataInterop
    {
        public double X;
        public double Y;
        public double Z;
    }

    /// <summary>
    /// 线的体积统计结果, as the native side writes it
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct LineVolumnData
    {
        public Int64 Position;
        public double Area;
        public double Volume;
    }
}
