using System;

namespace MeshProcess
{
    /// <summary>
    /// 网格编辑参数: the brush settings of the grid tools and the grid's contour properties
    /// </summary>
    public class GridEditorParameter
    {
        public Int32 Strength { get; set; } = 50;
        public double OperatorRadius { get; set; } = 50;
        public Int32 ComputeType { get; set; } = 0;
        public double WellRadius { get; set; } = 0;

        public double ContourSpace { get; set; }
        public Int32 MarkStep { get; set; }
        public double ContourMinValue { get; set; }
        public double ContourMaxValue { get; set; }
        public double ZMin { get; set; }
        public double ZMax { get; set; }
    }

    /// <summary>
    /// 相编辑参数: the brush settings of the facies tools
    /// </summary>
    public class KedGridEditorParameter
    {
        public double OperatorRadius { get; set; } = 50;
        public double Strength { get; set; } = 1;
    }
}
