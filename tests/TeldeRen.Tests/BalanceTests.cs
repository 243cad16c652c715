using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;
using PCB;
using TeldeRen.ViewModel;
using Xunit;

namespace TeldeRen.Tests
{
    /// <summary>
    /// xUnit does not run tests in one named collection in parallel, which matters here because
    /// NewBoard overwrites static globals that other classes in that collection also set.
    /// </summary>
    [Collection("Altium globals")]
    public class BalanceTests
    {
        /// <summary>
        /// Pieces recognizes balance copper by this union index, and the remove test expects
        /// exactly the regions that carry it to go.
        /// </summary>
        private const int BalanceUnion = 234892359;

        private IPCB_Board board;
        private IPCB_Polygon selected, unselected;
        private IPCB_Region poured;

        public BalanceTests()
        {
            NewBoard();
        }

        [Fact]
        public void CopperBalanceFillsTheSelectedPolygonsPouredRegionAroundItsHoles()
        {
            // Nothing is passed in, so the command can only reach the board through the globals
            // that NewBoard set.
            new BalanceViewModel(null).Command_CopperBalance();

            var pieces = Pieces();
            Assert.NotEmpty(pieces);
            Assert.All(pieces, p => Assert.Equal(TV6_Layer.eTopLayer, p.GetState_Layer()));
            // The difference of a piece minus the pour is empty only if the piece lies wholly
            // inside the pour. With EvenOdd this also keeps it out of both holes, since they are
            // part of the pour's paths.
            Assert.All(pieces, p => Assert.Empty(Clipper.Difference(Paths(p), Paths(poured), FillRule.EvenOdd)));
            // Rhombi of 1.5 mm, two in each 3 mm cell, cover a quarter of the poured area.
            Assert.InRange(pieces.Sum(p => Area(Paths(p))) / Area(Paths(poured)), 0.2, 0.3);
            // After filling, the selected polygon itself is gone from the top-level objects while
            // the unselected one stays.
            Assert.DoesNotContain(selected, board.Objects);
            Assert.Contains(unselected, board.Objects);
        }

        [Fact]
        public void CopperBoardBalanceFillsTheBoardOutlineOnTheCurrentLayer()
        {
            // The board command takes its layer from CurrentLayer, not from a polygon; bottom is
            // chosen so the pieces can't pass merely by matching the top-layer pour.
            board.CurrentLayer = TV6_Layer.eBottomLayer;
            new BalanceViewModel(null).Command_CopperBoardBalance();

            var pieces = Pieces();
            var outline = Outline(0, 0, 50, 50);
            Assert.All(pieces, p => Assert.Equal(TV6_Layer.eBottomLayer, p.GetState_Layer()));
            Assert.All(pieces, p => Assert.Empty(Clipper.Difference(Paths(p), outline, FillRule.EvenOdd)));
            Assert.InRange(pieces.Sum(p => Area(Paths(p))) / Area(outline), 0.2, 0.3);
            // Sequence equality also checks order: apart from the new pieces, only the two
            // polygons remain, so this command removes neither.
            Assert.Equal(new IPCB_Primitive[] { selected, unselected }, board.Objects.Where(o => !pieces.Contains(o)));
        }

        [Fact]
        public void CopperRemoveBalanceRemovesOnlyTheRegionsWithTheBalanceUnionIndex()
        {
            var top = new IPCB_Region { Layer = TV6_Layer.eTopLayer, UnionIndex = BalanceUnion };
            var bottom = new IPCB_Region { Layer = TV6_Layer.eBottomLayer, UnionIndex = BalanceUnion };
            // A region on the balance layer but with another union index, which must survive.
            var other = new IPCB_Region { Layer = TV6_Layer.eTopLayer, UnionIndex = 7 };
            board.AddPCBObject(top);
            board.AddPCBObject(bottom);
            board.AddPCBObject(other);

            new BalanceViewModel(null).Command_CopperRemoveBalance();

            // Both tagged regions go regardless of layer, and the survivors keep their original
            // order.
            Assert.Equal(new IPCB_Primitive[] { selected, unselected, other }, board.Objects);
            // The pour sits inside the selected polygon and has the default union index, so it
            // must stay; only AllObjects reaches it.
            Assert.Contains(poured, board.AllObjects());
        }

        [Fact]
        public void CopbalcropKeepsOnlyTheWholeShapesOfEachFillType()
        {
            foreach (var filltype in new[] { "Square", "Rhombus", "Round" })
            {
                new BalanceViewModel(null) { Filltype = filltype }.Command_CopperBalance();
                var all = Pieces().Select(p => Area(Paths(p))).ToList();
                // A fresh board is needed before the cropped run because the first run has already
                // changed this one (it added pieces and took the selected polygon off).
                NewBoard();
                new BalanceViewModel(null) { Filltype = filltype, Copbalcrop = true }.Command_CopperBalance();
                var whole = Pieces().Select(p => Area(Paths(p))).ToList();
                NewBoard();

                // The largest piece is taken as the area of one whole shape.
                var shape = all.Max();
                // Without cropping, some pieces are cut by the pour's edges or holes to under 99%
                // of a whole shape.
                Assert.Contains(all, a => a < shape * 0.99);
                Assert.All(whole, a => Assert.Equal(shape, a, 1e-6 * shape));
                // Cropping keeps exactly the pieces that were whole before. The shape with the
                // 21.55..21.95 mm hole falls below 99% and is dropped too.
                Assert.Equal(all.Count(a => a > shape * 0.99), whole.Count);
            }
        }

        // A 50 mm board; a selected solid polygon poured 2.5..27.5 mm with holes 10..20 mm and,
        // inside one square or rhombus, 21.55..21.95 mm; an unselected one 32..48 mm.
        private void NewBoard()
        {
            board = new IPCB_Board();
            // Fresh globals, so pieces or selections from an earlier test or run can't leak in.
            DXP.GlobalVars.Client = new DXP.IClient();
            DXP.GlobalVars.DXPWorkSpace = new DXP.IDXPWorkSpace();
            var server = GlobalVars.PCBServer = new IPCB_ServerInterface(DXP.GlobalVars.Client) { Board = board };
            SetShape(board.BoardOutline, 0, 0, 50, 50);

            selected = new IPCB_Polygon { PolyHatchStyle = TPolyHatchStyle.ePolySolid, Layer = TV6_Layer.eTopLayer, Selected = true };
            board.AddPCBObject(selected);
            var polygon = server.PCBGeometricPolygonFactory();
            polygon.AddContour(Contour(2.5, 2.5, 27.5, 27.5));
            // Input and output are the same polygon, so each call cuts a hole into it in place.
            server.PCBContourUtilities().ClipSetContour(TSetOperation.ePolygonSet_Difference, polygon, Contour(10, 10, 20, 20), polygon);
            server.PCBContourUtilities().ClipSetContour(TSetOperation.ePolygonSet_Difference, polygon, Contour(21.55, 21.55, 21.95, 21.95), polygon);
            poured = new IPCB_Region { Layer = TV6_Layer.eTopLayer };
            poured.SetGeometricPolygon(polygon);
            // The pour is added as the polygon's child, not to the board, so it never appears in
            // board.Objects.
            selected.AddPCBObject(poured);

            unselected = new IPCB_Polygon { PolyHatchStyle = TPolyHatchStyle.ePolySolid, Layer = TV6_Layer.eTopLayer };
            SetShape(unselected, 32, 32, 48, 48);
            board.AddPCBObject(unselected);
            unselected.Rebuild();
        }

        private List<IPCB_Region> Pieces()
        {
            // AllObjects is used so that pieces nested inside polygons are found as well.
            return board.AllObjects().OfType<IPCB_Region>().Where(r => r.GetState_UnionIndex() == BalanceUnion).ToList();
        }

        private static int Mm(double mm) => EDP.Utils.MMsToCoord(mm);

        private static void SetShape(IPCB_Polygon polygon, double x1, double y1, double x2, double y2)
        {
            // Corners run counter-clockwise from (x1, y1); for example 0, 0, 50, 50 gives (0,0),
            // (50,0), (50,50), (0,50) mm.
            var corners = new[] { (x1, y1), (x2, y1), (x2, y2), (x1, y2) };
            for (var i = 0; i < 4; i++)
            {
                polygon.SetState_Segments(i, new PolySegment { Vx = Mm(corners[i].Item1), Vy = Mm(corners[i].Item2) });
            }

            polygon.SetState_PointCount(4);
        }

        private static IPCB_Contour Contour(double x1, double y1, double x2, double y2)
        {
            var contour = new IPCB_Contour();
            foreach (var p in Outline(x1, y1, x2, y2)[0])
            {
                // Outline holds values from Mm, which returns int, so casting back to int for
                // AddPoint loses nothing.
                contour.AddPoint((int)p.X, (int)p.Y);
            }

            return contour;
        }

        private static Paths64 Outline(double x1, double y1, double x2, double y2)
        {
            // A single closed path in board coordinates, used both to build contours and as the
            // expected board outline.
            return new Paths64 { Clipper.MakePath(new long[] { Mm(x1), Mm(y1), Mm(x2), Mm(y1), Mm(x2), Mm(y2), Mm(x1), Mm(y2) }) };
        }

        // The region's main contour and holes, read as the plug-in reads them.
        private static Paths64 Paths(IPCB_Region region)
        {
            // The main contour comes first, then holes 0 to GetHoleCount() − 1.
            var contours = new[] { region.GetMainContour() }.Concat(Enumerable.Range(0, region.GetHoleCount()).Select(region.GetHole));
            return new Paths64(contours.Select(c => new Path64(Enumerable.Range(0, c.GetState_Count()).Select(i => new Point64(c.GetState_PointX(i), c.GetState_PointY(i))))));
        }

        /// <summary>
        /// The union with EvenOdd makes the holes subtract. The absolute value removes the sign
        /// that Clipper gives to the path's orientation; for example, a 50 mm square gives Mm(50)².
        /// </summary>
        private static double Area(Paths64 paths) => Math.Abs(Clipper.Area(Clipper.Union(paths, FillRule.EvenOdd)));
    }
}
