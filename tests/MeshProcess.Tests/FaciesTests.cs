/*
 * Drives the facies tools of UCMeshEditor through the hosted control's mouse handlers on a small
 * 11 x 11 facies grid, and checks the list of facies values after each step. A tool is switched on
 * by its method with true, and FaciesValueType is the value it writes. Pixels map to nodes as
 * OpenFacies describes. The tests expect one undo step for each press of a brush and none for the
 * picker. Turning a tool off returns the state to Unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace MeshProcess.Tests
{
    public class FaciesTests
    {
        /// <summary>
        /// 11 x 11 nodes 10 apart: facies 1 left of x 50, 2 from it, 3 where x and y are 80 or more. The view shows it
        /// at 10 pixels a unit: node (i, j) is at the pixel (100 i, 1000 - 100 j).
        /// </summary>
        static Host OpenFacies()
        {
            // The header is followed by one line of 11 values for each row j, with i going left to
            // right, so row 0 reads 1 1 1 1 1 2 2 2 2 2 2.
            var text = new StringBuilder("GRID 11 11 0 0 10 10\n");
            for (int j = 0; j < 11; j++)
                text.AppendLine(string.Join(" ", Enumerable.Range(0, 11).Select(i => i >= 8 && j >= 8 ? 3 : i < 5 ? 1 : 2)));
            var data = new GeoSigmaDrawLib.DrawerData();
            data.OpenFile(Host.Write(text.ToString()));
            var host = new Host();
            // OpenDraw gets the handle the native side returned for the written file; that handle
            // is IntPtr.Zero when the file cannot be read.
            Assert.True(host.Editor.OpenDraw(data.pXy, 1));
            return host;
        }

        /// <summary>
        /// Copies count ints out of the native list; the tests compare the result with ascending
        /// lists of the distinct facies values present.
        /// </summary>
        static int[] Facies(UCMeshEditor editor)
        {
            int count = 0;
            IntPtr list = editor.GetFaciesList(ref count);
            var values = new int[count];
            Marshal.Copy(list, values, 0, count);
            return values;
        }

        [Fact]
        public void PickerTakesTheValueUnderThePointer()
        {
            using (var host = OpenFacies())
            {
                HostedEditor editor = host.Editor;
                var changes = new List<int>();
                editor.StatusValueChanged += (s, value) => changes.Add(value);
                editor.BrushGetColorState(true);
                // Pixel (200, 800) is node (2, 2), facies 1, and (700, 800) is node (7, 2), facies
                // 2. Clicking the same node twice raises one event, so only changes of the picked
                // value are reported.
                editor.ClickAt(200, 800);
                editor.ClickAt(200, 800);
                editor.ClickAt(700, 800);
                Assert.Equal(new[] { 1, 2 }, changes);
                Assert.Equal(2, editor.FaciesValueType);
                // Picking changes no node, so it leaves no undo step.
                Assert.False(editor.CanUndo());
                editor.BrushGetColorState(false);
                Assert.Equal(OperaCommandType_F.Unknown, editor.CommandStatusF);
            }
        }

        [Fact]
        public void BrushesChangeTheValuesUnderThePointerAUndoStepAPress()
        {
            using (var host = OpenFacies())
            {
                HostedEditor editor = host.Editor;
                editor.BrushSetCircleZ(true);
                editor.FaciesValueType = 4;
                // Pressing at node (2, 2) and dragging to node (2, 5) writes 4 before the button
                // is released.
                editor.Down(200, 800);
                editor.MoveTo(200, 500);
                Assert.Contains(4, Facies(editor));
                editor.Up(200, 500);

                editor.KedEditorParameter.OperatorRadius = 150;
                editor.BrushEraseCircle(true);
                // Node (7, 2) has facies 2; with the wider radius, the eraser sets nodes there to
                // 0.
                editor.ClickAt(700, 800);
                Assert.Contains(0, Facies(editor));

                editor.KedEditorParameter.OperatorRadius = 50;
                editor.FeatherBrush(true);
                editor.FaciesValueType = 5;
                // Pixel (200, 300) is node (2, 7), inside facies 1.
                editor.ClickAt(200, 300);
                Assert.Contains(5, Facies(editor));

                editor.BrushSmoothCircle(true);
                editor.ClickAt(200, 300);
                // Smoothing at the same place takes away the lone 5.
                Assert.DoesNotContain(5, Facies(editor));

                editor.FaciesMagicWand(true);
                editor.FaciesValueType = 6;
                // Pixel (1000, 0) is node (10, 10), in the facies 3 corner; the wand refills that
                // region with 6, so 3 leaves the list.
                editor.ClickAt(1000, 0);
                Assert.Equal(new[] { 0, 1, 2, 4, 6 }, Facies(editor));
                editor.FaciesMagicWand(false);
                Assert.Equal(OperaCommandType_F.Unknown, editor.CommandStatusF);

                // Five brushes were pressed once each, and five undos bring back the grid as it
                // was opened.
                for (int press = 0; press < 5; press++)
                    editor.Undo();
                Assert.False(editor.CanUndo());
                Assert.Equal(new[] { 1, 2, 3 }, Facies(editor));
            }
        }

        [Fact]
        public void PolygonAndWholeImageTools()
        {
            using (var host = OpenFacies())
            {
                HostedEditor editor = host.Editor;
                editor.BrushSetCircleZ(true);
                editor.FaciesEnableDrawPolygon(true);
                // Starting a polygon turns the brush off.
                Assert.Equal(OperaCommandType_F.Unknown, editor.CommandStatusF);
                // Here SetMousePos takes grid coordinates, so the square from 5 to 35 holds the
                // nodes at 10, 20 and 30 each way, all of them facies 1.
                editor.Editor.SetMousePos(5, 5);
                editor.Editor.SetMousePos(35, 5);
                editor.Editor.SetMousePos(35, 35);
                editor.Editor.SetMousePos(5, 35);
                editor.FaciesEnableDrawPolygon(false);
                editor.FaciesValueType = 7;
                editor.FaciesPolygonLassoZ();
                // The lasso writes 7 inside the square only, so 1 stays elsewhere.
                Assert.Equal(new[] { 1, 2, 3, 7 }, Facies(editor));

                editor.BrushSetCircleZ(true);
                editor.FaciesValueType = 8;
                // The value 8 lands at node (2, 2), inside the square, and 9 at node (7, 5),
                // outside it.
                editor.ClickAt(200, 800);
                editor.FaciesValueType = 9;
                editor.ClickAt(700, 500);
                // The lasso smooth takes away only the 8 inside the square; the whole-image smooth
                // then takes away the 9.
                editor.FaciesPolygonLassoSmooth();
                Assert.Equal(new[] { 1, 2, 3, 7, 9 }, Facies(editor));
                editor.FaciesFullImageSmooth();
                Assert.Equal(new[] { 1, 2, 3, 7 }, Facies(editor));
            }
        }

        [Fact]
        public void ColoursAndTheFaciesList()
        {
            using (var host = OpenFacies())
            {
                UCMeshEditor editor = host.Editor;
                Assert.Equal(new[] { 1, 2, 3 }, Facies(editor));
                // A colour set for facies 2 reads back as set; facies 3, never set, reads as
                // white.
                editor.SetColorByZ(2, 10, 20, 30);
                int r = 0, g = 0, b = 0;
                editor.GetColorByZ(2, ref r, ref g, ref b);
                Assert.Equal(new[] { 10, 20, 30 }, new[] { r, g, b });
                editor.GetColorByZ(3, ref r, ref g, ref b);
                Assert.Equal(new[] { 255, 255, 255 }, new[] { r, g, b });
            }
        }
    }
}
