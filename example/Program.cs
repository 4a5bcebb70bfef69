using System;
using System.IO;
using System.Windows.Forms;

namespace MeshProcess.Example
{
    /// <summary>
    /// 示例: a window that hosts the grid editor with the raise tool on, its title showing the grid's Z range.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var form = new Form { Text = "MeshProcess", Width = 1000, Height = 800 };
            var editor = new UCMeshEditor { Dock = DockStyle.Fill, PointLayerName = "井", OtherLineLayerName = "边界" };
            form.Controls.Add(editor);
            editor.UpdateVolumeChanged += (s, e) => form.Text = $"Z {editor.GetZMin():0.##} .. {editor.GetZMax():0.##}";
            editor.OpenFile(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.kev"));
            editor.StartDragUp();
            Application.Run(form);
        }
    }
}
