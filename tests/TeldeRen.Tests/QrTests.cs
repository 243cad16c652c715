/*
 * Tests QrViewModel.Insert against mock Altium globals. Each run installs a fresh client,
 * workspace and PCB server whose pick point is stubbed, gives the view model a ZXing-encoded cell
 * matrix, and reads back the board. The expected squares are built from the same matrix at the
 * pick point. They are compared with the placed regions by corner, by area and by an empty XOR.
 * The "Altium globals" collection stops xUnit from running these tests in parallel with others
 * that set the same statics.
 */
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;
using PCB;
using TeldeRen.ViewModel;
using ZXing;
using Xunit;

namespace TeldeRen.Tests
{
    [Collection("Altium globals")]
    public class QrTests
    {
        /// <summary>
        /// The point the stubbed server returns when Insert asks the user where to place the code,
        /// in internal coordinates.
        /// </summary>
        private const int PickX = 5000000, PickY = 3000000;

        // The code's cells as QrControl's BitArray2DRenderer gives them (1 = dark, rows from the bottom up,
        // margin kept as with Invert on); that renderer's class sits in the WPF control, which Mono cannot load.
        private static int[,] Encode(string text)
        {
            // Zero width and height let ZXing return the code at its own size, one matrix cell per
            // module, plus the one-module quiet zone set by MARGIN.
            var matrix = new MultiFormatWriter().encode(text, BarcodeFormat.QR_CODE, 0, 0, new Dictionary<EncodeHintType, object> { { EncodeHintType.MARGIN, 1 } });
            var bits = new int[matrix.Width, matrix.Height];
            for (var j = 0; j < matrix.Height; j++)
                for (var i = 0; i < matrix.Width; i++)
                    bits[i, j] = matrix[i, matrix.Height - 1 - j] ? 1 : 0;
            return bits;
        }

        /// <summary>
        /// Installs fresh globals, and a null pick stands for a cancelled placement. It then sets
        /// the text and cells and runs Insert. The place command must be launched in both cases.
        /// </summary>
        private static IPCB_Board Insert(QrViewModel vm, int? pickX, int? pickY)
        {
            var client = new DXP.IClient();
            // The server below is built on this same client, so its Launched list records the
            // commands Insert sends.
            DXP.GlobalVars.Client = client;
            DXP.GlobalVars.DXPWorkSpace = new DXP.IDXPWorkSpace();
            GlobalVars.PCBServer = new IPCB_ServerInterface(client) { Board = new IPCB_Board(), PickX = pickX, PickY = pickY };
            vm.Text = "TeldeRen";
            vm.bitarray2D = Encode(vm.Text);
            vm.Insert();
            Assert.Contains("PCB:PlaceComponent RepositionSelected=True", client.Launched);
            return GlobalVars.PCBServer.Board;
        }

        // The area every region covers, each region's contours read even-odd.
        private static Paths64 Covered(IEnumerable<IPCB_Region> regions)
        {
            // Every contour of every region becomes one Point64 path, and all of them are unioned
            // together.
            var paths = new Paths64(regions.SelectMany(r => Enumerable.Range(0, r.Polygon.GetState_Count()).Select(k => r.Polygon.GetState_Contour(k)))
                .Select(c => new Path64(Enumerable.Range(0, c.GetState_Count()).Select(n => new Point64(c.GetState_PointX(n), c.GetState_PointY(n))))));
            return Clipper.Union(paths, FillRule.EvenOdd);
        }

        // The squares, from the pick point, of the cells whose bit is the drawn one (read mirrored as Insert does for the bottom side).
        private static Paths64 Cells(int[,] bits, int drawn, int blockSize, bool mirrored)
        {
            // With block size b, cell (2, 3) spans PickX+2b to PickX+3b across and PickY+3b to
            // PickY+4b up.
            var cells = new Paths64();
            for (var i = 0; i < bits.GetLength(0); i++)
                for (var j = 0; j < bits.GetLength(1); j++)
                    if (bits[mirrored ? bits.GetLength(0) - 1 - i : i, j] == drawn)
                        cells.Add(Clipper.MakePath(new long[] { PickX + i * blockSize, PickY + j * blockSize, PickX + (i + 1) * blockSize, PickY + j * blockSize, PickX + (i + 1) * blockSize, PickY + (j + 1) * blockSize, PickX + i * blockSize, PickY + (j + 1) * blockSize }));
            return cells;
        }

        private static void AssertCoversCells(IPCB_Board board, QrViewModel vm, TV6_Layer layer, bool mirrored)
        {
            var regions = board.Objects.OfType<IPCB_Region>().ToList();
            // Every object on the board must be a region on the expected layer. All regions share
            // one union index, and that index is not zero.
            Assert.Equal(board.Objects.Count, regions.Count);
            Assert.All(regions, r => Assert.Equal(layer, r.Layer));
            Assert.NotEqual(0, Assert.Single(regions.Select(r => r.UnionIndex).Distinct()));

            var bits = vm.bitarray2D;
            // The code is 10 mm wide split evenly over the columns. The integer division can leave
            // the total a few units short of 10 mm.
            var blockSize = EDP.Utils.MMsToCoord(10) / bits.GetLength(0);
            // With Invert on, the zero bits are the ones drawn.
            var drawn = vm.Invert ? 0 : 1;
            var covered = Covered(regions);
            var cells = Cells(bits, drawn, blockSize, mirrored);
            var bounds = Clipper.GetBounds(covered);
            // In Clipper2's Rect64, top is the smallest Y, so the code's lower-left corner must
            // sit on the pick point.
            Assert.Equal(new long[] { PickX, PickY }, new[] { bounds.left, bounds.top });
            Assert.Equal((double)cells.Count * blockSize * blockSize, Clipper.Area(covered));
            // The area must equal the drawn cell count times b squared, and the XOR with the
            // expected squares must be empty: no cell missing, nothing extra.
            Assert.Equal(0, Clipper.Area(Clipper.Xor(covered, cells, FillRule.NonZero)));
        }

        [Fact]
        public void InsertPlacesCodeCellsAsOneUnionOnTopOverlay()
        {
            var vm = new QrViewModel(null);

            var board = Insert(vm, PickX, PickY);

            // The code arrives as bare regions; Insert must leave no component object behind.
            Assert.DoesNotContain(board.Objects, o => o is IPCB_Component);
            AssertCoversCells(board, vm, TV6_Layer.eTopOverlay, false);
        }

        [Fact]
        public void InsertBranches()
        {
            // The user cancels the placement: nothing is added.
            Assert.Empty(Insert(new QrViewModel(null), null, null).Objects);

            // On the bottom overlay the cells are mirrored, as seen from below.
            var vm = new QrViewModel(null) { Layer = "BottomOverlay" };
            // Mirrored is passed so the expected squares are read right to left.
            AssertCoversCells(Insert(vm, PickX, PickY), vm, TV6_Layer.eBottomOverlay, true);
        }
    }
}
