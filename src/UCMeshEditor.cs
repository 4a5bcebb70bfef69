/*
 * Hosts a MeshEditor inside a WinForms control and turns mouse gestures into grid-editing calls.
 * When EditorType is 0, events are routed by CommandStatus to the grid tools; any other value
 * routes them by CommandStatusF to the facies brushes. InitEditor must run before most calls.
 * OpenDraw and OpenFile run it lazily: it creates the editor, opens two named 512-byte shared
 * memory sections and starts a 25 ms timer. Each tick renders the view and republishes view and
 * mouse status when they change. Edits are mostly wrapped in StartCommand and EndCommand.
 * Afterwards updateEditorParProperty copies grid properties back into EditorParameter and
 * UpdateVolumeChanged tells listeners to refresh.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MeshProcess
{
    /// <summary>
    /// 网格编辑器
    /// </summary>
    public class UCMeshEditor : UserControl
    {
        #region 参数

        /// <summary>
        /// Grid tools read radius, strength, compute type and well radius from here. In grid mode,
        /// updateEditorParProperty also writes contour spacing, mark step and the Z range back into
        /// it.
        /// </summary>
        public GridEditorParameter EditorParameter { get; set; }
        /// <summary>
        /// Supplies radius and strength to the facies brushes used when EditorType is not 0.
        /// </summary>
        public KedGridEditorParameter KedEditorParameter { get; set; }

        /// <summary>
        /// OpenDraw passes ContourLayerName, FaultLayerName, PointLayerName and OtherLineLayerName
        /// to CreateMesh, so they must be set before opening. The point, other-line and fault names
        /// are read again later by GetPointList and the volume statistics.
        /// </summary>
        public string ContourLayerName { get; set; } = "等值线";
        public string LineLayerName { get; set; } = "等值线\\标注";
        public string LineLayerNoName { get; set; } = "等值线\\无标注";
        public string FaultLayerName { get; set; } = "断层";
        public string PointLayerName { get; set; } = string.Empty;
        public string OtherLineLayerName { get; set; } = string.Empty;
        /// <summary>
        /// Selects the grid tool that the mouse handlers apply. EnableDrawPolygon and ClearCircle
        /// reset it to Unknown, so the Start methods assign it after calling them.
        /// </summary>
        public OperaCommandType CommandStatus { get; set; } = OperaCommandType.Unknown;
        /// <summary>
        /// The OptimizeMesh drag uses this radius instead of EditorParameter.OperatorRadius;
        /// StartOptimizeMesh sets it.
        /// </summary>
        public float OptimizeMeshRadius { get; set; } = 50;
        /// <summary>
        /// Many edits clear this flag: mouse-up edits, expression and fitting operations, full
        /// smoothing and the OSG update. Only a successful PushbackData sets it back to true.
        /// </summary>
        public bool IsSaved { get; set; } = true;
        #endregion

        // 可能几个窗口共用MeshEditor，参考了整体属性赋值，其它属性赋值后使用这个参数赋值操作状态，防止统一成被赋值的状态
        public OperaCommandType_F CommandStatusF { get; set; } = OperaCommandType_F.Unknown;

        public System.Windows.Forms.Cursor CurrentCursor { get; set; }
        /// <summary>
        /// Anchor for the 3-pixel drag threshold. MouseDown sets it and each applied drag step
        /// advances it, so DragAway and OptimizeMesh receive the segment since the last applied
        /// step.
        /// </summary>
        private System.Drawing.Point mousePtLast;   // 上一个检查到的鼠标位置
        /// <summary>
        /// MouseMove sets this to true once a drag step has been applied. MouseUp reads it to tell
        /// a click from a drag, then resets it to false.
        /// </summary>
        private Boolean IsOperatorMoving;//判断操作是否由点击按下到鼠标移动造成的
        /// <summary>
        /// Created in InitEditor and stopped in Dispose; OSGUpdateObjectView pauses it around its
        /// update.
        /// </summary>
        private System.Windows.Forms.Timer timerMain;

        private MeshEditor editor;//网格编辑器

        /// <summary>
        /// Last view position and scale written to the shared view section. A new record is written
        /// only when one of these differs from the current value.
        /// </summary>
        private double ViewXLast = 0;
        private double ViewYLast = 0;
        private double ViewScaleLast = 0;

        /// <summary>
        /// Last mouse coordinates written to the shared mouse section, used the same way for change
        /// detection.
        /// </summary>
        double MouseXLast = 0;
        double MouseYLast = 0;

        /// <summary>
        /// Last cursor pixel position seen by a tool. SetDrawCircle redraws the tool circle there.
        /// </summary>
        int mousePositionX = 0;
        int mousePositionY = 0;

        /// <summary>
        /// Named sections created or opened by InitEditor, cleared and disposed in Dispose.
        /// </summary>
        private MemoryMappedFile mmfMousePos = null;
        private MemoryMappedViewAccessor accessorMousePos = null;

        private MemoryMappedFile mmfViewStatus = null;
        private MemoryMappedViewAccessor accessorViewStatus = null;

        private const int SM_CXSCREEN = 0;      // 屏幕宽度
        private const int SM_CYSCREEN = 1;      // 屏幕高度

        //获取窗口尺寸
        private const int HORZSIZE = 4;      //以毫米为单位显示水平宽度
        private const int VERTSIZE = 6;    //以毫米为单位显示垂直宽度
        private const int HORZRES = 8;          //以像素为单位显示水平宽度
        private const int VERTRES = 10;           //以像素为单位显示垂直宽度
        private const int LOGPIXELSX = 88;          //每逻辑英寸的像素数
        private const int LOGPIXELSY = 90;          //每逻辑英寸的像素数
        private const int DESKTOPVERTRES = 117;       //是显示器以象素为单位描述的物理的屏幕高度.
        private const int DESKTOPHORZRES = 118;       //是显示器以象素为单位描述的物理的屏幕宽度

        /// <summary>
        /// Set from OpenDraw's type argument, and OpenFile always passes 0. It chooses between the
        /// grid branch and the facies branch in the mouse handlers; updateEditorParProperty and the
        /// wheel handler act only when it is 0.
        /// </summary>
        private int EditorType = 0;   // 网格编辑器
        /// <summary>
        /// Fixed origin of a GridDragShape drag, unlike mousePtLast, which advances with each step.
        /// </summary>
        private System.Drawing.Point mouseDownPt;
        private System.Drawing.Point mouseUpPt;
        /// <summary>
        /// Millimetres per pixel, set in Load and used to derive the scale published with the view
        /// status. They stay 0 until Load has run.
        /// </summary>
        public double unitX = 0;
        public double unitY = 0;

        private int faciesValue = 0;
        public event System.EventHandler<Int32> StatusValueChanged;
        /// <summary>
        /// The setter passes the value to the editor on every assignment, even an unchanged one,
        /// but raises StatusValueChanged only on a change. For example, setting 3 twice when the
        /// stored value is 5 calls SetFaciesType(3) twice and fires the event once.
        /// </summary>
        public Int32 FaciesValueType
        {
            get { return faciesValue; }
            set
            {
                editor?.SetFaciesType(value);
                if (faciesValue != value)
                {
                    faciesValue = value;
                    OnStatusValueChanged(value);
                }
            }
        }

        /// <summary>
        /// Raises StatusValueChanged with the new facies value; nothing happens when there are no
        /// subscribers.
        /// </summary>
        protected virtual void OnStatusValueChanged(int newValue)
        {
            if (StatusValueChanged != null)
            {
                StatusValueChanged(this, newValue);
            }
        }

        // 更新断面体的回调
        public event System.EventHandler UpdateVolumeChanged;  // 体数据变动回调接口

        // 系统底层库函数
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("User32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
        /// <summary>
        /// Load calls this on the control's device context with the size and resolution indices.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(

        IntPtr hdc, // handle to DC
        int nIndex // index of capability
        );

        [DllImport("User32.dll", EntryPoint = "GetSystemMetrics")]
        public static extern int GetSystemMetrics(int nIndex);

        /// <summary>
        /// Null until InitEditor runs, and again after Dispose.
        /// </summary>
        public MeshEditor Editor
        {
            get
            {
                return editor;
            }
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        public UCMeshEditor()
        {
            // InitializeComponent wires Load and the four mouse handlers. The parameter objects
            // are created here, so they exist before any editor does.
            InitializeComponent();


            EditorParameter = new GridEditorParameter();
            KedEditorParameter = new KedGridEditorParameter();
        }
        /// <summary>
        /// Fills unitX and unitY from device capabilities when the control first loads.
        /// </summary>
        private void UCMeshEditor_Load(object sender, EventArgs e)
        {
            Graphics graphics = base.CreateGraphics();
            IntPtr hdcScreen = graphics.GetHdc();

            // HORZSIZE is in millimetres and HORZRES in pixels. Their ratio is millimetres per
            // pixel, for example 340/1920 ≈ 0.177. VERTSIZE and VERTRES do the same for the
            // vertical direction.
            unitX = (double)GetDeviceCaps(hdcScreen, HORZSIZE) / GetDeviceCaps(hdcScreen, HORZRES);
            unitY = (double)GetDeviceCaps(hdcScreen, VERTSIZE) / GetDeviceCaps(hdcScreen, VERTRES);
            // The HDC taken from the Graphics must be released before the Graphics is disposed;
            // the Graphics cannot be drawn with while the HDC is held.
            graphics.ReleaseHdc(hdcScreen);
            graphics.Dispose();
        }

        /// <summary>
        /// 通知编辑界面进行初始化
        /// </summary>
        public void InitEditor()
        {
            // Builds a new editor bound to this control's window handle with a white background
            // (255, 255, 255). OpenDraw and OpenFile call this only when editor is null.
            editor = new MeshEditor();
            editor.InitViewWithColor(this.Handle, 255, 255, 255);

            // CreateOrOpen attaches to an existing section of the same name if another process
            // made it first. Every write here goes to offset 0, so each section holds only the
            // latest record.
            if (mmfViewStatus == null)
            {
                int Size = 512;
                mmfViewStatus = MemoryMappedFile.CreateOrOpen("DrawerViewStatus", Size);//创建或打开已命名或未命名的内存映射文件 
                accessorViewStatus = mmfViewStatus.CreateViewAccessor(0, Size);//为mmf文件(或mmf文件的指定部分)创建 System.IO.MemoryMappedFiles.MemoryMappedViewAccessor 
            }
            if (mmfMousePos == null)
            {
                int Size = 512;
                mmfMousePos = MemoryMappedFile.CreateOrOpen("DrawerMousePos", Size);//创建或打开已命名或未命名的内存映射文件 
                accessorMousePos = mmfMousePos.CreateViewAccessor(0, Size);//为mmf文件(或mmf文件的指定部分)创建 System.IO.MemoryMappedFiles.MemoryMappedViewAccessor 
            }

            // 启动计时器
            timerMain = new System.Windows.Forms.Timer();
            // 25 ms gives about 40 ticks a second, and each tick renders and polls status.
            timerMain.Interval = 25;
            timerMain.Tick += new EventHandler(TimerMain_Tick);
            timerMain.Enabled = true;
            timerMain.Start();
        }

        /// <summary>
        /// EnableDrawPolygon(false) goes through ClearCircle and sets CommandStatus to Unknown, so
        /// the tool is assigned afterwards. StartDragDown, StartDragAway and StartSmooth follow the
        /// same order.
        /// </summary>
        public void StartDragUp()
        {
            EnableDrawPolygon(false);
            CommandStatus = OperaCommandType.GridDataUp;
        }
        public void StartDragDown()
        {
            EnableDrawPolygon(false);
            CommandStatus = OperaCommandType.GridDataDown;
        }

        /// <summary>
        /// GridDataScribble makes MouseMove call DragAway with the segment from the last applied
        /// point to the cursor.
        /// </summary>
        public void StartDragAway()
        {
            EnableDrawPolygon(false);
            CommandStatus = OperaCommandType.GridDataScribble;
        }

        public void StartSmooth()
        {
            EnableDrawPolygon(false);
            CommandStatus = OperaCommandType.GridDataSmooth;
        }

        /// <summary>
        /// Runs the fault offset as one command between StartCommand and EndCommand; does nothing
        /// without an editor.
        /// </summary>
        public void OffsetFault()
        {
            editor?.StartCommand();
            editor?.OffsetFault();
            editor?.EndCommand();
        }

        /// <summary>
        /// Both undo checks report false when no editor exists.
        /// </summary>
        public bool CanUndo()
        {
            if (editor == null)
                return false;
            return editor.CanUndo();
        }
        public bool CanRedo()
        {
            if (editor == null)
                return false;
            return editor.CanRedo();
        }
        /// <summary>
        /// Undo and Redo can change the grid values, so the Z range and contour properties are
        /// re-read and volume listeners notified. The event is raised even when no editor exists.
        /// </summary>
        public void Undo()
        {
            editor?.Undo();
            updateEditorParProperty();

            if (UpdateVolumeChanged != null)
                UpdateVolumeChanged(this, EventArgs.Empty);
        }
        public void Redo()
        {
            editor?.Redo();
            updateEditorParProperty();

            if (UpdateVolumeChanged != null)
                UpdateVolumeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The Show methods forward a visibility flag and do nothing without an editor.
        /// </summary>
        public void ShowMesh(Boolean visible)
        {
            editor?.ShowMesh(visible);
        }
        public void ShowMeshVertex(Boolean bShow)
        {
            editor?.ShowMeshVertex(bShow);
        }
        public void ShowIsopleth(Boolean visible)
        {
            editor?.ShowIsopleth(visible);
        }
        public void ShowControlPoint(Boolean visible)
        {
            editor?.ShowControlPoint(visible);
        }
        public void ShowFault(Boolean visible)
        {
            editor?.ShowFault(visible);
        }
        public void ShowBound(Boolean visible)
        {
            editor?.ShowBound(visible);
        }
        public void ShowOtherLines(Boolean visible)
        {
            editor?.ShowOtherLines(visible);
        }

        /// <summary>
        /// 计时器刷新调用
        /// </summary>
        private void TimerMain_Tick(object sender, EventArgs e)
        {
            // Rendering happens before the status poll, so the published view position comes after
            // this tick's render.
            editor?.RenderView();
            GetViewAndMouseStatus();
        }

        /// <summary>
        /// 获取相关鼠标视图状态，并写入共享文件给其它程序进程
        /// </summary>
        private void GetViewAndMouseStatus()
        {

            // Without an editor these stay 0. They then differ from the last values only if
            // something nonzero was published earlier.
            double XMin = 0;
            double YMin = 0;
            double Scale = 0;
            // 首先进行视图状态检查
            if (editor != null)
            {
                editor.GetViewPos(ref XMin, ref YMin, ref Scale);

            }
            // Exact floating-point comparison, so any change at all triggers a write.
            if (XMin != ViewXLast || YMin != ViewYLast || Scale != ViewScaleLast)
            {

                // Divides millimetres per pixel by the editor's scale. For example, unitX 0.177
                // and Scale 2 give 0.0885. A Scale of 0 gives infinity in double arithmetic rather
                // than an exception.
                double ScaleX = 1 / Scale * unitX;//缩放比例,得到一个inch对应多少米
                double ScaleY = 1 / Scale * unitY;//缩放比例,得到一个inch对应多少米

                // OperationType 2 marks a view record, 1 a mouse record and -1 a cleared one.
                // CoordinateYMax is filled from the YMin returned by GetViewPos. Fields that are
                // not set keep their default values.
                var vs = new DrawerViewStatus
                {
                    WinHandle = this.Handle,
                    CoordinateXMin = XMin,
                    CoordinateYMax = YMin,
                    ScaleX = ScaleX,
                    ScaleY = ScaleY,
                    OperationType = 2//视图状态
                };
                // Overwrites the previous record at offset 0. The last values are updated only
                // after the write, so a change is published once.
                accessorViewStatus?.Write(0, ref vs);
                ViewXLast = XMin;
                ViewYLast = YMin;
                ViewScaleLast = Scale;

                System.Diagnostics.Trace.WriteLine($"ViewStatus:{XMin},{YMin},{Scale}");
            }

            // 再进行鼠标状态检查
            double MouseX = 0, MouseY = 0;
            if (editor != null)
            {
                // The mouse coordinates come from the editor, not from this control's pixel
                // position.
                editor.GetMousePos(ref MouseX, ref MouseY);

            }
            if (MouseX != MouseXLast || MouseY != MouseYLast)
            {
                var ms = new DrawerViewStatus
                {
                    WinHandle = this.Handle,
                    MouseX = MouseX,
                    MouseY = MouseY,
                    OperationType = 1//鼠标移动状态
                };
                // The timer that leads here is created in InitEditor after both sections, so this
                // accessor is already set when a tick runs.
                accessorMousePos.Write(0, ref ms);
                MouseXLast = MouseX;
                MouseYLast = MouseY;

                System.Diagnostics.Trace.WriteLine($"MouseStatus:{MouseX},{MouseY}");
            }
        }

        /// <summary>
        /// 清理视图状态空间
        /// </summary>
        private void clearViewStatus()
        {
            // Publishes records with a zero handle and OperationType -1, so readers of either
            // section see that no view is active. Dispose calls this before disposing the
            // accessors.
            if (accessorMousePos != null)
            {
                var ms = new DrawerViewStatus
                {
                    WinHandle = IntPtr.Zero,
                    MouseX = 0,
                    MouseY = 0,
                    OperationType = -1//鼠标移动状态
                };
                accessorMousePos.Write(0, ref ms);
            }

            if (accessorViewStatus != null)
            {
                var vs = new DrawerViewStatus
                {
                    WinHandle = IntPtr.Zero,
                    CoordinateXMin = 0,
                    CoordinateYMax = 0,
                    ScaleX = 0,
                    ScaleY = 0,
                    OperationType = -1//视图状态
                };
                accessorViewStatus?.Write(0, ref vs);
            }
        }

        /// <summary>
        /// 实际打开编辑界面,并赋值绘图缓存
        /// </summary>
        public bool OpenDraw(IntPtr pxy, int type)
        {
            // EditorType is stored first, so later mouse routing and property syncing use the new
            // type. The editor receives the draw pointer, builds the mesh from the configured
            // layers, fits the view, and EditorParameter is refreshed. The method returns true on
            // every path that completes.
            EditorType = type;
            if (editor == null)
                InitEditor();
            editor.Xy = pxy;
            editor.CreateMesh(ContourLayerName, FaultLayerName, PointLayerName, OtherLineLayerName, type);
            editor.ZoomView();
            updateEditorParProperty();

            return true;
        }

        public bool OpenFile() 
        {
            return OpenFile("C:\\temp\\k2.kev");
        }
        public bool OpenFile(string fileName)
        {
            // The file's drawing data is handed to OpenDraw with type 0, so a file opened this way
            // always uses the grid-tool routing.
            GeoSigmaDrawLib.DrawerData data = new GeoSigmaDrawLib.DrawerData();
            data.OpenFile(fileName);
            if(editor==null)
                InitEditor();
            return OpenDraw(data.pXy, 0);
        }
        public void ZoomView()
        {
            // In the clone-stamp modes the view is not re-zoomed, so the circle drawn for sampling
            // stays where the user sees it.
            if (CommandStatus == OperaCommandType.GridCloneStamp || CommandStatus == OperaCommandType.GridCloneStampCircle)
            {
                return;
            }
            editor?.ZoomView();
        }

        /// <summary>
        /// 网格数据回传给编辑器
        /// </summary>
        public bool PushbackData(string contourLayer, List<Int64> destroyPositions, List<Int64> insertedPositions, string layerName, string layerNoName)
        {
            // Returns false without an editor. EditorType is passed on so the push-back matches
            // the type the mesh was opened with.
            if (editor == null)
                return false;

            // IsSaved becomes true only when the push-back succeeds. On failure it keeps its
            // previous value, and the method returns false.
            bool pushed = editor.PushbackData(contourLayer, destroyPositions, insertedPositions, layerName, layerNoName, EditorType);
            if (pushed)
                IsSaved = true;

            updateEditorParProperty();

            return pushed;
        }

        /// <summary>
        /// For grid tools, a press records the start point and opens a command that MouseUp closes
        /// with EndCommand. GridDragShape first calls DragShapeChangeData, before StartCommand.
        /// GridCloneStampCircle is not in this list.
        /// </summary>
        private void UCMeshEditor_MouseDown(object sender, MouseEventArgs e)
        {
            // 空格按下会影响视角拖动，所以只要空格按下就跳过不处理
            if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Space))
                return;

            if (EditorType == 0)
            {
                if ((OperaCommandType.GridDataDown == CommandStatus)
                    || (OperaCommandType.GridDataUp == CommandStatus)
                    || (OperaCommandType.GridDataScribble == CommandStatus)
                    || (OperaCommandType.GridDataSmooth == CommandStatus)
                    || (OperaCommandType.OptimizeMesh == CommandStatus)
                    || (OperaCommandType.GridCloneStamp == CommandStatus)
                    || (OperaCommandType.GridDragShape == CommandStatus))
                {
                    if (OperaCommandType.GridDragShape == CommandStatus)
                        editor?.DragShapeChangeData();
                    // mousePtLast moves during the drag, while mouseDownPt stays fixed for
                    // GridDragShape.
                    mousePtLast = new Point(e.X, e.Y);
                    mouseDownPt = new Point(e.X, e.Y);
                    editor?.StartCommand();
                }
            }

            else if ((OperaCommandType_F.GridBrushSetCircleZ == CommandStatusF) ||
                (OperaCommandType_F.GridFeatherBrushCircle == CommandStatusF) ||
                (OperaCommandType_F.GridBrushSmoothCircle == CommandStatusF) ||
                (OperaCommandType_F.GridBrushEraseCircle == CommandStatusF) ||
                (OperaCommandType_F.GridFaciesMagicWand == CommandStatusF))
            {
                // The facies brushes and the magic wand open a command here. GridGetFaciesZ is
                // absent, so picking opens none.
                mousePtLast = new Point(e.X, e.Y);
                editor?.StartCommand();
            }
        }

        /// <summary>
        /// Grid releases are handled only for the listed tools, which include GridCloneStampCircle.
        /// Other states return before anything is changed.
        /// </summary>
        private void UCMeshEditor_MouseUp(object sender, MouseEventArgs e)
        {
            // 空格按下会影响视角拖动，所以只要空格按下就跳过不处理
            if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Space))
                return;

            if (EditorType == 0)
            {
                if ((OperaCommandType.GridDataDown != CommandStatus)
                    && (OperaCommandType.GridDataUp != CommandStatus)
                    && (OperaCommandType.GridDataScribble != CommandStatus)
                    && (OperaCommandType.GridDataSmooth != CommandStatus)
                    && (OperaCommandType.OptimizeMesh != CommandStatus)
                    && (OperaCommandType.GridCloneStamp != CommandStatus)
                    && (OperaCommandType.GridCloneStampCircle != CommandStatus)
                    && (OperaCommandType.GridDragShape != CommandStatus))
                    return;

                mouseUpPt = new Point(e.X, e.Y);
                if (!IsOperatorMoving)  // 如果判断操作者没有移动，那么就是点击操作，反之就是拖动了
                {
                    // A click applies one operation at the release point; a drag has already
                    // applied its steps in MouseMove. Strength is scaled by 0.01 for stretching
                    // and 0.05 for smoothing, so a Strength of 50 gives 0.5 and 2.5.
                    if (CommandStatus == OperaCommandType.GridDataUp)
                    {
                        editor?.StrechUp(e.X, e.Y, (float)EditorParameter.OperatorRadius,
                            EditorParameter.Strength * 0.01f, EditorParameter.ComputeType, (float)EditorParameter.WellRadius);
                    }
                    else if (CommandStatus == OperaCommandType.GridDataDown)
                    {
                        editor?.StrechDown(e.X, e.Y, (float)EditorParameter.OperatorRadius,
                            EditorParameter.Strength * 0.01f, EditorParameter.ComputeType, (float)EditorParameter.WellRadius);
                    }
                    else if (CommandStatus == OperaCommandType.GridDataSmooth)
                    {
                        editor?.Smooth(e.X, e.Y, (float)EditorParameter.OperatorRadius, EditorParameter.Strength * 0.05f, 
                            EditorParameter.ComputeType, (float)EditorParameter.WellRadius);
                    }
                    else if (CommandStatus == OperaCommandType.GridCloneStampCircle)
                    {
                        // The first click in this mode samples the source area and switches to
                        // GridCloneStamp, so later clicks clone. The return skips the event, the
                        // reset of IsOperatorMoving, EndCommand and the IsSaved change.
                        editor?.GridStampCloneSample(e.X, e.Y, (float)EditorParameter.OperatorRadius);
                        CommandStatus = OperaCommandType.GridCloneStamp;
                        return;
                    }
                    else if (CommandStatus == OperaCommandType.GridCloneStamp)
                    {
                        editor?.GridStampClone(e.X, e.Y, (float)EditorParameter.OperatorRadius);
                    }
                }
                // Every handled grid release that reaches here, click or drag, notifies volume
                // listeners, closes the command and marks the data unsaved.
                if (UpdateVolumeChanged != null)
                    UpdateVolumeChanged(this, EventArgs.Empty);
                IsOperatorMoving = false;
                editor?.EndCommand();
                IsSaved = false;
            }
            else
            {
                // Facies releases are handled for these six tools, including GridGetFaciesZ, which
                // has no press handling.
                if ((OperaCommandType_F.GridGetFaciesZ != CommandStatusF) &&
                    (OperaCommandType_F.GridBrushSetCircleZ != CommandStatusF) &&
                    (OperaCommandType_F.GridFeatherBrushCircle != CommandStatusF) &&
                    (OperaCommandType_F.GridBrushSmoothCircle != CommandStatusF) &&
                    (OperaCommandType_F.GridBrushEraseCircle != CommandStatusF) &&
                    (OperaCommandType_F.GridFaciesMagicWand != CommandStatusF))
                    return;

                // Reads the facies at the click and assigns it through FaciesValueType, which also
                // sends it to the editor and may raise StatusValueChanged. The early return leaves
                // the command state as it was, and MouseDown opened none for this tool.
                if (CommandStatusF == OperaCommandType_F.GridGetFaciesZ)
                {
                    int Facies = 0;
                    if (editor != null)
                        editor.GetFaciesType(e.X, e.Y, ref Facies);

                    FaciesValueType = Facies;
                    return;
                }
                else if (CommandStatusF == OperaCommandType_F.GridBrushSetCircleZ)
                {
                    // Unlike the grid branch, there is no click-versus-drag check here, so the
                    // brush is also applied at the release point after a drag.
                    editor?.BrushSetZInCircle(e.X, e.Y,(float)KedEditorParameter.OperatorRadius, FaciesValueType);
                }
                else if (CommandStatusF == OperaCommandType_F.GridFeatherBrushCircle)
                {
                    // The facies brushes halve the strength, so a Strength of 40 gives 20.
                    editor?.FeatherBrushInCircle(e.X, e.Y, (float)KedEditorParameter.OperatorRadius, (float)KedEditorParameter.Strength * 0.5f);
                }
                else if (CommandStatusF == OperaCommandType_F.GridBrushSmoothCircle)
                {
                    editor?.BrushSmoothZInCircle(e.X, e.Y,(float)KedEditorParameter.OperatorRadius, (float)KedEditorParameter.Strength * 0.5f);
                }
                else if (CommandStatusF == OperaCommandType_F.GridBrushEraseCircle)
                {
                    editor?.BrushEraseInCircle(e.X, e.Y, (float)KedEditorParameter.OperatorRadius);
                }
                else if (CommandStatusF == OperaCommandType_F.GridFaciesMagicWand)
                {
                    // The magic wand acts only on release, using the current FaciesValueType.
                    editor?.FaciesMagicWandSetZ(e.X, e.Y, FaciesValueType);
                }
                IsOperatorMoving = false;
                editor?.EndCommand();
                IsSaved = false;
            }
        }

        /// <summary>
        /// The tool circle is redrawn on every move, with or without a button, so the preview
        /// follows the cursor. Edits are applied only while the left button is held and the cursor
        /// has moved more than 3 pixels on either axis since the last applied step.
        /// </summary>
        private void UCMeshEditor_MouseMove(object sender, MouseEventArgs e)
        {
            if (EditorType == 0)//网格编辑器
            {
                if ((OperaCommandType.GridDataDown != CommandStatus)
                    && (OperaCommandType.GridDataUp != CommandStatus)
                    && (OperaCommandType.GridDataScribble != CommandStatus)
                    && (OperaCommandType.GridDataSmooth != CommandStatus)
                    && (OperaCommandType.OptimizeMesh != CommandStatus)
                    && (OperaCommandType.GridCloneStamp != CommandStatus)
                    && (OperaCommandType.GridCloneStampCircle != CommandStatus)
                    && (OperaCommandType.GridDragShape != CommandStatus))
                    return;

                mousePositionX = e.X;
                mousePositionY = e.Y;
                // The clone-stamp modes draw their own circle; all other grid tools use
                // DrawCircle.
                if ((OperaCommandType.GridCloneStampCircle == CommandStatus) || (OperaCommandType.GridCloneStamp == CommandStatus))
                {
                    editor?.DrawCircleStampClone(e.X, e.Y, (float)EditorParameter.OperatorRadius);
                }
                else
                {
                    editor?.DrawCircle(e.X, e.Y, (float)EditorParameter.OperatorRadius);
                }

                // 空格按下会影响视角拖动，所以只要空格按下就跳过不处理
                if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Space))
                    return;
                if (e.Button != MouseButtons.Left)
                    return;

                Point ptCurrent = new Point(e.X, e.Y);
                // For example, with the last point at (100,100), a move to (103,100) applies
                // nothing, while (104,100) applies a step and becomes the new anchor.
                if ((Math.Abs(ptCurrent.X - mousePtLast.X) > 3) || (Math.Abs(ptCurrent.Y - mousePtLast.Y) > 3))//检测鼠标拖动
                {
                    if (CommandStatus == OperaCommandType.GridDataUp)
                    {
                        editor?.StrechUp(e.X, e.Y, (float)EditorParameter.OperatorRadius,
                            EditorParameter.Strength * 0.01f, EditorParameter.ComputeType, (float)EditorParameter.WellRadius);
                    }
                    else if (CommandStatus == OperaCommandType.GridDataDown)
                    {
                        editor?.StrechDown(e.X, e.Y, (float)EditorParameter.OperatorRadius,
                            EditorParameter.Strength * 0.01f, EditorParameter.ComputeType, (float)EditorParameter.WellRadius);
                    }
                    else if (CommandStatus == OperaCommandType.GridDataScribble)
                    {
                        // Passes the segment from the last applied point to the cursor, so
                        // consecutive steps join into one continuous stroke.
                        editor?.DragAway(mousePtLast.X, mousePtLast.Y, ptCurrent.X, ptCurrent.Y,
                            (float)EditorParameter.OperatorRadius, EditorParameter.Strength * 0.01f, EditorParameter.ComputeType, (float)EditorParameter.WellRadius);
                    }
                    else if (CommandStatus == OperaCommandType.GridDataSmooth)
                    {
                        editor?.Smooth(e.X, e.Y, (float)EditorParameter.OperatorRadius,
                            EditorParameter.Strength * 0.05f, EditorParameter.ComputeType, (float)EditorParameter.WellRadius);
                    }
                    else if (CommandStatus == OperaCommandType.OptimizeMesh)
                    {
                        // Uses OptimizeMeshRadius, set by StartOptimizeMesh, rather than the
                        // editor parameter radius.
                        editor?.OptimizeMesh(mousePtLast.X, mousePtLast.Y, ptCurrent.X, ptCurrent.Y,
                            OptimizeMeshRadius, EditorParameter.Strength * 0.05f);
                    }
                    else if (CommandStatus == OperaCommandType.GridDragShape)
                    {
                        // Each step passes the whole displacement from the press point, with
                        // Strength unscaled, not just the increment since the previous step.
                        mouseUpPt = new Point(e.X, e.Y);
                        editor?.DragShape(mouseDownPt.X, mouseDownPt.Y, mouseUpPt.X, mouseUpPt.Y, (float)EditorParameter.OperatorRadius,
                            EditorParameter.Strength * 1.000f);
                    }

                    // Listeners are notified after every applied drag step, not only at release.
                    if (UpdateVolumeChanged != null)
                        UpdateVolumeChanged(this, EventArgs.Empty);
                    IsOperatorMoving = true;
                    mousePtLast = ptCurrent;
                }
            }
            else
            {
                // Only the four circle brushes react to movement; the magic wand and the facies
                // picker act on release alone.
                if ((OperaCommandType_F.GridBrushSetCircleZ != CommandStatusF) &&
                    (OperaCommandType_F.GridFeatherBrushCircle != CommandStatusF) &&
                    (OperaCommandType_F.GridBrushSmoothCircle != CommandStatusF) &&
                    (OperaCommandType_F.GridBrushEraseCircle != CommandStatusF))
                    return;

                mousePositionX = e.X;
                mousePositionY = e.Y;
                editor?.DrawCircle(e.X, e.Y, (float)KedEditorParameter.OperatorRadius);

                // 空格按下会影响视角拖动，所以只要空格按下就跳过不处理
                if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Space))
                    return;
                if (e.Button != MouseButtons.Left)
                    return;

                Point ptCurrent = new Point(e.X, e.Y);
                if ((Math.Abs(ptCurrent.X - mousePtLast.X) > 3) || (Math.Abs(ptCurrent.Y - mousePtLast.Y) > 3))//检测鼠标拖动
                {
                    if (CommandStatusF == OperaCommandType_F.GridBrushSetCircleZ)
                    {
                        editor?.BrushSetZInCircle(e.X, e.Y, (float)KedEditorParameter.OperatorRadius, FaciesValueType);
                    }
                    else if (CommandStatusF == OperaCommandType_F.GridFeatherBrushCircle)
                    {
                        editor?.FeatherBrushInCircle(e.X, e.Y, (float)KedEditorParameter.OperatorRadius, (float)KedEditorParameter.Strength * 0.5f);
                    }
                    else if (CommandStatusF == OperaCommandType_F.GridBrushSmoothCircle)
                    {
                        editor?.BrushSmoothZInCircle(e.X, e.Y, (float)KedEditorParameter.OperatorRadius, (float)KedEditorParameter.Strength * 0.5f);
                    }
                    else if (CommandStatusF == OperaCommandType_F.GridBrushEraseCircle)
                    {
                        editor?.BrushEraseInCircle(e.X, e.Y, (float)KedEditorParameter.OperatorRadius);
                    }
                    IsOperatorMoving = true;
                    mousePtLast = ptCurrent;
                }
            }
        }

        /// <summary>
        /// In grid mode, wheel handling in the editor is switched off for the clone-stamp modes and
        /// on for everything else. In facies mode the state is left as it was last set.
        /// </summary>
        private void UCMeshEditor_MouseWheel(object sender, MouseEventArgs e)
        {
            if (EditorType == 0)
            {
                if (CommandStatus == OperaCommandType.GridCloneStamp || CommandStatus == OperaCommandType.GridCloneStampCircle)
                {
                    editor?.SetMouseWheelState(false);
                    return;
                }
                editor?.SetMouseWheelState(true);
            }
        }

        #region 编辑器回调函数

        /// <summary>
        /// 设置相关网格属性
        /// </summary>
        public void SetProperty(double isopStep, Int32 markStep, double minIsop, double maxIsop, double zMin, double zMax)
        {
            // Requires an existing editor: this wrapper calls it directly without a null check.
            editor.SetProperty(isopStep, markStep, minIsop, maxIsop, zMin, zMax);
        }

        /// <summary>
        /// 获取相关网格属性
        /// </summary>
        public void GetProperty(ref double isopStep, ref Int32 markStep, ref double minIsop, ref double maxIsop, ref double zMin, ref double zMax)
        {
            // The values are passed by ref, so updateEditorParProperty seeds them with the current
            // parameters and receives the editor's values back.
            editor.GetProperty(ref isopStep, ref markStep, ref minIsop, ref maxIsop, ref zMin, ref zMax);
        }
        
        /// <summary>
        /// 井控数据与网格数据的误差修正
        /// </summary>
        public void WellAdaptiveAdjust(int correctionType, int gridNum, float rad, float range, float factor)
        {
            // Runs the well-control correction as one command; does nothing without an editor.
            editor?.StartCommand();
            editor?.WellAdaptiveAdjust(correctionType, gridNum, rad, range, factor);
            editor?.EndCommand();
        }

        /// <summary>
        /// 网格去噪操作
        /// </summary>
        public void FilterMesh(float throld)
        {
            // The denoising filter runs as one command with the given threshold.
            editor?.StartCommand();
            editor?.FilterMesh(throld);
            editor?.EndCommand();
        }

        #endregion

        /// <summary>
        /// The radius is stored before the tool is selected, because MouseMove reads
        /// OptimizeMeshRadius as soon as the status is OptimizeMesh.
        /// </summary>
        public void StartOptimizeMesh(float radius)
        {
            EnableDrawPolygon(false);
            OptimizeMeshRadius = radius;
            CommandStatus = OperaCommandType.OptimizeMesh;
        }

        /// <summary>
        /// ClearCircle runs whatever the argument is, so CommandStatus is Unknown after this call.
        /// Callers that want a tool assign it afterwards.
        /// </summary>
        public void EnableDrawPolygon(bool enable)
        {
            ClearCircle();
            editor?.EnableDrawPolygon(enable);
            if (enable)
            {
                editor?.ClearCircle();
                CommandStatus = OperaCommandType.Unknown;
            }
        }

        public void ClearCircle()
        {
            editor?.ClearCircle();
            CommandStatus = OperaCommandType.Unknown;
        }

        /// <summary>
        /// 将当前在多边形拖动到正Z方向
        /// </summary>
        public void StretchUpPolygon(bool state)
        {
            // The polygon operations scale Strength by 0.01 and pass state and the well radius
            // through. Each runs as one command and then notifies volume listeners.
            editor?.StartCommand();
            editor?.StretchUpPolygon(EditorParameter.Strength * 0.01f, state, (float)EditorParameter.WellRadius);
            editor?.EndCommand();
            if (UpdateVolumeChanged != null)
                UpdateVolumeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// 将当前在多边形拖动到负Z方向
        /// </summary>
        public void PushDownPolygon(bool state)
        {
            editor?.StartCommand();
            editor?.PushDownPolygon(EditorParameter.Strength * 0.01f, state, (float)EditorParameter.WellRadius);
            editor?.EndCommand();
            if (UpdateVolumeChanged != null)
                UpdateVolumeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// 将当前在多边形平滑处理
        /// </summary>
        public void SmoothPolygon(bool state)
        {
            editor?.StartCommand();
            editor?.SmoothPolygon(EditorParameter.Strength * 0.01f, state, (float)EditorParameter.WellRadius);
            editor?.EndCommand();
            if (UpdateVolumeChanged != null)
                UpdateVolumeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Selects the clone-stamp mode whose first click samples the source area.
        /// </summary>
        public void CloneStampCircle()
        {
            EnableDrawPolygon(false);
            CommandStatus = OperaCommandType.GridCloneStampCircle;
        }

        public void EnablePickMeshZ(bool enable)
        {
            editor?.EnablePickMeshZ(enable);
        }

        public void EnableFillFault(bool enable)
        {
            editor?.EnableFillFault(enable);
        }

        public void SetWellColor(Color color)
        {
            editor?.SetWellColor(color.R, color.G, color.B);
        }

        public void SetWellTxtSize(float size)
        {
            editor?.SetWellTxtSize(size);
        }

        /// <summary>
        /// Forwards the delegate to the editor, and does so only if it exists when this is called.
        /// </summary>
        public void SetMouseMoveEvent(Delegate d)
        {
            editor?.SetMouseMoveEvent(d);
        }


        /// <summary>
        /// Redraws the tool circle at the last recorded cursor position, only for the five listed
        /// brush-style tools.
        /// </summary>
        public void SetDrawCircle()
        {
            if ((OperaCommandType.GridDataDown != CommandStatus)
                    && (OperaCommandType.GridDataUp != CommandStatus)
                    && (OperaCommandType.GridDataScribble != CommandStatus)
                    && (OperaCommandType.GridDataSmooth != CommandStatus)
                    && (OperaCommandType.OptimizeMesh != CommandStatus))
                return;
            editor?.DrawCircle(mousePositionX, mousePositionY, (float)EditorParameter.OperatorRadius);
        }

        /// <summary>
        /// Returns false without an editor; otherwise the editor's result is returned unchanged.
        /// </summary>
        public bool CompileExpressionZ(string expressionString)
        {
            if (editor == null)
                return false;
            return editor.CompileExpressionZ(expressionString);
        }
        /// <summary>
        /// IsSaved is cleared even when the calculation fails; the properties are refreshed only on
        /// success.
        /// </summary>
        public bool CalculateZByExpression(string expressionString)
        {
            if (editor == null)
                return false;
            bool bSucc = editor.CalculateZByExpression(expressionString);
            IsSaved = false;
            if (bSucc)
                updateEditorParProperty();
            return bSucc;
        }
        /// <summary>
        /// Returns 0 when no editor exists, which is indistinguishable from a real Z of 0; GetZMax
        /// does the same.
        /// </summary>
        public double GetZMin()
        {
            if (editor == null)
                return 0;
            return editor.GetZMin();
        }
        public double GetZMax()
        {
            if (editor == null)
                return 0;
            return editor.GetZMax();
        }

        /// <summary>
        /// -1 is returned when no editor exists.
        /// </summary>
        public Int32 GetDecimalNumber()
        {
            if (editor == null)
                return -1;
            return editor.GetDecimalNumber();
        }
        public void SetDecimalNumber(Int32 num)
        {
            if (editor == null)
                return;
            editor.SetDecimalNumber(num);
        }

        public bool GetFaultControlState()
        {
            if (editor == null)
                return false;
            return editor.GetFaultControlState();
        }
        public void SetFaultControlState(bool state)
        {
            if (editor == null)
                return;
            editor.SetFaultControlState(state);
        }

        /// <summary>
        /// Returns false without an editor. Progress is read separately through
        /// GetWellRectificationProgress, which reports 0 without one.
        /// </summary>
        public bool RectificationMeshWellCompute(double deltaz, Int32 correctionType, Int32 gridNum, Int32 type, double factor)
        {
            if (editor == null)
                return false;
            return editor.RectificationMeshWellCompute(deltaz, correctionType, gridNum, type, factor);
        }
        public void MeshWellThreadStop()
        {
            if (editor == null)
                return;
            editor.MeshWellThreadStop();
        }

        public Int32 GetWellRectificationProgress()
        {
            if (editor == null)
                return 0;
            return editor.GetWellRectificationProgress();
        }

        /// <summary>
        /// 获得除当前选中的层位的光标点竖向值列表
        /// </summary>
        /// <returns></returns>
        public PointDataInterop[] GetPointList()
        {
            // Returns an empty array, never null, when there is no editor.
            if (editor == null)
                return new PointDataInterop[0];
            // The shared state only checks for null, so an empty PointLayerName is still passed
            // on. The volume methods below check OtherLineLayerName, the layer they query.
            if (PointLayerName == null)
                return new PointDataInterop[0];
            return editor.GetPointList(PointLayerName);
        }

        /// <summary>
        ///  设置指定层位的数值（用于井数据高程拟合）
        /// </summary>
        /// <returns></returns>
        public void SetWellPointList([In] PointDataInterop[] inArray, int count)
        {
            // A null or empty array is ignored. Otherwise an editor must exist, and count is
            // passed separately from the array length.
            if (inArray == null)
                return;
            if (inArray.Length == 0)
                return;

            editor.SetWellPointList(inArray, count);
        }

        /// <summary>
        /// Runs as one command. IsSaved is cleared whatever the result, and the properties are
        /// refreshed only on success.
        /// </summary>
        public bool FittingCorrectionOperation(string expressionString)
        {
            if (editor == null)
                return false;
            editor?.StartCommand();
            bool bSucc= editor.FittingCorrectionOperation(expressionString);
            editor?.EndCommand();
            IsSaved = false;
            if (bSucc)
                updateEditorParProperty();
            return bSucc;
        }

        /// <summary>
        /// Forwards to FullSmoothIterativeGaussian as one command and marks the data unsaved;
        /// returns early without an editor.
        /// </summary>
        public void FullSmoothGridGaussian(int type, double sigma, int iter, int gridNum)
        {
            if (editor == null)
                return;
            editor?.StartCommand();
            editor.FullSmoothIterativeGaussian(type, sigma, iter, gridNum);
            editor?.EndCommand();
            IsSaved = false;
        }

        /// <summary>
        /// Same pattern as the Gaussian smoothing, with IDW parameters.
        /// </summary>
        public void FullSmoothIDWMesh(int type, double smoothCoefficient, int smoothTimes, int gridNum)
        {
            if (editor == null)
                return;
            editor?.StartCommand();
            editor.FullSmoothIDWMesh(type, smoothCoefficient, smoothTimes, gridNum);
            editor?.EndCommand();
            IsSaved = false;
        }

        /// <summary>
        /// 网格体积统计    
        /// </summary>
        /// <param name="volumeMode">The volume mode.         0-挖填方                    1-正方                    2-负方</param>
        public LineVolumnData[] GetStatisVolumn(int volumeMode)
        {
            // volumeMode follows the summary: 0, 1 or 2. An empty array is returned when there is
            // no editor or OtherLineLayerName is null.
            if (editor == null)
                return new LineVolumnData[0];
            if (OtherLineLayerName == null)
                return new LineVolumnData[0];
            return editor.GetStatisVolumn(OtherLineLayerName, volumeMode);
        }

        /// <summary>
        /// 等值线封闭 体积统计
        /// </summary>
        public LineVolumnData[] GetContourStatisVolumn()
        {
            // Statistics for closed contours are computed over OtherLineLayerName, with
            // FaultLayerName passed alongside.
            if (editor == null)
                return new LineVolumnData[0];
            if (OtherLineLayerName == null)
                return new LineVolumnData[0];
            return editor.GetContourStatisVolumn(OtherLineLayerName, FaultLayerName);
        }

        /// <summary>
        /// 框体拖动
        /// </summary>
        public void DragShape()
        {
            // Selects the drag-shape tool, whose press calls DragShapeChangeData and whose drag
            // always measures from the press point.
            EnableDrawPolygon(false);
            CommandStatus = OperaCommandType.GridDragShape;
        }

        /// <summary>
        /// 三维编辑的效果视图拖动域的体更新
        /// </summary>
        public void OSGUpdateObjectView()
        {
            // The timer is paused, so no tick renders or publishes status during the update. The
            // editor check guarantees InitEditor has run and timerMain exists.
            if (editor == null)
                return;
            timerMain.Stop();
            editor?.StartCommand();
            editor.OSGUpdateObjectView();
            updateEditorParProperty();
            IsSaved = false;
            editor?.EndCommand();
            timerMain.Start();
        }

        /// <summary>
        /// 网格数据发生变化后同步到编辑器属性对象
        /// </summary>
        private void updateEditorParProperty()
        {
            // Works only in grid mode. Each field is seeded with its current value, so whatever
            // GetProperty leaves unchanged is written back as it was. Called after open, undo,
            // redo, push-back, expression or fitting success, and the OSG update.
            if (editor == null)
                return;

            if (EditorType == 0)
            {
                double ContourSpace = EditorParameter.ContourSpace;
                Int32 MarkStep = EditorParameter.MarkStep;
                double ContourMinValue = EditorParameter.ContourMinValue;
                double ContourMaxValue = EditorParameter.ContourMaxValue;
                double ZMin = EditorParameter.ZMin;
                double ZMax = EditorParameter.ZMax;
                GetProperty(ref ContourSpace, ref MarkStep, ref ContourMinValue, ref ContourMaxValue, ref ZMin, ref ZMax);
                EditorParameter.ContourSpace = ContourSpace;
                EditorParameter.MarkStep = MarkStep;
                EditorParameter.ContourMinValue = ContourMinValue;
                EditorParameter.ContourMaxValue = ContourMaxValue;
                EditorParameter.ZMin = ZMin;
                EditorParameter.ZMax = ZMax;
            }
        }

        /// <summary>
        /// Each facies toggle sets its own CommandStatusF when true and Unknown when false. Turning
        /// any one off therefore clears whichever tool is active: BrushSetCircleZ(true) followed by
        /// FeatherBrush(false) leaves Unknown.
        /// </summary>
        public void BrushGetColorState(bool state)
        {
            if (state)
            {
                CommandStatusF = OperaCommandType_F.GridGetFaciesZ;
            }
            else
            {
                CommandStatusF = OperaCommandType_F.Unknown;
            }
        }
        public void BrushSetCircleZ(bool state)
        {
            if (state)
            {
                CommandStatusF = OperaCommandType_F.GridBrushSetCircleZ;
            }
            else
            {
                CommandStatusF = OperaCommandType_F.Unknown;
            }
        }
        public void FeatherBrush(bool state)
        {
            if (state)
            {
                CommandStatusF = OperaCommandType_F.GridFeatherBrushCircle;
            }
            else
            {
                CommandStatusF = OperaCommandType_F.Unknown;
            }
        }
        public void BrushSmoothCircle(bool state)
        {
            if (state)
            {
                CommandStatusF = OperaCommandType_F.GridBrushSmoothCircle;
            }
            else
            {
                CommandStatusF = OperaCommandType_F.Unknown;
            }
        }
        public void BrushEraseCircle(bool state)
        {
            if (state)
            {
                CommandStatusF = OperaCommandType_F.GridBrushEraseCircle;
            }
            else
            {
                CommandStatusF = OperaCommandType_F.Unknown;
            }
        }
        /// <summary>
        /// Also clears the tool circle, since the magic wand is applied by a click and shows no
        /// brush circle.
        /// </summary>
        public void FaciesMagicWand(bool state)
        {
            editor?.ClearCircle();
            if (state)
            {
                CommandStatusF = OperaCommandType_F.GridFaciesMagicWand;
            }
            else
            {
                CommandStatusF = OperaCommandType_F.Unknown;
            }
        }
        /// <summary>
        /// Unlike EnableDrawPolygon, this leaves CommandStatus alone, and resets CommandStatusF
        /// only when enabling.
        /// </summary>
        public void FaciesEnableDrawPolygon(bool enable)
        {
            editor?.EnableDrawPolygon(enable);
            if (enable)
            {
                editor?.ClearCircle();
                CommandStatusF = OperaCommandType_F.Unknown;
            }
        }
        /// <summary>
        /// The lasso fills with the current FaciesValueType as one command; the two smoothing
        /// variants below halve Strength.
        /// </summary>
        public void FaciesPolygonLassoZ()
        {
            editor?.StartCommand();
            editor?.FaciesPolygonLassoZ(FaciesValueType);
            editor?.EndCommand();
        }
        public void FaciesPolygonLassoSmooth()
        {
            editor?.StartCommand();
            editor?.FaciesPolygonLassoSmooth((float)KedEditorParameter.Strength * 0.5f);
            editor?.EndCommand();
        }
        public void FaciesFullImageSmooth()
        {
            editor?.StartCommand();
            editor?.FaciesFullImageSmooth((float)KedEditorParameter.Strength * 0.5f);
            editor?.EndCommand();
        }
        /// <summary>
        /// Without an editor the ref values keep what the caller passed in.
        /// </summary>
        public void GetColorByZ(double z, ref int r, ref int g, ref int b)
        {
            editor?.GetColorByZ(z, ref r, ref g, ref b);
        }
        public void SetColorByZ(double z, int r, int g, int b)
        {
            editor?.SetColorByZ(z, r, g, b);
        }
        /// <summary>
        /// Requires an existing editor; returns the editor's pointer with its element count in
        /// count.
        /// </summary>
        public IntPtr GetFaciesList(ref int count)
        {
            return editor.GetFaciesList(ref count);
        }

        #region vs 窗体释放
        // 关闭当前页面析构
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The timer is stopped and disposed first, so no later tick renders or republishes
            // status after the cleared records are written.
            if (timerMain != null)
            {
                timerMain.Stop();
                timerMain.Enabled = false;
                timerMain.Dispose();
            }
            clearViewStatus();
            // The accessors and maps are disposed after clearViewStatus, so that the named shared
            // sections close with the control. Set to null, a second Dispose skips clearViewStatus.
            accessorMousePos?.Dispose();
            mmfMousePos?.Dispose();
            accessorViewStatus?.Dispose();
            mmfViewStatus?.Dispose();
            accessorMousePos = accessorViewStatus = null;
            mmfMousePos = mmfViewStatus = null;
            // FreeAll releases the editor's resources. Setting editor to null turns the
            // null-guarded wrappers into no-ops after disposal.
            editor?.FreeAll();
            editor = null;

            base.Dispose(disposing);
        }
        #endregion

        #region 组件设计器生成的代码

        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // UCMeshEditor
            // 
            AutoScaleDimensions = new SizeF(12F, 24F);
            AutoScaleMode = AutoScaleMode.Font;
            Margin = new Padding(4);
            Name = "UCMeshEditor";
            Size = new Size(1154, 720);
            Load += UCMeshEditor_Load;
            MouseDown += UCMeshEditor_MouseDown;
            MouseMove += UCMeshEditor_MouseMove;
            MouseUp += UCMeshEditor_MouseUp;
            MouseWheel += UCMeshEditor_MouseWheel;
            ResumeLayout(false);
        }

        #endregion
    }

}
