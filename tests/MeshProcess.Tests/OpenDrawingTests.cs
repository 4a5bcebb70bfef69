/*
 * Checks what opening a drawing sets. These are the contour properties and Z range read from the
 * Host grid, the default path used when none is given, and the defaults before any drawing. It
 * also checks the round trip of SetProperty and GetProperty, and ZoomView's return to the whole
 * grid.
 */
using System;
using System.IO;
using Xunit;

namespace MeshProcess.Tests
{
    public class OpenDrawingTests
    {
        [Fact]
        public void OpenFileFillsTheParametersFromTheGrid()
        {
            using (var host = new Host().Open())
            {
                GridEditorParameter p = host.Editor.EditorParameter;
                // Row 0 gives the lowest Z, -5, and the spike gives the highest, 50; the contour
                // range is set to the same span.
                Assert.Equal(-5, p.ZMin);
                Assert.Equal(50, p.ZMax);
                Assert.Equal(5.5, p.ContourSpace, 9);
                Assert.Equal(5, p.MarkStep);
                Assert.Equal(-5, p.ContourMinValue);
                Assert.Equal(50, p.ContourMaxValue);
                Assert.Equal(50, host.Z(Host.Spike));
                // Runs a full collection while the drawing is open; the test only needs this not
                // to fail.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        [Fact]
        public void OpenFileWithoutAPathReadsTheDefaultDrawing()
        {
            // OpenFile with no argument reads /temp/k2.kev, so the Host drawing is copied there
            // first.
            Directory.CreateDirectory("/temp");
            File.Copy(Host.GridDrawing(), "/temp/k2.kev", true);
            using (var host = new Host())
            {
                Assert.True(host.Editor.OpenFile());
                Assert.Equal(50, host.Editor.GetZMax());
            }
        }

        [Fact]
        public void PropertiesAnswerWhatWasSetAndDefaultsBeforeADrawing()
        {
            using (var host = new Host())
            {
                UCMeshEditor editor = host.Editor;
                // Before any drawing, the editor reports -1 decimals, no fault control and a Z
                // range of 0 to 0.
                Assert.Equal(-1, editor.GetDecimalNumber());
                Assert.False(editor.GetFaultControlState());
                Assert.Equal(0, editor.GetZMin());
                Assert.Equal(0, editor.GetZMax());
                editor.SetDecimalNumber(4);
                editor.SetFaultControlState(true);

                // Opening sets the decimal count to 2, over the 4 set before it; values set after
                // opening are kept.
                host.Open();
                Assert.Equal(-5, editor.GetZMin());
                Assert.Equal(50, editor.GetZMax());
                Assert.Equal(2, editor.GetDecimalNumber());
                editor.SetDecimalNumber(3);
                editor.SetFaultControlState(true);
                // SetProperty and GetProperty use the same order: contour step, mark step, contour
                // min and max, then Z min and max.
                editor.SetProperty(2, 4, -4, 40, -6, 60);
                Assert.Equal(3, editor.GetDecimalNumber());
                Assert.True(editor.GetFaultControlState());
                double step = 0, min = 0, max = 0, zMin = 0, zMax = 0;
                int mark = 0;
                editor.GetProperty(ref step, ref mark, ref min, ref max, ref zMin, ref zMax);
                Assert.Equal(new double[] { 2, 4, -4, 40, -6, 60 }, new double[] { step, mark, min, max, zMin, zMax });
            }
        }

        [Fact]
        public void ZoomViewShowsTheWholeGridAgain()
        {
            using (var host = new Host().Open())
            {
                UCMeshEditor editor = host.Editor;
                editor.ShowMesh(false);
                editor.ShowMeshVertex(true);
                editor.ShowIsopleth(false);
                editor.ShowControlPoint(true);
                editor.ShowFault(false);
                editor.ShowBound(true);
                editor.ShowOtherLines(false);
                editor.EnableFillFault(true);
                editor.EnablePickMeshZ(true);
                editor.SetWellColor(System.Drawing.Color.Red);
                editor.SetWellTxtSize(12);
                editor.Editor.SetViewPos(30, 40, 2);

                // Whatever the display switches and view position, ZoomView returns to left 0, top
                // 200 and 5 pixels a unit, the view the drawing opened with.
                editor.ZoomView();
                Assert.Equal(new double[] { 0, 200, 5 }, host.ViewPos());
            }
        }
    }
}
