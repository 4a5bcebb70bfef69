using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

// The native engine's stand-in holds one editor for the process, as the engine does: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MeshProcess.Tests
{
    /// <summary>
    /// UCMeshEditor with its own mouse handlers reachable, as a window sends the events.
    /// </summary>
    public class HostedEditor : UCMeshEditor
    {
        public void Down(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        public void MoveTo(int x, int y, MouseButtons button = MouseButtons.Left) { OnMouseMove(new MouseEventArgs(button, 0, x, y, 0)); }
        public void Up(int x, int y) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        public void ClickAt(int x, int y) { Down(x, y); Up(x, y); }
        public void Wheel(int delta) { OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 0, 0, delta)); }
    }

    /// <summary>
    /// A Form hosting the control, as a program does. The grid drawing: 21 x 21 nodes 10 apart from (0, 0),
    /// z = row - 5 with a spike of 50 at (100, 100). Opened, the view shows it at 5 pixels a unit, so the pixel
    /// (ipx, ipy) is the point (ipx / 5, 200 - ipy / 5). Points (layer 井, places 1-5) at the spike (100, 100),
    /// P1 (50, 50), P2 (150, 150), P3 (170, 40) inside the fault and P4 (110, 100); then the closed line 边界
    /// (6), the fault 断层 (7) and two contours (8, 9).
    /// </summary>
    public class Host : IDisposable
    {
        public const int Spike = 0, P1 = 1, P2 = 2, P3 = 3, P4 = 4;
        public readonly Form Form = new Form();
        public readonly HostedEditor Editor = new HostedEditor { Dock = DockStyle.Fill, PointLayerName = "井", OtherLineLayerName = "边界" };
        public int VolumeChanges;

        public Host()
        {
            Form.Controls.Add(Editor);
            Form.Show();
            Editor.UpdateVolumeChanged += (s, e) => VolumeChanges++;
        }

        public static string GridDrawing()
        {
            var text = new StringBuilder("GRID 21 21 0 0 10 10\n");
            for (int j = 0; j < 21; j++)
                text.AppendLine(string.Join(" ", Enumerable.Range(0, 21).Select(i => i == 10 && j == 10 ? 50 : j - 5)));
            text.Append(@"POINT 井 100 100 0
POINT 井 50 50 0
POINT 井 150 150 0
POINT 井 170 40 0
POINT 井 110 100 0
CURVE 边界 15 15 185 15 185 185 15 185
CURVE 断层 165 25 185 25 185 55 165 55
CURVE 等值线\标注 0 0 200 0
CURVE 等值线\无标注 0 10 200 10
");
            return Write(text.ToString());
        }

        public static string Write(string drawing)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, drawing);
            return path;
        }

        public Host Open()
        {
            Assert.True(Editor.OpenFile(GridDrawing()));
            return this;
        }

        /// <summary>The grid's Z at a point of the point layer.</summary>
        public double Z(int point)
        {
            return Editor.GetPointList()[point].Z;
        }

        public double[] ViewPos()
        {
            double left = 0, top = 0, scale = 0;
            Editor.Editor.GetViewPos(ref left, ref top, ref scale);
            return new[] { left, top, scale };
        }

        public void Dispose()
        {
            Form.Dispose();
        }
    }
}
