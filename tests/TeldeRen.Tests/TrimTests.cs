/*
 * Tests TrimViewModel's trimming of overlay objects against openings on a mock board. The
 * constructor installs fresh Altium globals and a 10 mm square outline. Each test adds pads, vias,
 * tracks, fills or texts, runs the top and bottom passes as the command does, and then measures
 * the overlay regions left behind. Overlap intersects a test rectangle with those regions, so an
 * area of zero shows an opening was cut there. Tests flip TrimHoleSize or TrimNeck between passes
 * on the same board.
 */
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using PCB;
using TeldeRen.ViewModel;
using Xunit;
using static EDP.Utils;

namespace TeldeRen.Tests
{
    [Collection("Altium globals")]
    public class TrimTests
    {
        private readonly IPCB_Board board = new IPCB_Board { FileName = "/tmp/board.PcbDoc" };
        private readonly TrimViewModel trim = new TrimViewModel(null);

        public TrimTests()
        {
            DXP.GlobalVars.Client = new DXP.IClient();
            DXP.GlobalVars.DXPWorkSpace = new DXP.IDXPWorkSpace();
            PCB.GlobalVars.PCBServer = new IPCB_ServerInterface(DXP.GlobalVars.Client) { Board = board };
            board.BoardOutline.PointCount = 4;
            // Corners at (0,0), (0,10), (10,10) and (10,0) mm; PointCount is set to match the four
            // segments.
            board.BoardOutline.Segments = new[] { (0, 0), (0, 10), (10, 10), (10, 0) }
                .Select(p => new PolySegment { Vx = MMsToCoord(p.Item1), Vy = MMsToCoord(p.Item2) }).ToList();
        }

        // As RunTrim runs it, without the WPF cursor.
        private List<DXP.Message> RunTrim()
        {
            var messages = DXP.GlobalVars.DXPWorkSpace.DM_MessagesManager();
            // Earlier overlap reports are cleared first, so the returned list holds only this
            // run's messages.
            messages.ClearMessagesOfClass("TextOverlap");
            // Top copper is trimmed against the top overlay, then bottom against bottom.
            trim.InternalCommand_Trim(TV6_Layer.eTopLayer, TV6_Layer.eTopOverlay);
            trim.InternalCommand_Trim(TV6_Layer.eBottomLayer, TV6_Layer.eBottomOverlay);
            return messages.Messages;
        }

        private T Add<T>(T primitive) where T : IPCB_Primitive
        {
            board.AddPCBObject(primitive);
            return primitive;
        }

        private List<IPCB_Region> Regions(TV6_Layer layer) => board.Objects.OfType<IPCB_Region>().Where(r => r.Layer == layer).ToList();

        /// <summary>
        /// The main contour comes first, then each hole, as IntPoint lists; read even-odd, the
        /// holes cut out of the main contour.
        /// </summary>
        private static List<List<IntPoint>> Paths(IPCB_Region region) =>
            new[] { region.GetMainContour() }.Concat(Enumerable.Range(0, region.GetHoleCount()).Select(region.GetHole))
                .Select(c => Enumerable.Range(0, c.GetState_Count()).Select(i => new IntPoint(c.GetState_PointX(i), c.GetState_PointY(i))).ToList()).ToList();

        private static double Overlap(IEnumerable<IPCB_Region> regions, long x1, long y1, long x2, long y2)
        {
            var clipper = new Clipper();
            clipper.AddPaths(regions.SelectMany(Paths).ToList(), PolyType.ptSubject, true);
            clipper.AddPath(new List<IntPoint> { new IntPoint(x1, y1), new IntPoint(x2, y1), new IntPoint(x2, y2), new IntPoint(x1, y2) }, PolyType.ptClip, true);
            var result = new List<List<IntPoint>>();
            // Even-odd fill on both sides lets hole contours subtract. Area's sign follows the
            // path's winding, so absolute values are summed.
            clipper.Execute(ClipType.ctIntersection, result, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);
            return result.Sum(p => System.Math.Abs(Clipper.Area(p)));
        }

        [Fact]
        public void TrimCutsOverlayOutOfPadOpeningsAndReportsOverlappingTexts()
        {
            Add(new IPCB_Pad { Layer = TV6_Layer.eTopLayer, XLocation = MMsToCoord(5), YLocation = MMsToCoord(5), TopXSize = MMsToCoord(1.5), TopYSize = MMsToCoord(1.5), SolderMaskExpansion = MMsToCoord(0.1) });
            var track = Add(new IPCB_Track { Layer = TV6_Layer.eTopOverlay, X1 = MMsToCoord(2), Y1 = MMsToCoord(5), X2 = MMsToCoord(8), Y2 = MMsToCoord(5), Width = MMsToCoord(0.2) });
            var text = Add(new IPCB_Text { Layer = TV6_Layer.eTopOverlay, Text = "R1", XLocation = MMsToCoord(4.5), YLocation = MMsToCoord(4.5), Size = MMsToCoord(1) });

            var messages = RunTrim();

            // The pad's opening splits the track, which is replaced by two regions, one on each
            // side.
            Assert.DoesNotContain(track, board.Objects);
            var regions = Regions(TV6_Layer.eTopOverlay);
            Assert.Equal(2, regions.Count);
            // Half the 1.5 mm pad is 0.75 mm, plus 0.15 trim expansion and 0.1 mask expansion,
            // giving 1.0 mm. One coordinate unit less keeps the test square inside the opening.
            long open = MMsToCoord(0.75 + 0.15 + 0.1) - 1;
            Assert.Equal(0, Overlap(regions, MMsToCoord(5) - open, MMsToCoord(5) - open, MMsToCoord(5) + open, MMsToCoord(5) + open));
            // The left piece should run from 2 mm to the opening edge at 4 mm, so 1.9 by 0.2 mm;
            // 1% is allowed for.
            Assert.True(Overlap(regions, MMsToCoord(2), MMsToCoord(4.9), MMsToCoord(3.9), MMsToCoord(5.1)) > 0.99 * MMsToCoord(1.9) * (double)MMsToCoord(0.2));
            // Text is not cut. It is reported once, with a callback that selects it at its
            // location.
            Assert.Contains(text, board.Objects);
            var message = Assert.Single(messages);
            Assert.Equal("TextOverlap", message.Class);
            Assert.Equal("TeldeRen:SelectPCBText", message.CallBackProcess);
            Assert.Equal($"X={text.XLocation}|Y={text.YLocation}", message.CallBackParameters);
        }

        [Fact]
        public void TentedHolesBelowMinimumOpenNothingWhileTrimHoleSizeIsOn()
        {
            // Via and pad holes are tented on top. With TrimHoleSize at its initial value the
            // track stays whole, so neither hole opens the overlay.
            Add(new IPCB_Via { XLocation = MMsToCoord(3), YLocation = MMsToCoord(5), Size = MMsToCoord(0.4), HoleSize = MMsToCoord(0.15), IsTenting_Top = true });
            Add(new IPCB_Pad { Layer = TV6_Layer.eMultiLayer, XLocation = MMsToCoord(7), YLocation = MMsToCoord(5), TopXSize = MMsToCoord(1), TopYSize = MMsToCoord(1), HoleSize = MMsToCoord(0.1), IsTenting_Top = true });
            var track = Add(new IPCB_Track { Layer = TV6_Layer.eTopOverlay, X1 = MMsToCoord(2), Y1 = MMsToCoord(5), X2 = MMsToCoord(8), Y2 = MMsToCoord(5), Width = MMsToCoord(0.2) });

            RunTrim();
            Assert.Contains(track, board.Objects);

            trim.TrimHoleSize = false;
            RunTrim();
            // With TrimHoleSize off, both holes cut the track, leaving three pieces.
            Assert.DoesNotContain(track, board.Objects);
            var regions = Regions(TV6_Layer.eTopOverlay);
            Assert.Equal(3, regions.Count);
            // squares inside the round openings: hole radius grown by the trim expansion
            long via = MMsToCoord((0.075 + 0.15) * 0.7), pad = MMsToCoord((0.05 + 0.15) * 0.7);
            // 0.7 is under 1/√2, so each square's corners stay inside the circle. For the via,
            // 0.075 + 0.15 = 0.225 mm radius gives a 0.1575 mm half side.
            Assert.Equal(0, Overlap(regions, MMsToCoord(3) - via, MMsToCoord(5) - via, MMsToCoord(3) + via, MMsToCoord(5) + via));
            Assert.Equal(0, Overlap(regions, MMsToCoord(7) - pad, MMsToCoord(5) - pad, MMsToCoord(7) + pad, MMsToCoord(5) + pad));
        }

        [Fact]
        public void TrimNeckRemovesNecksThinnerThanNeckWidth()
        {
            // the pad's opening leaves a 0.15 mm neck of the fill below it
            Add(new IPCB_Pad { Layer = TV6_Layer.eTopLayer, XLocation = MMsToCoord(3), YLocation = MMsToCoord(5.1), TopXSize = MMsToCoord(1.4), TopYSize = MMsToCoord(1.4), SolderMaskExpansion = MMsToCoord(0.1) });
            // The pad's bottom edge is 5.1 - 0.7 = 4.4 mm. The mask and trim expansions lower the
            // opening to 4.15 mm, leaving 0.15 mm above the fill's 4 mm edge.
            var fill = Add(new IPCB_Fill { Layer = TV6_Layer.eTopOverlay, X1Location = MMsToCoord(1), Y1Location = MMsToCoord(4), X2Location = MMsToCoord(5), Y2Location = MMsToCoord(6) });

            RunTrim();
            // With TrimNeck off, the thin neck stays, so the fill remains one region around the
            // opening.
            Assert.Single(Regions(TV6_Layer.eTopOverlay));

            board.RemovePCBObject(Regions(TV6_Layer.eTopOverlay)[0]);
            // The trimmed region is swapped back for the original fill, so the second pass starts
            // from the same shape.
            board.AddPCBObject(fill);
            trim.TrimNeck = true;
            RunTrim();
            var regions = Regions(TV6_Layer.eTopOverlay);
            Assert.Equal(2, regions.Count);
            // The neck between y 4 and 4.15 mm under the opening must now be empty, splitting the
            // fill in two.
            Assert.Equal(0, Overlap(regions, MMsToCoord(2.2), MMsToCoord(4), MMsToCoord(3.8), MMsToCoord(4.2)));
        }
    }
}
