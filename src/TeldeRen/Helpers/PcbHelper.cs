/*
 * Wraps a PCB host API's board, component and layer iterators as lazy C# sequences, and adds a
 * helper that finds a point on a circle. The primitive enumerators create a host iterator when
 * enumeration starts, set its object and layer filters, step from the first object to each next
 * one until null, and destroy the iterator in a finally block. A consumer must therefore finish or
 * dispose the enumeration, as foreach does, to release the iterator. GetBoardLayers yields the
 * master-stack layers first and then the mechanical layers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PCB;
using PcbBoard;

namespace TeldeRen.Helpers
{
    public static class PcbHelper
    {
        public static Tuple<int, int> EvaluateCircle(int x, int y, int radius, double angle)
        {
            // The constant is π/180, converting degrees to radians. Example: centre (1000, 2000),
            // radius 500 and angle 90 give cos ≈ 0 and sin = 1, so the result is (1000, 2500); the
            // int casts truncate toward zero rather than rounding.
            var radian = 0.017453292519943295 * angle;
            var arcX = (int)(x + radius * Math.Cos(radian));
            var arcY = (int)(y + radius * Math.Sin(radian));
            return new Tuple<int, int>(arcX, arcY);
        }

        public static IEnumerable<IPCB_Primitive> GetBoardPrimitives(IPCB_Board board, TV6_LayerSet layers, TObjectSet set)
        {
            var iterator = board.BoardIterator_Create();
            try
            {
                // A null set means no object-type filter, so SetState_FilterAll is used; likewise
                // a null layer set falls back to AddFilter_AllLayers.
                if (set != null)
                {
                    iterator.AddFilter_ObjectSet(set);
                }
                else
                {
                    iterator.SetState_FilterAll();
                }

                if (layers != null)
                {
                    iterator.AddFilter_LayerSet(layers);
                }
                else
                {
                    iterator.AddFilter_AllLayers();
                }

                // Because this is an iterator block, no step here runs until the caller first
                // calls MoveNext.
                var prim = iterator.FirstPCBObject();
                while (prim != null)
                {
                    yield return prim;
                    prim = iterator.NextPCBObject();
                }
            }
            finally
            {
                // Runs when the loop ends or when the enumerator is disposed early; an enumerator
                // abandoned without Dispose leaves the iterator alive.
                board.BoardIterator_Destroy(ref iterator);
            }
        }

        public static IEnumerable<IPCB_Primitive> GetComponentPrimitives(this IPCB_Component component, IPCB_LayerSet layerSet, TObjectSet set)
        {
            var iterator = component.GroupIterator_Create();
            try
            {
                if (set != null)
                {
                    iterator.AddFilter_ObjectSet(set);
                }
                else
                {
                    iterator.SetState_FilterAll();
                }

                // Unlike the board version, the layer filter has no null fallback: layerSet is
                // passed straight through.
                iterator.AddFilter_IPCB_LayerSet(layerSet);

                var prim = iterator.FirstPCBObject();
                while (prim != null)
                {
                    yield return prim;
                    prim = iterator.NextPCBObject();
                }
            }
            finally
            {
                component.GroupIterator_Destroy(ref iterator);
            }
        }

        public static IEnumerable<Tuple<IPCB_LayerObject, V7_Layer>> GetBoardLayerObjects(this IPCB_Board board)
        {
            // Unlike the primitive enumerators, the layer enumerators make no destroy call for
            // their iterator.
            var layerIterator = board.LayerIterator();

            // If First() returns false there are no layers and the sequence is empty; First and
            // Next are called through the IPCB_LayerIterator interface.
            if (!((IPCB_LayerIterator)layerIterator).First()) yield break;

            do
            {
                var v7Layer = new V7_Layer(layerIterator.Layer());

                yield return Tuple.Create(layerIterator.LayerObject(), v7Layer);
            }
            while (((IPCB_LayerIterator)layerIterator).Next());
        }

        public static IEnumerable<LayerInfo> GetBoardLayers(this IPCB_Board board)
        {
            foreach (var tuple in board.GetBoardMasterStackLayerObjects())
            {
                yield return new LayerInfo { LayerObject = tuple.Item1, V7Layer = tuple.Item2 };
            }

            foreach (var layerInfo in board.GetMechanicalLayers())
            {
                yield return layerInfo;
            }
        }

        public static IEnumerable<LayerInfo> GetMechanicalLayers(this IPCB_Board board)
        {
            // The filter is lazy, so each enumeration walks every board layer again.
            return board.GetBoardLayerObjects()
                        .Where(t => t.Item2.IsMechanicalLayer())
                        .Select(tuple => new LayerInfo { LayerObject = tuple.Item1, V7Layer = tuple.Item2 });
        }

        public static IEnumerable<Tuple<IPCB_LayerObject, V7_Layer>> GetBoardMasterStackLayerObjects(this IPCB_Board board)
        {
            var layerIterator = board.GetState_MasterStack().Iterator();

            if (!((IPCB_LayerIterator)layerIterator).First()) yield break;

            do
            {
                var v7Layer = new V7_Layer(layerIterator.Layer());

                yield return Tuple.Create(layerIterator.LayerObject(), v7Layer);
            }
            while (((IPCB_LayerIterator)layerIterator).Next());
        }
    }
}
