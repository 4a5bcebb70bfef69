/*
 * Checks the grid tools of UCMeshEditor on the Host drawing by sending mouse events to its
 * handlers and reading the grid's Z at the Host points. Each tool is started by its own method. A
 * click or a whole drag is expected to make one undo step, and UpdateVolumeChanged to fire once
 * for each edit. Undo and Redo bring back both the grid and the parameters. Pixels map to grid
 * points as Host describes, 5 pixels to a unit, so P1 (50, 50) is pixel (5 * 50, 5 * (200 - 50)) =
 * (250, 750).
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace MeshProcess.Tests
{
    public class GridToolTests
    {
        // pixels of the points: P1 (50, 50), the spike (100, 100)
        const int P1X = 250, P1Y = 750, SpikeX = 500, SpikeY = 500;

        [Fact]
        public void RaiseLowerAndSmoothAClickAUndoStepEach()
        {
            using (var host = new Host().Open())
            {
                HostedEditor editor = host.Editor;
                editor.StartDragUp();
                editor.ClickAt(P1X, P1Y);
                Assert.Equal(2.75, host.Z(Host.P1), 6);   // Strength 50 %, w 1, one contour step of 5.5
                // One click gives one volume event and marks the grid unsaved.
                Assert.Equal(1, host.VolumeChanges);
                Assert.False(editor.IsSaved);

                editor.StartDragDown();
                editor.ClickAt(P1X, P1Y);
                // Lowering with the same brush at the same place takes P1 back to its opened 0.
                Assert.Equal(0, host.Z(Host.P1), 6);

                editor.StartSmooth();
                editor.ClickAt(SpikeX, SpikeY);
                // The spike's 50 is the top of the grid, so smoothing it lowers the maximum.
                Assert.True(editor.GetZMax() < 50);

                // The first two undos remove the smoothing and the lowering and leave the raise; a
                // third undo empties the history.
                editor.Undo();
                editor.Undo();
                Assert.Equal(2.75, host.Z(Host.P1), 6);
                editor.Undo();
                Assert.Equal(0, host.Z(Host.P1), 6);
                Assert.False(editor.CanUndo());
            }
        }

        [Fact]
        public void RaiseByDragActsAlongTheWayNotAgainOnRelease()
        {
            using (var host = new Host().Open())
            {
                HostedEditor editor = host.Editor;
                editor.StartDragUp();
                // The press is 50 pixels, 10 units, to the left of P1.
                editor.Down(P1X - 50, P1Y);
                editor.MoveTo(P1X - 48, P1Y);               // 2 px: no step
                Assert.Equal(0, host.Z(Host.P1), 6);
                editor.MoveTo(P1X, P1Y);
                // The raise was applied during the move to P1 only: releasing there leaves 2.75,
                // and one undo removes the whole drag.
                editor.Up(P1X, P1Y);
                Assert.Equal(2.75, host.Z(Host.P1), 6);
                editor.Undo();
                Assert.Equal(0, host.Z(Host.P1), 6);
            }
        }

        [Fact]
        public void NodesNearAWellAreLeftAsTheyAre()
        {
            using (var host = new Host().Open())
            {
                HostedEditor editor = host.Editor;
                // One well at P1 with Z 30; the count argument matches the array length.
                editor.SetWellPointList(new[] { new PointDataInterop { X = 50, Y = 50, Z = 30 } }, 1);
                editor.EditorParameter.OperatorRadius = 100;
                editor.EditorParameter.WellRadius = 20;    // 4 units
                editor.StartDragUp();
                editor.ClickAt(P1X, P1Y);
                // P1 sits on the well, so it keeps its 0.
                Assert.Equal(0, host.Z(Host.P1), 6);
                Assert.True(editor.CanUndo());               // the nodes around it did rise
            }
        }

        [Fact]
        public void DragToolsMoveTheGridAlongTheDrag()
        {
            using (var host = new Host().Open())
            {
                HostedEditor editor = host.Editor;
                editor.StartDragAway();
                editor.Down(P1X, P1Y + 50);
                editor.MoveTo(P1X, P1Y);                    // 10 units up: P1 goes half way to the value 10 below it
                editor.Up(P1X, P1Y);
                // The node 10 units below P1, at (50, 40), is in row 4 with Z -1, so going half
                // way from 0 gives -0.5.
                Assert.Equal(-0.5, host.Z(Host.P1), 6);

                editor.DragShape();
                // Moving 50 pixels is 10 units, from the spike at (100, 100) to P4 at (110, 100).
                editor.Down(SpikeX, SpikeY);
                editor.MoveTo(SpikeX + 50, SpikeY);         // the spike is carried to P4
                editor.Up(SpikeX + 50, SpikeY);
                Assert.Equal(50, host.Z(Host.P4), 6);

                // A drag that ends on the spike pulls it below 50, and the tool stays on
                // afterwards.
                editor.StartOptimizeMesh(50);
                editor.Down(SpikeX - 20, SpikeY);
                editor.MoveTo(SpikeX, SpikeY);
                editor.Up(SpikeX, SpikeY);
                Assert.True(host.Z(Host.Spike) < 50);
                Assert.Equal(OperaCommandType.OptimizeMesh, editor.CommandStatus);

                // Two undos remove the optimizing drag and the shape drag; P4 is in row 10, so it
                // returns to 10 - 5 = 5.
                editor.Undo();
                editor.Undo();
                Assert.Equal(5, host.Z(Host.P4), 6);
            }
        }

        [Fact]
        public void CloneStampSamplesThenStampsAndBlocksZoom()
        {
            using (var host = new Host().Open())
            {
                HostedEditor editor = host.Editor;
                // The first click only samples at the spike: the state moves on, with no undo step
                // and no volume event.
                editor.CloneStampCircle();
                editor.ClickAt(SpikeX, SpikeY);
                Assert.Equal(OperaCommandType.GridCloneStamp, editor.CommandStatus);
                Assert.False(editor.CanUndo());
                Assert.Equal(0, host.VolumeChanges);

                // The second click stamps the sampled 50 onto P1.
                editor.ClickAt(P1X, P1Y);
                Assert.Equal(50, host.Z(Host.P1), 6);
                Assert.True(editor.CanUndo());

                editor.Wheel(120);
                editor.Editor.SetViewPos(1, 2, 3);
                // While stamping, ZoomView leaves the view that was set just before; under other
                // tools it goes back to the whole grid, as ZoomViewShowsTheWholeGridAgain checks.
                editor.ZoomView();
                Assert.Equal(new double[] { 1, 2, 3 }, host.ViewPos());
            }
        }

        [Fact]
        public void BrushCircleFollowsThePointerForPointToolsOnly()
        {
            using (var host = new Host().Open())
            {
                HostedEditor editor = host.Editor;
                double x = 0, y = 0;
                editor.StartSmooth();
                // A move with no button records the pointer at P1; for the point tool Smooth,
                // SetDrawCircle then puts the mouse position back there, over the (0, 0) set in
                // between.
                editor.MoveTo(P1X, P1Y, MouseButtons.None);
                editor.Editor.SetMousePos(0, 0);
                editor.SetDrawCircle();
                editor.Editor.GetMousePos(ref x, ref y);
                Assert.Equal(new double[] { 50, 50 }, new[] { x, y });

                editor.DragShape();
                editor.Editor.SetMousePos(0, 0);
                // For the drag tool, the position that was set is kept.
                editor.SetDrawCircle();
                editor.Editor.GetMousePos(ref x, ref y);
                Assert.Equal(new double[] { 0, 0 }, new[] { x, y });

                // ClearCircle and turning polygon drawing off both leave the editor with no tool.
                editor.ClearCircle();
                Assert.Equal(OperaCommandType.Unknown, editor.CommandStatus);
                editor.StartDragUp();
                editor.EnableDrawPolygon(false);
                Assert.Equal(OperaCommandType.Unknown, editor.CommandStatus);
            }
        }

        [Fact]
        public void PolygonToolsEditInsideOrOutside()
        {
            using (var host = new Host().Open())
            {
                HostedEditor editor = host.Editor;
                editor.StretchUpPolygon(true);            // no polygon yet: nothing
                Assert.False(editor.CanUndo());

                // While drawing is on, each SetMousePos in grid units adds a vertex: the square
                // from 30 to 70 holds P1 but not P2.
                editor.EnableDrawPolygon(true);
                editor.Editor.SetMousePos(30, 30);
                editor.Editor.SetMousePos(70, 30);
                editor.Editor.SetMousePos(70, 70);
                editor.Editor.SetMousePos(30, 70);
                editor.EnableDrawPolygon(false);
                editor.Editor.SetMousePos(200, 200);      // no longer a vertex

                // With true the edit is inside: P1 rises by 2.75, and P2 keeps its opened 10 from
                // row 15.
                editor.StretchUpPolygon(true);
                Assert.Equal(2.75, host.Z(Host.P1), 6);
                Assert.Equal(10, host.Z(Host.P2), 6);
                // With false the edit is outside: P2 drops by 2.75 to 7.25, and P1 is left alone.
                editor.PushDownPolygon(false);
                Assert.Equal(2.75, host.Z(Host.P1), 6);
                Assert.Equal(7.25, host.Z(Host.P2), 6);
                editor.SmoothPolygon(false);
                Assert.Equal(24.75, host.Z(Host.Spike), 6);   // half way from 47.25 to its neighbours' 2.25
                Assert.Equal(4, host.VolumeChanges);

                // Three undos empty the history, so the call made before the polygon existed left
                // no step.
                editor.Undo();
                editor.Undo();
                editor.Undo();
                Assert.False(editor.CanUndo());
                Assert.Equal(0, host.Z(Host.P1), 6);
            }
        }

        [Fact]
        public void UndoAndRedoBringBackTheGridAndTheParameters()
        {
            using (var host = new Host().Open())
            {
                HostedEditor editor = host.Editor;
                editor.StartDragUp();
                editor.ClickAt(P1X, P1Y);
                // ZMax is changed after the edit so the test can see Undo and Redo restore it to
                // 50.
                editor.EditorParameter.ZMax = 0;
                Assert.False(editor.CanRedo());

                editor.Undo();
                Assert.Equal(0, host.Z(Host.P1), 6);
                Assert.Equal(50, editor.EditorParameter.ZMax);
                Assert.True(editor.CanRedo());
                Assert.False(editor.CanUndo());

                editor.EditorParameter.ZMax = 0;
                editor.Redo();
                Assert.Equal(2.75, host.Z(Host.P1), 6);
                Assert.Equal(50, editor.EditorParameter.ZMax);
                // There is one volume event each for the click, the undo and the redo.
                Assert.Equal(3, host.VolumeChanges);
                Assert.False(editor.CanRedo());
            }
        }

        [Fact]
        public void OffsetFaultAndObjectViewUpdate()
        {
            using (var host = new Host().Open())
            {
                HostedEditor editor = host.Editor;
                // P3 at (170, 40) lies inside the fault curve, 165 to 185 by 25 to 55. Its row-4
                // value of -1 drops by 5.5, the same as the contour step, while P1 outside keeps
                // its value.
                editor.OffsetFault();
                Assert.Equal(-6.5, host.Z(Host.P3), 6);
                Assert.Equal(0, host.Z(Host.P1), 6);
                Assert.True(editor.CanUndo());
                editor.Undo();
                Assert.Equal(-1, host.Z(Host.P3), 6);

                // OSGUpdateObjectView marks the grid unsaved, and a later view change is published
                // to the DrawerViewStatus map.
                editor.OSGUpdateObjectView();
                Assert.False(editor.IsSaved);
                editor.Editor.SetViewPos(7, 8, 1);
                Assert.Equal(7, ViewStatusTests.Published(host, "DrawerViewStatus").CoordinateXMin);
            }
        }

        [Fact]
        public void NothingIsEditedWhileSpaceIsDown()
        {
            using (var host = new Host().Open())
            {
                HostedEditor editor = host.Editor;
                editor.StartDragUp();
                editor.MoveTo(P1X, P1Y, MouseButtons.None);
                // 0x100 is WM_KEYDOWN and 0x101 is WM_KEYUP. FilterMessage runs the registered
                // filters, so the Keyboard filter marks Space as down without a message loop.
                Message key = Message.Create(editor.Handle, 0x100, (IntPtr)Keys.Space, IntPtr.Zero);
                Application.FilterMessage(ref key);
                // While Space is down, neither a click nor a drag edits the grid or adds an undo
                // step.
                editor.ClickAt(P1X, P1Y);
                editor.Down(P1X - 50, P1Y);
                editor.MoveTo(P1X, P1Y);
                Assert.Equal(0, host.Z(Host.P1), 6);
                Assert.False(editor.CanUndo());

                key.Msg = 0x101;
                Application.FilterMessage(ref key);
                // After the key-up, the same click raises P1 as usual.
                editor.ClickAt(P1X, P1Y);
                Assert.Equal(2.75, host.Z(Host.P1), 6);
            }
        }
    }
}
