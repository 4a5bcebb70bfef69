/*
 * Checks the two shared-memory maps the editor writes on a timer: DrawerViewStatus for the view
 * and DrawerMousePos for the pointer. It also checks the mouse callback set with
 * SetMouseMoveEvent. Published pumps the message loop so the timer can run, then reads the record
 * at the start of a map. After the form is disposed, the records are expected to show no window
 * and the editor to be emptied.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MeshProcess.Tests
{
    public class ViewStatusTests
    {
        /// <summary>
        /// Declared Cdecl so it can be passed to SetMouseMoveEvent as a native callback taking the
        /// grid x and y.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void MouseMoved(double x, double y);

        /// <summary>The record in a map after the message loop has run the timer for a while.</summary>
        public static DrawerViewStatus Published(Host host, string map)
        {
            // Pumps messages for 150 ms in 5 ms sleeps so the editor's timer gets to write.
            for (var clock = Stopwatch.StartNew(); clock.ElapsedMilliseconds < 150; Thread.Sleep(5))
                Application.DoEvents();
            // CreateOrOpen with 512 bytes gives the editor's map when it exists; the record is
            // read from offset 0.
            using (var file = MemoryMappedFile.CreateOrOpen(map, 512))
            using (var view = file.CreateViewAccessor(0, 512))
            {
                DrawerViewStatus status;
                view.Read(0, out status);
                return status;
            }
        }

        [Fact]
        public void TheTimerPublishesTheViewAndTheMouseUntilDispose()
        {
            using (var host = new Host().Open())
            {
                HostedEditor editor = host.Editor;
                IntPtr handle = editor.Handle;
                DrawerViewStatus view = Published(host, "DrawerViewStatus");
                // The view record carries operation type 2 and the control's window handle, and
                // its top left is (0, 200) as opened.
                Assert.Equal(2, view.OperationType);
                Assert.Equal(handle, view.WinHandle);
                Assert.Equal(new double[] { 0, 200 }, new[] { view.CoordinateXMin, view.CoordinateYMax });
                Assert.Equal(508.0 / 1920 / 5, view.ScaleX, 12);
                Assert.Equal(286.0 / 1080 / 5, view.ScaleY, 12);

                editor.Editor.SetViewPos(10, 20, 2);
                view = Published(host, "DrawerViewStatus");
                Assert.Equal(new double[] { 10, 20 }, new[] { view.CoordinateXMin, view.CoordinateYMax });
                // ScaleX is divided by the view scale: by 5 when opened, and by 2 after
                // SetViewPos.
                Assert.Equal(508.0 / 1920 / 2, view.ScaleX, 12);

                var moves = new List<double[]>();
                MouseMoved moved = (x, y) => moves.Add(new[] { x, y });
                editor.SetMouseMoveEvent(moved);
                editor.StartDragUp();
                editor.MoveTo(100, 360, MouseButtons.None);   // (10 + 100 / 2, 20 - 360 / 2)
                DrawerViewStatus mouse = Published(host, "DrawerMousePos");
                // The mouse record carries type 1, and the callback got the same point once.
                Assert.Equal(1, mouse.OperationType);
                Assert.Equal(handle, mouse.WinHandle);
                Assert.Equal(new double[] { 60, -160 }, new[] { mouse.MouseX, mouse.MouseY });
                Assert.Equal(new[] { new double[] { 60, -160 } }, moves);

                // The drawing program holds the maps open, and reads the last records after the editor closes them.
                using (MemoryMappedFile.OpenExisting("DrawerViewStatus"))
                using (MemoryMappedFile.OpenExisting("DrawerMousePos"))
                {
                    // Disposing the form makes the editor write -1 and a zero handle to both
                    // records.
                    host.Form.Dispose();
                    view = Published(host, "DrawerViewStatus");
                    mouse = Published(host, "DrawerMousePos");
                    Assert.Equal(new[] { -1, -1 }, new[] { view.OperationType, mouse.OperationType });
                    Assert.Equal(new[] { IntPtr.Zero, IntPtr.Zero }, new[] { view.WinHandle, mouse.WinHandle });
                }
                // Disposal also clears the editor: the decimal count goes back to -1, with no undo
                // history and no points.
                Assert.Equal(-1, editor.GetDecimalNumber());
                Assert.False(editor.CanUndo());
                Assert.Empty(editor.GetPointList());
                // Keeps the delegate alive until here, because native code holds only a function
                // pointer to it.
                GC.KeepAlive(moved);
            }
        }
    }
}
