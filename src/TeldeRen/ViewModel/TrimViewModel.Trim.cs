/*
 * Trims silkscreen on one overlay layer so that it stays on the board and off the solder-mask
 * openings of pads and vias. It returns without doing anything when there is no PCB server or
 * current board. Otherwise it builds the allowed area as the board outline minus every pad and via
 * contour, using a Clipper difference. It stores the result in the shared context's intermain and
 * only then trims each collected overlay primitive. Every helper receives the same context by
 * reference, so the order of these steps matters.
 */
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using PCB;
using TeldeRen.Helpers;

namespace TeldeRen.ViewModel
{
    public partial class TrimViewModel
    {
        internal void InternalCommand_Trim(TV6_Layer side, TV6_Layer overlay)
        {
            var pcbServer = DXPHelper.PcbServer;
            var pcbBoard = pcbServer?.GetCurrentPCBBoard();
            if (pcbBoard == null)
            {
                return;
            }

            var context = new TrimContext
            {
                overlay = overlay,
                side = side,
                viewModel = this,
                maker = pcbServer.PCBContourMaker(),
                exp = m_Trimexpansion,
                pcbBoard = pcbBoard,
                pcbServer = pcbServer
            };

            // where silkscreen may stay: the board outline's area less the solder-mask openings
            var outline = pcbBoard.GetState_BoardOutline();
            var area = new List<IntPoint>();
            for (int i = 0; i < outline.GetState_PointCount(); i++)
            {
                area.Add(new IntPoint(outline.GetState_Segments(i).GetVx(), outline.GetState_Segments(i).GetVy()));
            }

            var openings = new List<IPCB_GeometricPolygon>();
            // Pads count when they sit on the chosen copper side or on the multi-layer; the null
            // layer set takes vias from every layer.
            foreach (var pad in PcbHelper.GetBoardPrimitives(pcbBoard, new TV6_LayerSet(side, TV6_Layer.eMultiLayer), new TObjectSet(TObjectId.ePadObject)))
            {
                openings.Add(PadContour((IPCB_Pad)pad, ref context));
            }

            foreach (var via in PcbHelper.GetBoardPrimitives(pcbBoard, null, new TObjectSet(TObjectId.eViaObject)))
            {
                openings.Add(ViaContour((IPCB_Via)via, ref context));
            }

            Clipper cl = new Clipper();
            cl.AddPath(area, PolyType.ptSubject, true);
            // Null contours are skipped, and every contour of an opening becomes its own clip
            // path.
            foreach (var opening in openings.Where(o => o != null))
            {
                for (int p = 0; p < opening.GetState_Count(); p++)
                {
                    var contour = opening.GetState_Contour(p);
                    var path = new List<IntPoint>();
                    for (int k = 0; k < contour.GetState_Count(); k++)
                        path.Add(new IntPoint(contour.GetState_PointX(k), contour.GetState_PointY(k)));
                    cl.AddPath(path, PolyType.ptClip, true);
                }
            }

            context.intermain = new List<List<IntPoint>>();
            // Non-zero fill on the clip paths keeps an overlap between two openings wound the same
            // way inside the cut, where even-odd would give that overlap back to the allowed area.
            cl.Execute(ClipType.ctDifference, context.intermain, PolyFillType.pftEvenOdd, PolyFillType.pftNonZero);

            // trimming removes and adds objects: collect them first
            var primitives = PcbHelper.GetBoardPrimitives(pcbBoard, new TV6_LayerSet(overlay),
                new TObjectSet(TObjectId.eTrackObject, TObjectId.eArcObject, TObjectId.eFillObject, TObjectId.eRegionObject, TObjectId.eTextObject)).ToList();
            // context.intermain is set by now, and every primitive is trimmed against the same
            // area.
            foreach (var primitive in primitives)
            {
                TrimPrimitive(overlay, primitive, context.maker, ref context);
            }
        }
    }
}
