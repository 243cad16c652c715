/*
 * Lays a grid of small copper shapes (squares, staggered rhombuses or circles) over the board
 * outline's bounding box. It clips that grid to copper regions and adds each resulting piece to
 * the board as a new region. The target regions come either from the selected solid polygons
 * (Command_CopperBalance) or from a temporary rectangle polygon covering the board
 * (Command_CopperBoardBalance). Both paths feed StartBalance, which reads the size, spacing, shape
 * and crop settings held in this view model. Every region it creates carries one fixed union
 * index, and Command_CopperRemoveBalance deletes regions on signal layers by that same index.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using TeldeRen.Helpers;
using static TeldeRen.Helpers.Units;
using ClipperLib;
using PCB;

namespace TeldeRen.ViewModel
{
    /// <summary>
    /// View model behind the balance panel; the size and distance setters accept text in the
    /// current display unit and store board coordinates internally.
    /// </summary>
    public class BalanceViewModel : ViewModelBase
    {
        public PanelViewModel Parent { get; set; }

        /// <summary>
        /// When true, StartBalance drops clipped pieces whose area differs from a full shape, so
        /// only whole shapes are placed.
        /// </summary>
        private bool m_Copbalcrop;

        /// <summary>
        /// Compared as a string in StartBalance: "Square" and "Rhombus" select those shapes, and
        /// any other value draws circles.
        /// </summary>
        private string m_Filltype = "Rhombus";

        /// <summary>
        /// Edge length of each shape (diameter for circles), in internal board coordinates.
        /// </summary>
        private int m_CopbalSize;

        /// <summary>
        /// Gap between neighbouring shapes in internal coordinates; the grid pitch is size plus
        /// this gap.
        /// </summary>
        private int m_Copbaldistance;

        public BalanceViewModel(PanelViewModel panelViewModel)
        {
            // Both size and gap start at 1.5 mm, converted to board coordinates.
            m_CopbalSize = EDP.Utils.MMsToCoord(1.5);
            m_Copbaldistance = EDP.Utils.MMsToCoord(1.5);
            this.Parent = panelViewModel;
        }

        private Unit unit = Unit.mm;
        public Unit Unit
        {
            get { return unit; }
            // Changing the unit only changes how the two stored values are shown, so both text
            // properties are re-raised without altering them.
            set
            {
                if (unit == value) return;
                unit = value;
                RaisePropertyChanged("Copbaldistance");
                RaisePropertyChanged("Copbalwidth");
            }
        }

        public bool Copbalcrop
        {
            get => m_Copbalcrop;
            set
            {
                if (m_Copbalcrop == value) return;
                m_Copbalcrop = value;
                RaisePropertyChanged("Copbalcrop");
            }
        }

        public string Filltype
        {
            get => m_Filltype;
            set { m_Filltype = value; }
        }

        /// <summary>
        /// Reads the gap as text in the current unit, for example "1.5mm" with the default.
        /// </summary>
        public string Copbaldistance
        {
            get => $"{m_Copbaldistance.ToBoardUnit(Unit)}{Unit}";
            set
            {
                // Text that fails to parse leaves the stored gap unchanged.
                if (Helpers.Units.TryParseToInternal(value, Unit, out int v))
                {
                    // Magnitudes below 0.2 mm are raised to 0.2 mm, and the sign is dropped, so
                    // "-0.1" becomes 0.2 mm and "-0.5" becomes 0.5 mm.
                    if (Math.Abs(v) < EDP.Utils.MMsToCoord(0.2)) v = EDP.Utils.MMsToCoord(0.2);
                    m_Copbaldistance = Math.Abs(v);
                }
            }
        }

        public string Copbalwidth
        {
            get => $"{m_CopbalSize.ToBoardUnit(Unit)}{Unit}";
            set
            {
                if (Helpers.Units.TryParseToInternal(value, Unit, out int v))
                {
                    // Same clamp as the gap: at least 0.2 mm and never negative.
                    if (Math.Abs(v) < EDP.Utils.MMsToCoord(0.2)) v = EDP.Utils.MMsToCoord(0.2);
                    m_CopbalSize = Math.Abs(v);
                }
            }
        }

        /// <summary>
        /// Gathers the regions of selected solid polygons on signal layers, removes those polygons
        /// from the board and balances inside their regions.
        /// </summary>
        public void Command_CopperBalance()
        {
            var pcbBoard = GetCurrentBoard();
            if (pcbBoard == null) return;
            pcbBoard.DispatchMessage(null, null, BoardMessageId.CreatePolyShape, null);
            var regions = new List<IPCB_Region>();
            var iterator = pcbBoard.BoardIterator_Create();
            iterator.AddFilter_ObjectSet(new TObjectSet(TObjectId.ePolyObject));
            iterator.AddFilter_LayerSet(PCBConstant.V6SignalLayersSet);

            var pcbObject = iterator.FirstPCBObject();
            while (pcbObject != null)
            {
                if (pcbObject.GetState_ObjectID() == TObjectId.ePolyObject)
                {
                    var poly = pcbObject as IPCB_Polygon;
                    // Only solid, selected polygons qualify; hatched or unselected polygons are
                    // skipped.
                    if (poly.GetState_PolyHatchStyle() == TPolyHatchStyle.ePolySolid && pcbObject.GetState_Selected())
                    {
                        // A solid polygon's copper is held as region primitives in its group,
                        // which are collected here as clip outlines.
                        var groupIterator = poly.GroupIterator_Create();
                        var pcbObjectPW = groupIterator.FirstPCBObject();
                        while (pcbObjectPW != null)
                        {
                            if (pcbObjectPW.GetState_ObjectID() == TObjectId.eRegionObject)
                            {
                                var region = pcbObjectPW as IPCB_Region;
                                regions.Add(region);
                            }

                            pcbObjectPW = groupIterator.NextPCBObject();
                            DXP.Utils.PercentFinish();
                        }

                        pcbBoard.RemovePCBObject(poly);
                    }
                }

                pcbObject = iterator.NextPCBObject();
            }

            pcbBoard.BoardIterator_Destroy(ref iterator);

            StartBalance(pcbBoard, regions);
        }

        /// <summary>
        /// Balances the whole board area on the current layer by building a temporary solid polygon
        /// over the board outline's bounding rectangle.
        /// </summary>
        public void Command_CopperBoardBalance()
        {
            IPCB_ServerInterface pcbServerInterface = GlobalVars.PCBServer;
            if (pcbServerInterface == null)
            {
                DXP.GlobalVars.Client.StartServer("PCB");
                pcbServerInterface = GlobalVars.PCBServer;
            }
            var board = GetCurrentBoard();
            if (board == null) return;
            // PreProcess here is matched by PostProcess after StartBalance, so the polygon
            // creation and region additions fall between the two calls.
            pcbServerInterface.PreProcess();
            board.DispatchMessage(null, null, BoardMessageId.CreatePolyShape, null);
            var regions = new List<IPCB_Region>();
            var layer = board.GetState_CurrentLayerV7();
            pcbServerInterface.PCBGeometricPolygonFactory();
            pcbServerInterface.PCBContourFactory();
            var boardOutline = board.GetState_BoardOutline();
            // Invalidating and then validating the outline refreshes it before its bounding
            // rectangle is read.
            boardOutline.Invalidate();
            boardOutline.Validate();
            var boardRect =boardOutline.BoundingRectangle();
            var poly = (IPCB_Polygon)pcbServerInterface.PCBObjectFactory(TObjectId.ePolyObject,TDimensionKind.eNoDimension,TObjectCreationMode.eCreate_Default);
            poly.SetState_V7Layer(layer);
            poly.SetState_Board(board);
            poly.SetState_PolyHatchStyle(TPolyHatchStyle.ePolySolid);
            poly.SetState_RemoveDead(false);
            poly.SetState_XLocation(boardRect.GetX1());
            poly.SetState_YLocation(boardRect.GetY1());
            // Four corners are declared, and segment 4 repeats segment 0 so the outline closes
            // back at the first corner.
            poly.SetState_PointCount(4);
            var seg1 = new PolySegment{Kind = TPolySegmentType.ePolySegmentLine,Vx = boardRect.GetX1(),Vy = boardRect.GetY1()};
            var seg2 = new PolySegment{Kind = TPolySegmentType.ePolySegmentLine,Vx = boardRect.GetX1(),Vy = boardRect.GetY2()};
            var seg3 = new PolySegment{Kind = TPolySegmentType.ePolySegmentLine,Vx = boardRect.GetX2(),Vy = boardRect.GetY2()};
            var seg4 = new PolySegment { Kind = TPolySegmentType.ePolySegmentLine, Vx = boardRect.GetX2(), Vy = boardRect.GetY1() };
            poly.SetState_Segments(0,seg1);
            poly.SetState_Segments(1,seg2);
            poly.SetState_Segments(2,seg3);
            poly.SetState_Segments(3,seg4);
            poly.SetState_Segments(4,seg1);
            board.AddPCBObject(poly);
            board.DispatchMessage(board,null,BoardMessageId.PCB_PrimitiveAdded,poly);
            // Rebuild pours the polygon, and the regions it yields are what the loop below
            // collects.
            poly.Rebuild();
            var groupIterator = poly.GroupIterator_Create();
            var pcbObjectPW = groupIterator.FirstPCBObject();
            while (pcbObjectPW != null)
            {
                if (pcbObjectPW.GetState_ObjectID() == TObjectId.eRegionObject)
                {
                    var region = pcbObjectPW as IPCB_Region;
                    regions.Add(region);
                }

                pcbObjectPW = groupIterator.NextPCBObject();
                DXP.Utils.PercentFinish();
            }
            // The temporary polygon is removed once its regions have been gathered, and only the
            // balance shapes are added to the board.
            board.RemovePCBObject(poly);
            StartBalance(board, regions);
            pcbServerInterface.PostProcess();
            board.DispatchMessage(null, null, BoardMessageId.EndToChange, null);
            board.DispatchMessage(null, null, BoardMessageId.ObjDBLayerChanged, null);
        }

        /// <summary>
        /// Builds the shape grid once, then intersects it with each region and adds each resulting
        /// piece as a new region tagged with the fixed union index.
        /// </summary>
        private void StartBalance(IPCB_Board pcbBoard, List<IPCB_Region> regions)
        {
            // Nothing happens for a missing board or an empty region list.
            if (pcbBoard == null || regions == null || regions.Count == 0) return;
            IPCB_ServerInterface pcbServerInterface = GlobalVars.PCBServer;
            if (pcbServerInterface == null)
            {
                DXP.GlobalVars.Client.StartServer("PCB");
                pcbServerInterface = GlobalVars.PCBServer;
            }
            var space = m_Copbaldistance;
            var fillsizeX = m_CopbalSize;
            var fillsizeY = m_CopbalSize;
            var boardOutline = pcbBoard.GetState_BoardOutline();
            boardOutline.Invalidate();
            boardOutline.Validate();
            var boardRect = boardOutline.BoundingRectangle();
            int startX = boardRect.GetX1();
            int startY = boardRect.GetY1();
            int endX = boardRect.GetX2();
            int endY = boardRect.GetY2();
            double circleArea = 0;
            var filllist = new List<List<IntPoint>>();
            switch (Filltype)
            {
                case "Square":
                    // Grid origins step by size plus gap; with size 100 and gap 100 the corners
                    // fall at 0, 200, 400 and so on up to the rectangle's far edge.
                    for (var y = startY; y <= endY; y += fillsizeY + space)
                    {
                        for (var x = startX; x <= endX; x += fillsizeX + space)
                        {
                            var list = new List<IntPoint>();
                            list.Add(new IntPoint { X = x, Y = y });
                            list.Add(new IntPoint { X = x, Y = y + fillsizeY });
                            list.Add(new IntPoint { X = x + fillsizeX, Y = y + fillsizeY });
                            list.Add(new IntPoint { X = x + fillsizeX, Y = y });
                            filllist.Add(list);
                        }
                    }

                    break;
                case "Rhombus":
                    for (var y = startY; y <= endY; y += fillsizeY + space)
                    {
                        for (var x = startX; x <= endX; x += fillsizeX + space)
                        {
                            var list = new List<IntPoint>();
                            // With size 100 the rhombus points are (x, y+50), (x+50, y+100),
                            // (x+100, y+50) and (x+50, y), giving an area of size squared over
                            // two.
                            list.Add(new IntPoint { X = x, Y = y + fillsizeY / 2 });
                            list.Add(new IntPoint { X = x + fillsizeX / 2, Y = y + fillsizeY });
                            list.Add(new IntPoint { X = x + fillsizeX, Y = y + fillsizeY / 2 });
                            list.Add(new IntPoint { X = x + fillsizeX / 2, Y = y });
                            filllist.Add(list);
                            // Add Space
                            var listSpace = new List<IntPoint>();
                            foreach (var point in list)
                            {
                                // A second rhombus is offset by half the pitch on both axes (100
                                // for size 100 and gap 100), which fills the gaps in a staggered
                                // pattern.
                                listSpace.Add(new IntPoint{ X = point.X + (fillsizeX+space)/2, Y = point.Y + (fillsizeY+space)/2 });
                            }
                            filllist.Add(listSpace);
                        }
                    }
                    break;
                default:
                    var circle = new List<IntPoint>();
                    // The angle steps 0, 10, …, 350 give 36 points on a circle of radius size/2
                    // centred at the origin.
                    for (int i = 0; i <= 350; i += 10)
                    {
                        var point = TeldeRen.Helpers.PcbHelper.EvaluateCircle(0, 0, fillsizeY/2, i);
                        circle.Add(new IntPoint(point.Item1,point.Item2));
                    }
                    // The polygon's own area is stored so the crop check compares against the
                    // 36-point shape rather than a true circle.
                    circleArea = Clipper.Area(circle);
                    for (var y = startY; y <= endY; y += fillsizeY + space)
                    {
                        for (var x = startX; x <= endX; x += fillsizeX + space)
                        {
                            var list = new List<IntPoint>();
                            foreach (var point in circle)
                            {
                                // Each circle is centred on its grid point, unlike squares and
                                // rhombuses, which start at it.
                                list.Add(new IntPoint{X = point.X + x , Y = point.Y + y});
                            }
                            filllist.Add(list);
                        }
                    }
                    break;
            }
            
            pcbBoard.DispatchMessage(null, null, BoardMessageId.CreatePolyShape, null);
            var uniqueUnion = GetUniqueUnion();
            int regionCount = 0;
            // First pass: intersects the grid with each region's outer contour only, to count
            // pieces for the progress bar total.
            foreach (var item in regions)
            {
                var clipperTemp = new Clipper();
                clipperTemp.AddPaths(filllist, PolyType.ptSubject, true);
                var contourTemp = item.GetMainContour();
                var clipTemp = new List<IntPoint>();
                for (var j = 0; j < contourTemp.GetState_Count(); j++)
                    clipTemp.Add(new IntPoint(contourTemp.GetState_PointX(j), contourTemp.GetState_PointY(j)));
                clipperTemp.AddPath(clipTemp, PolyType.ptClip, true);
                var polyTemp = new PolyTree();
                clipperTemp.Execute(ClipType.ctIntersection, polyTemp, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);
                var pathsTemp = Clipper.PolyTreeToPaths(polyTemp);
                regionCount += pathsTemp.Count;
            }
            DXP.Utils.PercentInit("Balancing polygon",regionCount);
            // Second pass does the real clipping, this time with the region's holes included.
            foreach (var item in regions)
            {
                var polyContour = item.GetMainContour();
                var clipper = new Clipper();
                clipper.AddPaths(filllist, PolyType.ptSubject, true);
                var poly = new PolyTree();
                var tempList = new List<List<IntPoint>>();
                var subList = new List<IntPoint>();
                for (var j = 0; j < polyContour.GetState_Count(); j++)
                {
                    var point = new IntPoint();
                    point.X = polyContour.GetState_PointX(j);
                    point.Y = polyContour.GetState_PointY(j);
                    subList.Add(point);
                }
                tempList.Add(subList);
                for (var i = 0; i < item.GetHoleCount(); i++)
                {
                    var subList2 = new List<IntPoint>();
                    for (var j = 0; j < item.GetHole(i).GetState_Count(); j++)
                    {
                        var point = new IntPoint();
                        point.X = item.GetHole(i).GetState_PointX(j);
                        point.Y = item.GetHole(i).GetState_PointY(j);
                        subList2.Add(point);
                    }
                    tempList.Add(subList2);
                }
                // The outer contour and its holes go in as clip paths, and even-odd filling treats
                // the hole areas as outside, so shapes there are cut away.
                clipper.AddPaths(tempList, PolyType.ptClip, true);
                clipper.Execute(ClipType.ctIntersection, poly, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);
                // Top-level PolyTree children are outer pieces, and their own children are holes
                // inside those pieces.
                var paths = poly.Childs;
                foreach (var pathSegment in paths)
                {
                    var region =
                        (IPCB_Region)
                        pcbServerInterface.PCBObjectFactory(TObjectId.eRegionObject,
                            TDimensionKind.eNoDimension,
                            TObjectCreationMode.eCreate_Default);
                    region.SetState_V7Layer(item.GetState_V7Layer());
                    region.SetState_UnionIndex(uniqueUnion);
                    pcbServerInterface.PCBContourUtilities();
                    var geometric = pcbServerInterface.PCBGeometricPolygonFactory();
                    var pcbContour = pcbServerInterface.PCBContourFactory();
                    foreach (var point in pathSegment.Contour)
                    {
                        pcbContour.AddPoint((int)point.X, (int)point.Y);
                    }   
                    if (paths.Count > 0)
                    {
                        DXP.Utils.PercentUpdate();

                    }

                    var valid = true;
                    if (Copbalcrop)
                    {
                        var area = pcbContour.GetState_Area();
                        // Hole areas are subtracted so the net copper area of the piece is
                        // compared.
                        foreach (var hole in pathSegment.Childs) area -= Math.Abs(Clipper.Area(hole.Contour));
                        double maxArea = (double)fillsizeX*fillsizeY;
                        // Expected full-shape areas: size squared for squares, half of that for
                        // rhombuses, and the stored circle area when Filltype is "Round".
                        if(Filltype == "Rhombus") maxArea = maxArea/2;
                        if(Filltype == "Round") maxArea = circleArea;
                        // A piece whose area differs from the expected one by more than 10000
                        // square coordinate units is treated as cut by the region edge and
                        // skipped.
                        if(Math.Abs(area - maxArea) > 10000) valid = false;
                    }

                    if (valid)
                    {
                        geometric.AddContour(pcbContour);
                        foreach (var hole in pathSegment.Childs)
                        {
                            var holeContour = pcbServerInterface.PCBContourFactory();
                            foreach (var point in hole.Contour) holeContour.AddPoint((int)point.X, (int)point.Y);
                            // Each hole is subtracted from the geometric polygon in place, since
                            // it is both the source and the result of the difference.
                            pcbServerInterface.PCBContourUtilities().ClipSetContour(TSetOperation.ePolygonSet_Difference, geometric, holeContour, geometric);
                        }
                        region.SetGeometricPolygon(geometric);
                        region.GraphicallyInvalidate();
                        pcbBoard.AddPCBObject(region);
                        pcbBoard.DispatchMessage(pcbBoard, null, BoardMessageId.PCB_PrimitiveAdded, region);
                    }
                }
            }
            DXP.Utils.PercentFinish();
            pcbBoard.DispatchMessage(null, null, BoardMessageId.EndToChange, null);
            pcbBoard.DispatchMessage(null, null, BoardMessageId.ObjDBLayerChanged, null);
        }

        /// <summary>
        /// Deletes every region on a signal layer whose union index matches the one StartBalance
        /// assigns, removing previously placed balance shapes.
        /// </summary>
        public void Command_CopperRemoveBalance()
        {
            var pcbBoard = GetCurrentBoard();
            if (pcbBoard == null) return;
            pcbBoard.DispatchMessage(null, null, BoardMessageId.CreatePolyShape, null);
            var iterator = pcbBoard.BoardIterator_Create();
            iterator.AddFilter_ObjectSet(new TObjectSet(TObjectId.eRegionObject));
            iterator.AddFilter_LayerSet(PCBConstant.V6SignalLayersSet);

            var pcbObject = iterator.FirstPCBObject();
            while (pcbObject != null)
            {
                if (pcbObject.GetState_ObjectID() == TObjectId.eRegionObject && (pcbObject as IPCB_Region).GetState_UnionIndex() == GetUniqueUnion())
                {
                    pcbBoard.RemovePCBObject(pcbObject);
                }

                pcbObject = iterator.NextPCBObject();
            }

            pcbBoard.BoardIterator_Destroy(ref iterator);

            pcbBoard.DispatchMessage(null, null, BoardMessageId.EndToChange, null);
            pcbBoard.DispatchMessage(null, null, BoardMessageId.ObjDBLayerChanged, null);
        }

        /// <summary>
        /// Starts the PCB server if it is not running, and returns null when it is still
        /// unavailable or has no current board.
        /// </summary>
        private static IPCB_Board GetCurrentBoard()
        {
            var pcbServer = GlobalVars.PCBServer;
            if (pcbServer == null)
            {
                DXP.GlobalVars.Client.StartServer("PCB");
                pcbServer = GlobalVars.PCBServer;
            }

            if (pcbServer == null) return null;
            return pcbServer.GetCurrentPCBBoard();
        }

        /// <summary>
        /// Fixed tag shared by creation and removal; both must use the same value for removal to
        /// find placed shapes.
        /// </summary>
        private int GetUniqueUnion()
        {
            return 234892359;
        }

        /// <summary>
        /// Message ids passed to the board's DispatchMessage around object creation, addition and
        /// removal.
        /// </summary>
        private static class BoardMessageId
        {
            public const ushort PCB_PrimitiveAdded = 2;
            public const ushort CreatePolyShape = 7;
            public const ushort EndToChange = 8;
            public const ushort ObjDBLayerChanged = 10;
        }
    }
}
