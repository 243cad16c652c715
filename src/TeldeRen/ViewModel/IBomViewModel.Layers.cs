/*
 * Gathers board primitives into the partial view model's drawing lists: tracks, arcs, texts, fills
 * and regions of one overlay layer into silkscreen, the primitives of each layer
 * GetMechanicalLayers gives (with no object set) into fabrication, and non-keepout polygons and
 * regions of one layer into zones. All of them go through AddFabrication, whose last argument
 * marks the top side and is always true for fabrication.
 */
using PCB;
using TeldeRen.Helpers;

namespace TeldeRen.ViewModel
{
	public partial class IBomViewModel
	{
		private void AddOverlay(TV6_Layer layer)
		{
			TObjectSet objectSet = new TObjectSet(TObjectId.eTrackObject, TObjectId.eArcObject, TObjectId.eTextObject, TObjectId.eFillObject, TObjectId.eRegionObject);
			foreach (var p in PcbHelper.GetBoardPrimitives(_pcbBoard, new TV6_LayerSet(layer), objectSet))
			{
				AddFabrication(p, pcbdata.Drawings.Silkscreen, null, null, layer == TV6_Layer.eTopOverlay);
			}
		}

		private void AddFabLayer()
		{
			foreach (var layer in _pcbBoard.GetMechanicalLayers())
			{
				foreach (var p in PcbHelper.GetBoardPrimitives(_pcbBoard, new TV6_LayerSet((TV6_Layer)layer.V7Layer.ID), null))
				{
					AddFabrication(p, pcbdata.Drawings.Fabrication, null, null, true);
				}
			}
		}

		private void AddZones(TV6_Layer lay)
		{
			TObjectSet objectSet = new TObjectSet(TObjectId.ePolyObject, TObjectId.eRegionObject);
			foreach (var p in PcbHelper.GetBoardPrimitives(_pcbBoard, new TV6_LayerSet(lay), objectSet))
			{
				if (p.GetState_IsKeepout())
				{
					continue;
				}
				AddFabrication(p, null, null, pcbdata.Zones, lay == TV6_Layer.eTopLayer);
			}
		}
	}
}
