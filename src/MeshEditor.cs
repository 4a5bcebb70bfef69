/*
 * Exposes a native C++ mesh editor to managed code through P/Invoke. Each static extern binds one
 * exported entry point with the Cdecl convention, and each instance method forwards its arguments
 * to one of those entry points. Most wrappers only pass values through. PushbackData copies two
 * native Int64 buffers into caller lists and releases them, and the three list readers ask the
 * native side for a count before filling a managed array. The class keeps only the Xy pointer,
 * which it hands to the mesh-building, pushback, point-list and volume calls, so Xy must be set
 * before those are used.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MeshProcess
{
    /// <summary>
    /// Managed facade over the native editor. None of the static externs takes an instance handle,
    /// so the Xy value passed to a few calls is the only thing that can distinguish one MeshEditor
    /// object from another on the native side. Settings made through any other method are held only
    /// by the native library.
    /// </summary>
    public class MeshEditor
    {
        /// <summary>
        /// Every DllImport below names this file. The runtime loads it by name on the first call
        /// that needs it, so a missing library or export surfaces as DllNotFoundException or
        /// EntryPointNotFoundException at that call, not when a MeshEditor is constructed.
        /// </summary>
        private const string PROCESSLIB = "MeshProcessInterfaceCPP.dll";

        /// <summary>
        /// DLL接口
        /// </summary>

        [DllImport(PROCESSLIB, EntryPoint = "Editor_InitView", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_InitView(IntPtr p, string imgPath);

        /// <summary>
        /// Variant of Editor_InitView that takes three int colour channels in place of an image
        /// path. The path in the other variant is sent as an ANSI char pointer because of
        /// CharSet.Ansi.
        /// </summary>
        [DllImport(PROCESSLIB, EntryPoint = "Editor_InitViewWithColor", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_InitViewWithColor(IntPtr p, int r, int g, int b);

        /// <summary>
        /// Takes no arguments and returns nothing. The managed side keeps nothing that FreeAll
        /// clears, so Xy keeps its value after this call.
        /// </summary>
        [DllImport(PROCESSLIB, EntryPoint = "Editor_FreeAll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_FreeAll();

        [DllImport(PROCESSLIB, EntryPoint = "Editor_RenderView", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_RenderView();

        [DllImport(PROCESSLIB, EntryPoint = "Editor_ZoomView", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_ZoomView();

        /// <summary>
        /// Receives the four layer names as ANSI strings and returns an int that the CreateMesh
        /// wrapper passes back unchanged.
        /// </summary>
        [DllImport(PROCESSLIB, EntryPoint = "Editor_CreateMesh", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public int Editor_CreateMesh(IntPtr pXy, string contourLayer, string faultLayer,string pointLayer, string otherLineLayer, int type);

        /// <summary>
        /// The out IntPtr parameters receive buffers produced by the native side. The ref int
        /// lengths are sent in and read back, so each one gives the element count of its buffer.
        /// The bool result uses the default marshalling, a 4-byte value where nonzero means true.
        /// </summary>
        [DllImport(PROCESSLIB, EntryPoint = "Editor_PushbackData", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public bool Editor_PushbackData(IntPtr pXy, string curveLayer, out IntPtr destroyArray, ref int destroyLength, out IntPtr insertedArray, ref int insertedLength, string layerName, string layerNoName, int type);

        /// <summary>
        /// Release entry point for the buffers returned by Editor_PushbackData. The wrapper calls
        /// it once for each non-zero pointer in its finally block.
        /// </summary>
        [DllImport(PROCESSLIB, EntryPoint = "Editor_DeleteArray", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public  void Editor_DeleteArray(IntPtr ptr);

        /// <summary>
        /// Editor_StartCommand and Editor_EndCommand take no arguments. The managed code keeps no
        /// flag between them, so matching each start with an end is left entirely to callers.
        /// </summary>
        [DllImport(PROCESSLIB, EntryPoint = "Editor_StartCommand", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_StartCommand();

        [DllImport(PROCESSLIB, EntryPoint = "Editor_EndCommand", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_EndCommand();

        /// <summary>
        /// Default values on extern parameters are compiled into each call site, so a caller that
        /// omits wellrad passes 0 to the native function. The same applies to the other brush-style
        /// imports that declare wellrad or wellRad.
        /// </summary>
        [DllImport(PROCESSLIB, EntryPoint = "Editor_StrechUp", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_StrechUp(int ipx, int ipy, float rad, float per, int type, float wellrad = 0);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_StrechDown", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_StrechDown(int ipx, int ipy, float rad, float per, int type, float wellrad = 0);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_DragAway", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_DragAway(int startx, int starty, int endx, int endy, float rad, float per, int type, float wellrad = 0);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_Smooth", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_Smooth(int ipx, int ipy, float rad, float per, int type, float wellrad = 0);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_DrawCircle", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_DrawCircle(int ipx, int ipy, float rad);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_ClearCircle", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_ClearCircle();

        [DllImport(PROCESSLIB, EntryPoint = "Editor_OffsetFault", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_OffsetFault();

        /// <summary>
        /// Editor_CanUndo and Editor_CanRedo return bool with default marshalling, read as a 4-byte
        /// value where any nonzero result counts as true.
        /// </summary>
        [DllImport(PROCESSLIB, EntryPoint = "Editor_CanUndo", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public bool Editor_CanUndo();

        [DllImport(PROCESSLIB, EntryPoint = "Editor_CanRedo", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public bool Editor_CanRedo();

        [DllImport(PROCESSLIB, EntryPoint = "Editor_Undo", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_Undo();

        [DllImport(PROCESSLIB, EntryPoint = "Editor_Redo", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_Redo();

        [DllImport(PROCESSLIB, EntryPoint = "Editor_ShowMesh", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_ShowMesh(bool visible);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_ShowIsopleth", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_ShowIsopleth(bool visible);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_ShowMeshVertex", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_ShowMeshVertex(bool bShow);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_ShowControlPoint", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_ShowControlPoint(bool visible);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_ShowFault", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_ShowFault(bool visible);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_ShowBound", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_ShowBound(bool visible);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_ShowOtherLines", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_ShowOtherLines(bool bShow);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_SetProperty", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_SetProperty(double isopStep, int markStep, double minIsop, double maxIsop, double zMin, double zMax);

        /// <summary>
        /// Each ref argument is sent in with the caller's current value and overwritten with
        /// whatever the native side writes back.
        /// </summary>
        [DllImport(PROCESSLIB, EntryPoint = "Editor_GetProperty", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_GetProperty(ref double isopStep, ref int markStep, ref double minIsop, ref double maxIsop, ref double zMin, ref double zMax);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_WellAdaptiveAdjust", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_WellAdaptiveAdjust(int correctionType, int gridNum, float rad, float range, float miu);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_EnablePickMeshZ", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_EnablePickMeshZ(bool bEnable);

        /// <summary>
        /// When a caller omits a colour channel, its 255 default is substituted at the call site.
        /// </summary>
        [DllImport(PROCESSLIB, EntryPoint = "Editor_SetWellColor", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_SetWellColor(int r = 255, int g = 255, int b = 255);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_SetWellTxtSize", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_SetWellTxtSize(float size);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_EnableFillFault", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_EnableFillFault(bool bEnable);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_FilterMesh", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_FilterMesh(float throld);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_EnableDrawPolygon", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_EnableDrawPolygon(bool bEnable);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_StretchUpPolygon", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_StretchUpPolygon(float per, bool state, float wellRad = 0);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_PushDownPolygon", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_PushDownPolygon(float per, bool state, float wellRad = 0);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_SmoothPolygon", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_SmoothPolygon(float per, bool state, float wellRad = 0);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_OptimizeMesh", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_OptimizeMesh(int startx, int starty, int endx, int endy, float rad, float per);

        /// <summary>
        /// Takes a raw function pointer. It shares its name with the instance overload that takes a
        /// Delegate, and C# picks the overload from the argument type.
        /// </summary>
        [DllImport(PROCESSLIB, EntryPoint = "SetMouseMoveEvent", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void SetMouseMoveEvent(IntPtr callback);

        /// <summary>
        /// Exists only in this raw IntPtr form, so a caller must convert a delegate with
        /// Marshal.GetFunctionPointerForDelegate itself, as the SetMouseMoveEvent wrapper does, and
        /// keep that delegate alive.
        /// </summary>
        [DllImport(PROCESSLIB, EntryPoint = "SetViewStatusEvent", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void SetViewStatusEvent(IntPtr callback);                               

        [DllImport(PROCESSLIB, EntryPoint = "Editor_GetViewPos", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_GetViewPos(ref double px, ref double py, ref double scale);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_SetViewPos", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_SetViewPos(double px, double py, double scale);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_GetMousePos", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_GetMousePos(ref double px, ref double py);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_SetMousePos", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_SetMousePos(double px, double py);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_SetMouseWheelState", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_SetMouseWheelState(bool state);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_CompileExpressionZ", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public bool Editor_CompileExpressionZ(string expressionString);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_CalculateZByExpression", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public bool Editor_CalculateZByExpression(string expressionString);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_GetZMin", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public double Editor_GetZMin();

        [DllImport(PROCESSLIB, EntryPoint = "Editor_GetZMax", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public double Editor_GetZMax();

        [DllImport(PROCESSLIB, EntryPoint = "Editor_SetDecimalNumber", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_SetDecimalNumber(int num);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_GetDecimalNumber", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public int Editor_GetDecimalNumber();

        [DllImport(PROCESSLIB, EntryPoint = "Editor_SetFaultControlState", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_SetFaultControlState(bool state);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_GetFaultControlState", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public bool Editor_GetFaultControlState();

        [DllImport(PROCESSLIB, EntryPoint = "Editor_RectificationMeshWellCompute", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public bool Editor_RectificationMeshWellCompute(double deltaz, int correctionType, int gridNum, int type, double factor);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_MeshWellThreadStop", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_MeshWellThreadStop();

        [DllImport(PROCESSLIB, EntryPoint = "Editor_GetWellRectificationProgress", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public int Editor_GetWellRectificationProgress();

        [DllImport(PROCESSLIB, EntryPoint = "Editor_UpdateObjectView", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_UpdateObjectView();

        [DllImport(PROCESSLIB, EntryPoint = "Editor_DrawCircleStampClone", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_DrawCircleStampClone(int ipx, int ipy, float rad, bool state);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_StampClone", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_StampClone(int ipx, int ipy, float rad);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_StampCloneSample", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_StampCloneSample(int ipx, int ipy, float rad);

        /// <summary>
        /// No CharSet is given here, and the DllImport default is Ansi, so pointLayer is marshalled
        /// the same way as in the other imports. [Out, In] copies array elements to native and
        /// back, and passing null with count 0 is how GetPointList asks only for the count.
        /// </summary>
        [DllImport(PROCESSLIB, EntryPoint = "Editor_GetPointList", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        extern static public int Editor_GetPointList(IntPtr pXy, string pointLayer, [Out, In]PointDataInterop[] outArray, int count);
        
        /// <summary>
        /// Marked [In] only, so elements are copied to native and any changes made there are not
        /// copied back into the managed array.
        /// </summary>
        [DllImport(PROCESSLIB, EntryPoint = "Editor_SetWellPointList", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        extern static public int Editor_SetWellPointList([In]PointDataInterop[] inArray, int count);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_FullSmoothIterativeGaussian", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_FullSmoothIterativeGaussian(int type, double sigma, int iter, int gridNum);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_FullSmoothIDWMesh", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_FullSmoothIDWMesh(int type, double smoothCoefficient, int smoothTimes, int gridNum);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_FittingCorrectionOperation", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public bool Editor_FittingCorrectionOperation(string expressionString);

        /// <summary>
        /// Follows the same count-then-fill protocol as Editor_GetPointList, with volumeMode passed
        /// through on both calls.
        /// </summary>
        [DllImport(PROCESSLIB, EntryPoint = "Editor_StatisVolumn", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        extern static public int Editor_StatisVolumn(IntPtr pXy, string otherLineLayer, [Out, In]LineVolumnData[] outArray, int count, int volumeMode);

        /// <summary>
        /// Differs from Editor_StatisVolumn by taking a fault layer name and no mode argument. It
        /// uses the same null-then-filled array protocol.
        /// </summary>
        [DllImport(PROCESSLIB, EntryPoint = "Editor_ContourStatisVolumn", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        extern static public int Editor_ContourStatisVolumn(IntPtr pXy, string otherLineLayer, string faultLayer, [Out, In]LineVolumnData[] outArray, int count);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_DragShape", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_DragShape(int ipx, int ipy, int isx, int isy, float rad, float per);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_DragShapeChangeData", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_DragShapeChangeData();

        [DllImport(PROCESSLIB, EntryPoint = "Editor_SetFaciesType", CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_SetFaciesType(int zValue);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_GetFaciesTypeZ", CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_GetFaciesTypeZ(int ipx, int ipy, ref int colorZ);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_BrushSetZInCircle", CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_BrushSetZInCircle(int ipx, int ipy, float rad, int zValue);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_FeatherBrushInCircle", CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_FeatherBrushInCircle(int ipx, int ipy, float rad, float per);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_BrushSmoothZInCircle", CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_BrushSmoothZInCircle(int ipx, int ipy, float rad, float per);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_BrushEraseInCircle", CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_BrushEraseInCircle(int ipx, int ipy, float rad);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_MagicWandSetZ", CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_MagicWandSetZ(int ipx, int ipy, int zValue);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_FaciesPolygonLassoZ", CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_FaciesPolygonLassoZ(int zValue);


        [DllImport(PROCESSLIB, EntryPoint = "Editor_FaciesPolygonLassoSmooth", CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_FaciesPolygonLassoSmooth(float per);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_FaciesFullImageSmooth", CallingConvention = CallingConvention.Cdecl)]
        extern static public void Editor_FaciesFullImageSmooth(float per);

        /// <summary>
        /// Returns a raw pointer and writes an element count through the ref argument. The wrapper
        /// performs no copy or conversion on the pointer.
        /// </summary>
        [DllImport(PROCESSLIB, EntryPoint = "Editor_GetFaciesList", CallingConvention = CallingConvention.Cdecl)]
        extern static public IntPtr Editor_GetFaciesList(ref int count);

        /// <summary>
        /// Writes the three colour channels for a z value through ref arguments. Editor_SetColorByZ
        /// below takes the same four values by value.
        /// </summary>
        [DllImport(PROCESSLIB, EntryPoint = "Editor_GetColorByZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        extern static public void Editor_GetColorByZ(double z, ref int r, ref int g, ref int b);

        [DllImport(PROCESSLIB, EntryPoint = "Editor_SetColorByZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        extern static public void Editor_SetColorByZ(double z, int r, int g, int b);
        /// <summary>
        /// hwnd is a native window handle that the library draws into. Use InitViewWithColor in its
        /// place when a colour is wanted instead of an image.
        /// </summary>
        public void InitView(IntPtr hwnd,string imagePath)
        {
            Editor_InitView(hwnd,imagePath);
        }
        public void InitViewWithColor(IntPtr hwnd, int r, int g, int b)
        {
            Editor_InitViewWithColor(hwnd, r, g, b);
        }
        public void FreeAll()
        {
            Editor_FreeAll();
        }
        public void RenderView()
        {
            Editor_RenderView();
        }
        public void ZoomView()
        {
            Editor_ZoomView();
        }
        /// <summary>
        /// Passes the current Xy along with the four layer names, so Xy must already hold the
        /// pointer the native side expects.
        /// </summary>
        public int CreateMesh(string contourLayer,string faultLayer,string pointLayer, string otherLineLayer, int type)
        {
            return Editor_CreateMesh(Xy, contourLayer,faultLayer,pointLayer, otherLineLayer, type);
        }

        /// <summary>
        /// Calls the native pushback once, then copies the destroyed and inserted position buffers
        /// into the caller's two lists. Both native buffers are freed in a finally block, so they
        /// are released even if copying throws.
        /// </summary>
        public bool PushbackData(string contourLayer, List<Int64> destroyPositions, List<Int64> insertedPositions, string layerName, string layerNoName, int type)
        {
            // Both pointers start at IntPtr.Zero so the finally block can tell which buffers the
            // native call actually produced. The lengths start at 0 because they are passed by ref
            // and read by native.
            IntPtr destroyArray = IntPtr.Zero;
            int destroyLength = 0;
            IntPtr insertedArray = IntPtr.Zero;
            int insertedLength = 0;
            try
            {
                // The contourLayer argument is sent in the curveLayer position, and Xy is read
                // from the property at call time.
                bool ret = Editor_PushbackData(this.Xy, contourLayer, out destroyArray, ref destroyLength, out insertedArray, ref insertedLength, layerName, layerNoName, type);
                // The managed array is sized from the length the native side returned. For
                // example, a destroyLength of 3 makes Marshal.Copy read 3 Int64 values, 24 bytes,
                // starting at destroyArray.
                Int64[] destroyed = new Int64[destroyLength];
                Marshal.Copy(destroyArray, destroyed, 0, destroyLength);
                // AddRange appends to the caller's list and does not clear it first, so entries
                // from earlier calls remain in front of the new ones.
                destroyPositions.AddRange(destroyed);
                Int64[] inserted = new Int64[insertedLength];
                Marshal.Copy(insertedArray, inserted, 0, insertedLength);
                insertedPositions.AddRange(inserted);
                // Both buffers are copied whatever ret holds, so a false result still fills the
                // lists with whatever lengths native reported.
                return ret;
            }
            finally
            {
                // Runs after a normal return or an exception. A pointer that native left as
                // IntPtr.Zero is skipped, so Editor_DeleteArray only receives pointers the native
                // call set.
                if (destroyArray != IntPtr.Zero)
                {
                    Editor_DeleteArray(destroyArray);
                }
                if (insertedArray != IntPtr.Zero)
                {
                    Editor_DeleteArray(insertedArray);
                }
            }
        }

        public void StrechUp(int ipx, int ipy, float rad, float per, int type, float wellrad = 0)
        {
            Editor_StrechUp(ipx, ipy, rad, per, type, wellrad);
        }
        public void StrechDown(int ipx, int ipy, float rad, float per, int type, float wellrad = 0)
        {
            Editor_StrechDown(ipx, ipy, rad, per, type, wellrad);
        }
        public void DragAway(int startx, int starty, int endx, int endy, float rad, float per, int type, float wellrad = 0)
        {
            Editor_DragAway(startx, starty, endx, endy, rad, per, type, wellrad);
        }
        public void Smooth(int ipx, int ipy, float rad, float per, int type, float wellrad = 0)
        {
            Editor_Smooth(ipx, ipy, rad, per, type, wellrad);
        }
        /// <summary>
        /// No managed state tracks whether a command is open, so nothing here prevents a second
        /// StartCommand before EndCommand.
        /// </summary>
        public void StartCommand()
        {
            Editor_StartCommand();
        }
        public void EndCommand()
        {
            Editor_EndCommand();
        }
        public void DrawCircle(int ipx, int ipy, float rad)
        {
            Editor_DrawCircle(ipx, ipy, rad);
        }
        public void ClearCircle()
        {
            Editor_ClearCircle();
        }
        public void OffsetFault()
        {
            Editor_OffsetFault();
        }

        public bool CanUndo()
        {
            return Editor_CanUndo();
        }

        public bool CanRedo()
        {
            return Editor_CanRedo();
        }

        public void Undo()
        {
            Editor_Undo();
        }

        public void Redo()
        {
            Editor_Redo();
        }

        public void ShowMesh(bool visible)
        {
            Editor_ShowMesh(visible);
        }

        public void ShowIsopleth(bool visible)
        {
            Editor_ShowIsopleth(visible);
        }

        public void ShowMeshVertex(bool bShow)
        {
            Editor_ShowMeshVertex(bShow);
        }

        public void ShowControlPoint(bool visible)
        {
            Editor_ShowControlPoint(visible);
        }

        public void ShowFault(bool visible)
        {
            Editor_ShowFault(visible);
        }

        public void ShowBound(bool visible)
        {
            Editor_ShowBound(visible);
        }

        public void ShowOtherLines(bool visible)
        {
            Editor_ShowOtherLines(visible);
        }

        public void SetProperty(double isopStep, int markStep, double minIsop, double maxIsop, double zMin, double zMax)
        {
            Editor_SetProperty(isopStep, markStep, minIsop, maxIsop, zMin, zMax);
        }

        /// <summary>
        /// Forwards the caller's ref variables directly, so after return they hold the native
        /// values.
        /// </summary>
        public void GetProperty(ref double isopStep, ref int markStep, ref double minIsop, ref double maxIsop, ref double zMin, ref double zMax)
        {
            Editor_GetProperty(ref isopStep, ref markStep, ref minIsop, ref  maxIsop, ref zMin, ref zMax);
        }

        /// <summary>
        /// miu defaults to 0.5f here even though the extern declares no default, so callers of this
        /// wrapper that omit it send 0.5f.
        /// </summary>
        public void WellAdaptiveAdjust(int correctionType, int gridNum, float rad, float range, float miu = 0.5f)
        {
            Editor_WellAdaptiveAdjust(correctionType, gridNum, rad, range, miu);
        }

        public void FilterMesh(float throld)
        {
            Editor_FilterMesh(throld);
        }

        public void EnableDrawPolygon(bool enable)
        {
            Editor_EnableDrawPolygon(enable);
        }
        public void StretchUpPolygon(float per, bool state, float wellRad = 0)
        {
            Editor_StretchUpPolygon(per, state, wellRad);
        }

        public void PushDownPolygon(float per, bool state, float wellRad = 0)
        {
            Editor_PushDownPolygon(per, state, wellRad);
        }
        public void SmoothPolygon(float per, bool state, float wellRad = 0)
        {
            Editor_SmoothPolygon(per, state, wellRad);
        }

        public void OptimizeMesh(int startx, int starty, int endx, int endy, float rad, float per)
        {
            Editor_OptimizeMesh(startx, starty, endx, endy, rad, per);
        }

        public void EnablePickMeshZ(bool enable)
        {
            Editor_EnablePickMeshZ(enable);
        }

        public void EnableFillFault(bool enable)
        {
            Editor_EnableFillFault(enable);
        }

        public void SetWellColor(int r = 255, int g = 255, int b = 255)
        {
            Editor_SetWellColor(r, g, b);
        }

        public void SetWellTxtSize(float size)
        {
            Editor_SetWellTxtSize(size);
        }
  
        /// <summary>
        /// Converts a managed delegate to a function pointer and registers it through the extern
        /// overload with the same name.
        /// </summary>
        public void SetMouseMoveEvent(Delegate d)
        {
            IntPtr ptr = IntPtr.Zero;
            // Marshal.GetFunctionPointerForDelegate throws on null, so a null delegate is turned
            // into IntPtr.Zero and sent as is.
            if (null != d)
            {
                // The returned pointer does not keep the delegate reachable. The caller must hold
                // its own reference to d for as long as native code may call back, or the garbage
                // collector can reclaim it.
                ptr = Marshal.GetFunctionPointerForDelegate(d);
            }
            // The IntPtr argument makes C# resolve this call to the static extern, not to this
            // method itself.
            SetMouseMoveEvent(ptr);          
        }

        public void GetViewPos(ref double px, ref double py, ref double scale)
        {
            Editor_GetViewPos(ref px, ref py, ref scale);
        }

        public void SetViewPos(double px, double py, double scale)
        {
            Editor_SetViewPos(px, py, scale);
        }

        public void GetMousePos(ref double px, ref double py)
        {
            Editor_GetMousePos(ref px, ref py);
        }

        public void SetMousePos(double px, double py)
        {
            Editor_SetMousePos(px, py);
        }

        public void SetMouseWheelState(bool state)
        {
            Editor_SetMouseWheelState(state);
        }

        public bool CompileExpressionZ(string expressionString)
        {
            return Editor_CompileExpressionZ(expressionString);
        }

        public bool CalculateZByExpression(string expressionString)
        {
            return Editor_CalculateZByExpression(expressionString);
        }
        public double GetZMin()
        {
            return Editor_GetZMin();
        }

        public double GetZMax()
        {
            return Editor_GetZMax();
        }
        public void SetDecimalNumber(int num)
        {
            Editor_SetDecimalNumber(num);
        }

        public int GetDecimalNumber()
        {
           return Editor_GetDecimalNumber();
        }
        public void SetFaultControlState(bool state)
        {
            Editor_SetFaultControlState(state);
        }

        public bool GetFaultControlState()
        {
            return Editor_GetFaultControlState();
        }

        /// <summary>
        /// Returns the native bool unchanged. Progress and stopping go through
        /// GetWellRectificationProgress and MeshWellThreadStop, which also forward straight to
        /// native.
        /// </summary>
        public bool RectificationMeshWellCompute(double deltaz, int correctionType, int gridNum,int type, double factor)
        {
            return Editor_RectificationMeshWellCompute(deltaz, correctionType,gridNum, type,factor);
        }

        public void MeshWellThreadStop()
        {
             Editor_MeshWellThreadStop();
        }
        public int GetWellRectificationProgress()
        {
            return Editor_GetWellRectificationProgress();
        }
        /// <summary>
        /// Forwards to Editor_UpdateObjectView even though this wrapper's name differs from the
        /// export's.
        /// </summary>
        public void OSGUpdateObjectView()
        {
            Editor_UpdateObjectView();
        }
        /// <summary>
        /// Always passes false for the extern's state argument, so the state-true form is reachable
        /// only through the static Editor_DrawCircleStampClone.
        /// </summary>
        public void DrawCircleStampClone(int ipx, int ipy, float rad)
        {
            Editor_DrawCircleStampClone(ipx, ipy, rad,false);
        }
        /// <summary>
        /// Forwards to Editor_StampClone, and GridStampCloneSample below forwards to
        /// Editor_StampCloneSample. Only the wrapper names carry the Grid prefix.
        /// </summary>
        public void GridStampClone(int ipx, int ipy, float rad)
        {
            Editor_StampClone(ipx, ipy, rad);
        }
        public void GridStampCloneSample(int ipx, int ipy, float rad)
        {
            Editor_StampCloneSample(ipx, ipy, rad);
        }
        /// <summary>
        /// Reads a layer's points in two native calls: one to get the count and one to fill a
        /// managed array of exactly that size.
        /// </summary>
        public PointDataInterop[] GetPointList(string layerPoint) {
            // A null array with count 0 asks only for the number of points. The return value is
            // taken as that number.
            int count = Editor_GetPointList(this.Xy, layerPoint, null, 0);//get count

            // A count of zero or a negative count yields a new empty array, so callers never
            // receive null from this method.
            if (count > 0)
            {
                PointDataInterop[] outArr = new PointDataInterop[count];
                // The array was sized by the first call. The second call's return value is not
                // inspected, so the array is returned as filled, with any slots native does not
                // write left at default values.
                Editor_GetPointList(this.Xy, layerPoint, outArr, count);
                return outArr;
            }
            else
            {
                return new PointDataInterop[0];
            }
            
        }
        /// <summary>
        /// Returns without any native call when the array is null or empty.
        /// </summary>
        public void SetWellPointList([In] PointDataInterop[] inArray, int count) {
            // Make sure array is not null
            if (inArray == null || inArray.Length == 0)
            {
                return;
            }

            // count is passed exactly as given and is not compared with inArray.Length, so callers
            // must keep it within the array's length. The int the native call returns is
            // discarded.
            Editor_SetWellPointList(inArray, count);
        }
        public bool FittingCorrectionOperation(string expressionString)
        {
            return Editor_FittingCorrectionOperation(expressionString);
        }
        public void FullSmoothIterativeGaussian(int type,double sigma,int iter,int gridNum)
        {
            Editor_FullSmoothIterativeGaussian(type,sigma, iter,gridNum);
        }
        public void FullSmoothIDWMesh(int type, double smoothCoefficient, int smoothTimes,int gridNum)
        {
            Editor_FullSmoothIDWMesh(type,smoothCoefficient, smoothTimes,gridNum);
        }
        /// <summary>
        /// Uses the same two-call pattern as GetPointList. Example: a first call returning 4
        /// allocates 4 LineVolumnData elements, and the second call fills them. A count of 0 or
        /// less returns an empty array.
        /// </summary>
        public LineVolumnData[] GetStatisVolumn(string otherLineLayer, int volumeMode)
        {
            int count = Editor_StatisVolumn(this.Xy,otherLineLayer,null,0, volumeMode);//get count
            
            if (count>0)
            {
                LineVolumnData[] outArr = new LineVolumnData[count];
                Editor_StatisVolumn(this.Xy, otherLineLayer, outArr, count, volumeMode);
                return outArr;
            }
            else
            {
                return new LineVolumnData[0];
            }            
        }

        /// <summary>
        /// Same two-call pattern, keyed by both layer names. The second call's return value is
        /// ignored and the array keeps the size from the first call.
        /// </summary>
        public LineVolumnData[] GetContourStatisVolumn(string otherLineLayer,string faultLayer)
        {
            int count = Editor_ContourStatisVolumn(this.Xy, otherLineLayer,faultLayer, null, 0);//get count

            if (count > 0)
            {
                LineVolumnData[] outArr = new LineVolumnData[count];
                Editor_ContourStatisVolumn(this.Xy, otherLineLayer, faultLayer, outArr, count);
                return outArr;
            }
            else
            {
                return new LineVolumnData[0];
            }
        }
        /// <summary>
        /// ipx and ipy are sent as the first point pair and isx and isy as the second, in that
        /// order. DragShapeChangeData is a separate call with no arguments.
        /// </summary>
        public void DragShape(int ipx, int ipy,int isx,int isy, float rad, float per) {
            Editor_DragShape(ipx, ipy, isx, isy, rad, per);
        }

        public void DragShapeChangeData()
        {
            Editor_DragShapeChangeData();
        }
        public void SetFaciesType(int zValue)
        {
            Editor_SetFaciesType(zValue);
        }

        /// <summary>
        /// Forwards to Editor_GetFaciesTypeZ. colorZ is sent in with its current value and receives
        /// whatever the native side writes.
        /// </summary>
        public void GetFaciesType(int ipx, int ipy,ref int colorZ)
        {
            Editor_GetFaciesTypeZ(ipx, ipy, ref colorZ);
        }
        public void BrushSetZInCircle(int ipx, int ipy, float rad, int zValue)
        {
            Editor_BrushSetZInCircle(ipx, ipy, rad, zValue);      
        }

        public void FeatherBrushInCircle(int ipx, int ipy, float rad, float per)
        {
            Editor_FeatherBrushInCircle(ipx, ipy, rad,per);
        }

        public void BrushSmoothZInCircle(int ipx, int ipy, float rad, float per)
        {
            Editor_BrushSmoothZInCircle(ipx, ipy, rad,per);
        }

        public void BrushEraseInCircle(int ipx, int ipy, float rad)
        {
            Editor_BrushEraseInCircle(ipx, ipy, rad);
        }
        /// <summary>
        /// Forwards to Editor_MagicWandSetZ. The Facies prefix exists only on the wrapper's name.
        /// </summary>
        public void FaciesMagicWandSetZ(int ipx, int ipy, int zValue)
        {
            Editor_MagicWandSetZ(ipx, ipy, zValue);
        }

        public void FaciesPolygonLassoZ(int zValue)
        {
            Editor_FaciesPolygonLassoZ(zValue);
        }

        public void FaciesPolygonLassoSmooth(float per)
        {
            Editor_FaciesPolygonLassoSmooth(per);
        }
        public void FaciesFullImageSmooth(float per)
        {
            Editor_FaciesFullImageSmooth(per);
        }
        /// <summary>
        /// Returns the native pointer unchanged and sets count through ref. Reading the count
        /// elements from the pointer is left to the caller.
        /// </summary>
        public IntPtr GetFaciesList(ref int count)
        {
            return Editor_GetFaciesList(ref count);
        }

        /// <summary>
        /// r, g and b are ref arguments, so their incoming values are sent to native and then
        /// replaced by the returned channels.
        /// </summary>
        public void GetColorByZ(double z,ref int r,ref int g,ref int b)
        {
            Editor_GetColorByZ(z, ref r, ref g, ref b);
        }

        public void SetColorByZ(double z,int r,int g,int b)
        {
            Editor_SetColorByZ(z, r,g,b);
        }
        /// <summary>
        /// The pointer passed as pXy to CreateMesh, PushbackData, GetPointList and both volume
        /// readers. It starts as IntPtr.Zero and is never set inside this class, so the caller
        /// assigns it.
        /// </summary>
        public IntPtr Xy { get; set; } = IntPtr.Zero;
    }
}
