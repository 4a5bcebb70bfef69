/*
 * Names the states of the grid editor and of the facies editor. Unknown is the state with no tool
 * on.
 */
namespace MeshProcess
{
    /// <summary>
    /// 网格编辑器的操作状态
    /// </summary>
    public enum OperaCommandType
    {
        Unknown,
        GridDataUp,
        GridDataDown,
        GridDataScribble,
        GridDataSmooth,
        OptimizeMesh,
        GridCloneStampCircle,
        /// <summary>
        /// After the sampling click, the clone-stamp state moves from GridCloneStampCircle to this
        /// one.
        /// </summary>
        GridCloneStamp,
        GridDragShape
    }

    /// <summary>
    /// 相编辑器的操作状态
    /// </summary>
    public enum OperaCommandType_F
    {
        Unknown,
        GridGetFaciesZ,
        GridBrushSetCircleZ,
        GridFeatherBrushCircle,
        GridBrushSmoothCircle,
        GridBrushEraseCircle,
        GridFaciesMagicWand
    }
}
