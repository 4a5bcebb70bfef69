/*
 * Checks the operations that change the whole grid at once: Z expressions, whole-grid smoothing
 * and filtering, adjustment to wells, and fitting expressions. It also checks volume statistics
 * for each closed line and pushing contours back into the drawing. The expected values follow from
 * the Host rows of z = row - 5 and the spike of 50 at (100, 100).
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace MeshProcess.Tests
{
    public class WholeGridTests
    {
        [Fact]
        public void ExpressionsRecomputeTheGrid()
        {
            using (var host = new Host().Open())
            {
                UCMeshEditor editor = host.Editor;
                // Expressions may use z, x, y and functions such as sin; an unbalanced bracket or
                // an unknown name like w fails to compile.
                Assert.True(editor.CompileExpressionZ("z * 2 + sin(x) - y"));
                Assert.False(editor.CompileExpressionZ("z * ("));
                Assert.False(editor.CompileExpressionZ("w + 1"));

                // After doubling, GetZMax gives 100, while EditorParameter.ZMax is expected to
                // read 50 again instead of the 0 set here.
                editor.EditorParameter.ZMax = 0;
                Assert.True(editor.CalculateZByExpression("z*2"));
                Assert.Equal(100, editor.GetZMax());
                Assert.Equal(50, editor.EditorParameter.ZMax);
                Assert.False(editor.IsSaved);

                // A failed expression leaves the grid as it was; x + y at P2 (150, 150) gives 300.
                Assert.False(editor.CalculateZByExpression("z * ("));
                Assert.Equal(100, editor.GetZMax());
                Assert.True(editor.CalculateZByExpression("x + y"));
                Assert.Equal(300, host.Z(Host.P2));
            }
        }

        [Fact]
        public void WholeGridSmoothingIsOneUndoStepEach()
        {
            using (var host = new Host().Open())
            {
                UCMeshEditor editor = host.Editor;
                // Each whole-grid smoothing lowers the spike, and one Undo restores it.
                editor.FullSmoothGridGaussian(0, 1, 2, 1);
                Assert.True(host.Z(Host.Spike) < 20);
                editor.Undo();
                Assert.Equal(50, host.Z(Host.Spike));

                editor.FullSmoothIDWMesh(0, 0.5, 1, 1);
                Assert.True(host.Z(Host.Spike) < 30);
                editor.Undo();
                Assert.Equal(50, host.Z(Host.Spike));

                // With a threshold of 10, the spike of 50 among neighbours near 5 is replaced,
                // while P1 in the even row 5 is not.
                editor.FilterMesh(10);
                Assert.Equal(5, host.Z(Host.Spike));   // the mean of its neighbours
                Assert.Equal(0, host.Z(Host.P1));      // within 10 of its own
                editor.Undo();
                Assert.Equal(50, host.Z(Host.Spike));
                // Three whole-grid operations and three undos leave no steps.
                Assert.False(editor.CanUndo());
            }
        }

        [Fact]
        public void WellsPullTheGridToThem()
        {
            using (var host = new Host().Open())
            {
                UCMeshEditor editor = host.Editor;
                // Each point comes back with its X and Y and the grid's Z there: P2 is in row 15,
                // so its Z is 10.
                PointDataInterop p2 = editor.GetPointList()[Host.P2];
                Assert.Equal(new double[] { 150, 150, 10 }, new[] { p2.X, p2.Y, p2.Z });
                // A layer name with no points gives an empty list.
                editor.PointLayerName = "无";
                Assert.Empty(editor.GetPointList());
                editor.PointLayerName = "井";

                // Rectification fails while no wells are set.
                Assert.False(editor.RectificationMeshWellCompute(0.1, 0, 3, 0, 1));
                editor.SetWellPointList(new[] { new PointDataInterop { X = 50, Y = 50, Z = 20 } }, 1);
                // With one well of Z 20 at P1, the adaptive adjust moves P1 from 0 to 10 and
                // leaves P2 at 10.
                editor.WellAdaptiveAdjust(0, 3, 30, 1, 0.5f);
                Assert.Equal(10, host.Z(Host.P1), 6);
                Assert.Equal(10, host.Z(Host.P2), 6);

                // Rectification brings P1 to the well's 20 and reports progress 100.
                Assert.True(editor.RectificationMeshWellCompute(0.1, 0, 3, 0, 1));
                Assert.Equal(20, host.Z(Host.P1), 6);
                Assert.Equal(100, editor.GetWellRectificationProgress());
                editor.MeshWellThreadStop();

                // At P1 the expression is 1 + 50 / 50 = 2, which takes Z from 20 to 22; an
                // expression that does not parse changes nothing.
                Assert.True(editor.FittingCorrectionOperation("1 + x / 50"));
                Assert.Equal(22, host.Z(Host.P1), 6);
                Assert.False(editor.FittingCorrectionOperation("1 +"));
                Assert.Equal(22, host.Z(Host.P1), 6);
            }
        }

        [Fact]
        public void VolumesOfEachLineWithoutAPointLayer()
        {
            using (var host = new Host().Open())
            {
                UCMeshEditor editor = host.Editor;
                // With no point layer, there is one record for each closed line of the other-line
                // layer; 边界 at place 6 is the only one.
                editor.PointLayerName = null;
                var both = editor.GetStatisVolumn(0).Single();
                var positive = editor.GetStatisVolumn(1).Single();
                var negative = editor.GetStatisVolumn(2).Single();
                Assert.Equal(6, both.Position);
                Assert.Equal(17 * 17 * 100, both.Area);       // the nodes from 20 to 180 each way
                Assert.True(positive.Volume > 0);
                Assert.True(negative.Volume < 0);
                // The volume over the line splits into a part above zero and a part below.
                Assert.Equal(both.Volume, positive.Volume + negative.Volume, 6);

                // The contour statistics also give one record, for the same line.
                var contour = editor.GetContourStatisVolumn().Single();
                Assert.Equal(6, contour.Position);
                Assert.Equal(both.Area - 6 * 100, contour.Area);   // all above its level, but the 6 in the fault
                Assert.True(contour.Volume > 0);

                // Switching the line layer to the fault gives the fault's place, 7.
                editor.OtherLineLayerName = "断层";
                Assert.Equal(7, editor.GetStatisVolumn(0).Single().Position);
            }
        }

        [Fact]
        public void PushbackReplacesTheContours()
        {
            using (var host = new Host().Open())
            {
                UCMeshEditor editor = host.Editor;
                editor.IsSaved = false;
                var destroyed = new List<long>();
                var inserted = new List<long>();
                // The two contours at places 8 and 9 are destroyed and the new ones are added
                // after them; afterwards the drawing counts as saved.
                Assert.True(editor.PushbackData("等值线", destroyed, inserted, @"等值线\标注", @"等值线\无标注"));
                Assert.Equal(new long[] { 8, 9 }, destroyed);
                Assert.NotEmpty(inserted);
                Assert.True(inserted.All(position => position > 9));
                Assert.True(editor.IsSaved);

                var destroyedAgain = new List<long>();
                // A second pushback destroys exactly the contours the first one inserted.
                Assert.True(editor.PushbackData("等值线", destroyedAgain, new List<long>(), @"等值线\标注", @"等值线\无标注"));
                Assert.Equal(inserted, destroyedAgain);
            }
        }
    }
}
