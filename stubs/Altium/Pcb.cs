// Stand-in for the Altium Designer SDK (namespace PCB): Altium Designer is a CAD system and is not rebuilt here.
// A plain in-memory board: primitives, groups (components and polygons) holding children, the outline,
// iterators over snapshots with object-set and layer-set filters, factories, and the PCB server's processes
// (DeSelect, Zoom, PlaceComponent). The SDK's interface names are plain classes here.
using System;
using System.Collections.Generic;
using System.Linq;
using DXP;

namespace PCB
{
    public enum TV6_Layer
    {
        eNoLayer = 0,
        eTopLayer = 1,
        eBottomLayer = 32,
        eTopOverlay = 33,
        eBottomOverlay = 34,
        eMechanical1 = 57,
        eMechanical16 = 72,
        eDrillDrawing = 73,
        eMultiLayer = 74
    }

    public enum TObjectId
    {
        eNoObject, eArcObject, ePadObject, eViaObject, eTrackObject, eTextObject, eFillObject, eNetObject,
        eComponentObject, ePolyObject, eRegionObject, eBoardOutlineObject
    }

    public enum TDimensionKind { eNoDimension }

    public enum TObjectCreationMode { eCreate_Default = 0, eCreateDefault = 0 }

    public enum TIterationMethod { eProcessAll, eProcessFree, eProcessComponents }

    public enum TPCB_Message { eBoardBeginModify, eBoardEndModify, eReceiveSubject }

    public enum TPolyHatchStyle { ePolySolid, ePolyHatch90, ePolyHatch45, ePolyNoHatch }

    public enum TPolySegmentType { ePolySegmentLine, ePolySegmentArc }

    public enum TRegionKind { eRegionKind_Copper, eRegionKind_Cutout, eRegionKind_BoardCutout }

    public enum TShape { eNoShape, eRounded, eRectangular, eOctagonal, eCircleShape, eArcShape, eRoundedRectangular }

    public enum TSetOperation { ePolygonSet_Union, ePolygonSet_Intersection, ePolygonSet_Difference }

    public static class GlobalVars
    {
        public static IPCB_ServerInterface PCBServer { get; set; }
    }

    public struct V7_Layer
    {
        public ulong ID;

        public V7_Layer(TV6_Layer layer)
        {
            ID = (ulong)layer;
        }

        public bool IsMechanicalLayer()
        {
            return ID >= (ulong)TV6_Layer.eMechanical1 && ID <= (ulong)TV6_Layer.eMechanical16;
        }
    }

    public class IPCB_LayerSet
    {
        internal readonly HashSet<TV6_Layer> Layers;

        internal IPCB_LayerSet(IEnumerable<TV6_Layer> layers)
        {
            Layers = new HashSet<TV6_Layer>(layers);
        }
    }

    public class TV6_LayerSet : IPCB_LayerSet
    {
        public TV6_LayerSet(params TV6_Layer[] layers) : base(layers)
        {
        }
    }

    public class TObjectSet
    {
        internal readonly HashSet<TObjectId> Ids;

        public TObjectSet(params TObjectId[] ids)
        {
            Ids = new HashSet<TObjectId>(ids);
        }
    }

    public static class PCBConstant
    {
        public static readonly TV6_LayerSet V6AllLayersSet = new TV6_LayerSet(Enumerable.Range(0, 75).Select(i => (TV6_Layer)i).ToArray());
        public static readonly TV6_LayerSet V6SignalLayersSet = new TV6_LayerSet(Enumerable.Range(1, 32).Select(i => (TV6_Layer)i).ToArray());
    }

    // Iterates a snapshot taken at FirstPCBObject, so the caller may add and remove objects meanwhile.
    public class IPCB_BoardIterator
    {
        private readonly Func<IEnumerable<IPCB_Primitive>> source;
        private TObjectSet objects;
        private IPCB_LayerSet layers;
        private IEnumerator<IPCB_Primitive> current;

        internal IPCB_BoardIterator(Func<IEnumerable<IPCB_Primitive>> source)
        {
            this.source = source;
        }

        public void AddFilter_ObjectSet(TObjectSet set)
        {
            objects = set;
        }

        public void SetState_FilterAll()
        {
            objects = null;
            layers = null;
        }

        public void AddFilter_LayerSet(IPCB_LayerSet set)
        {
            layers = set;
        }

        public void AddFilter_IPCB_LayerSet(IPCB_LayerSet set)
        {
            layers = set;
        }

        public void AddFilter_AllLayers()
        {
            layers = null;
        }

        /// <summary>
        /// The iteration method is ignored here, so every matching primitive is returned. In
        /// Altium, eProcessFree limits iteration to free primitives and eProcessComponents to
        /// component primitives.
        /// </summary>
        public void AddFilter_Method(TIterationMethod method)
        {
        }

        public IPCB_Primitive FirstPCBObject()
        {
            current = source().Where(p => (objects == null || objects.Ids.Contains(p.ObjectId)) && (layers == null || layers.Layers.Contains(p.Layer))).ToList().GetEnumerator();
            return NextPCBObject();
        }

        public IPCB_Primitive NextPCBObject()
        {
            return current.MoveNext() ? current.Current : null;
        }
    }

    public class IPCB_GroupIterator : IPCB_BoardIterator
    {
        internal IPCB_GroupIterator(Func<IEnumerable<IPCB_Primitive>> source) : base(source)
        {
        }
    }

    public class IPCB_LayerObject
    {
        public V7_Layer Layer;
    }

    public class IPCB_LayerIterator
    {
        private readonly List<TV6_Layer> layers;
        private int index;

        internal IPCB_LayerIterator(IEnumerable<TV6_Layer> layers)
        {
            this.layers = layers.ToList();
        }

        public bool First()
        {
            index = 0;
            return layers.Count > 0;
        }

        public bool Next()
        {
            return ++index < layers.Count;
        }

        public TV6_Layer Layer()
        {
            return layers[index];
        }

        public IPCB_LayerObject LayerObject()
        {
            return new IPCB_LayerObject { Layer = new V7_Layer(layers[index]) };
        }
    }

    public class IPCB_MasterLayerStack
    {
        public IPCB_LayerIterator Iterator()
        {
            // This stub walks only the top and bottom layers, whereas Altium's master stack
            // iterator walks every layer in the board's stack.
            return new IPCB_LayerIterator(new[] { TV6_Layer.eTopLayer, TV6_Layer.eBottomLayer });
        }
    }

    public class IPCB_Board
    {
        public string FileName;
        public TV6_Layer CurrentLayer = TV6_Layer.eTopLayer;
        public IPCB_BoardOutline BoardOutline = new IPCB_BoardOutline();
        public readonly List<IPCB_Primitive> Objects = new List<IPCB_Primitive>();

        // Every primitive of the board, group children after their group.
        public IEnumerable<IPCB_Primitive> AllObjects()
        {
            return Objects.SelectMany(p => new[] { p }.Concat(p is IPCB_Group g ? g.AllChildren() : Enumerable.Empty<IPCB_Primitive>()));
        }

        public string GetState_FileName()
        {
            return FileName;
        }

        public IPCB_BoardOutline GetState_BoardOutline()
        {
            return BoardOutline;
        }

        public V7_Layer GetState_CurrentLayerV7()
        {
            return new V7_Layer(CurrentLayer);
        }

        public IPCB_MasterLayerStack GetState_MasterStack()
        {
            return new IPCB_MasterLayerStack();
        }

        public IPCB_LayerIterator LayerIterator()
        {
            return new IPCB_LayerIterator(Enum.GetValues(typeof(TV6_Layer)).Cast<TV6_Layer>().Where(l => l != TV6_Layer.eNoLayer)
                .Concat(Enumerable.Range(58, 14).Select(i => (TV6_Layer)i)).OrderBy(l => l));
        }

        public IPCB_BoardIterator BoardIterator_Create()
        {
            return new IPCB_BoardIterator(AllObjects);
        }

        public void BoardIterator_Destroy(ref IPCB_BoardIterator iterator)
        {
            iterator = null;
        }

        public void AddPCBObject(IPCB_Primitive primitive)
        {
            primitive.Board = this;
            if (primitive.Owner == null && !Objects.Contains(primitive))
            {
                Objects.Add(primitive);
            }
        }

        public void RemovePCBObject(IPCB_Primitive primitive)
        {
            if (primitive.Owner != null)
            {
                primitive.Owner.Children.Remove(primitive);
                primitive.Owner = null;
            }

            Objects.Remove(primitive);
            primitive.Board = null;
        }

        // Redraw and undo notifications: the in-memory board has no view to refresh.
        public void DispatchMessage(object source, object destination, ushort messageId, object data)
        {
        }
    }

    public class IPCB_Net : IPCB_Primitive
    {
        public string Name;

        public IPCB_Net() : base(TObjectId.eNetObject)
        {
        }

        public string GetState_Name()
        {
            return Name;
        }
    }

    public class IPCB_Parameter
    {
        public string Name, Value;

        public string GetName()
        {
            return Name;
        }

        public string GetValue()
        {
            return Value;
        }
    }

    public interface IPCB_PrimitiveParameters
    {
        int Count();

        IPCB_Parameter GetParameterByIndex(int index);
    }

    public class StrokeRecord
    {
        public int X1, Y1, X2, Y2;
    }

    public class IPCB_StrokeArray
    {
        internal readonly List<StrokeRecord> Records = new List<StrokeRecord>();

        public int GetState_Count()
        {
            return Records.Count;
        }

        // Stroke records are numbered from 1.
        public StrokeRecord GetState_StrokeRecord(int index)
        {
            return Records[index - 1];
        }
    }

    public interface IPolySegment
    {
        TPolySegmentType GetKind();
        int GetVx();
        int GetVy();
        int GetCx();
        int GetCy();
        double GetAngle1();
        double GetAngle2();
        int GetRadius();
    }

    public class PolySegment : IPolySegment, ICloneable
    {
        public TPolySegmentType Kind;
        public int Vx, Vy, Cx, Cy, Radius;
        public double Angle1, Angle2;

        public TPolySegmentType GetKind() => Kind;
        public int GetVx() => Vx;
        public int GetVy() => Vy;
        public int GetCx() => Cx;
        public int GetCy() => Cy;
        public double GetAngle1() => Angle1;
        public double GetAngle2() => Angle2;
        public int GetRadius() => Radius;
        public object Clone() => MemberwiseClone();
    }

    // The PCB server: the current board, the object factories and the processes PCB:DeSelect, PCB:Zoom and PCB:PlaceComponent.
    public class IPCB_ServerInterface : ServerModule
    {
        public IPCB_Board Board;
        public int? PickX, PickY;
        public string ZoomedTo;
        public int ProcessDepth;

        public IPCB_ServerInterface(IClient client) : base(client, "PCB")
        {
        }

        protected override void InitializeCommands()
        {
            CommandLauncher.RegisterCommand("DeSelect", DeSelect, null);
            CommandLauncher.RegisterCommand("Zoom", Zoom, null);
            CommandLauncher.RegisterCommand("PlaceComponent", PlaceComponent, null);
        }

        protected override IServerDocument NewDocumentInstance(string kind, string fileName)
        {
            return new IServerDocument { Kind = kind, FileName = fileName };
        }

        private void DeSelect(IServerDocumentView context, ref string parameters)
        {
            foreach (var primitive in Board.AllObjects())
            {
                primitive.Selected = false;
            }
        }

        private void Zoom(IServerDocumentView context, ref string parameters)
        {
            // This stub ignores its parameters and only records the selected objects' rectangles
            // in ZoomedTo. In Altium, PCB:Zoom changes the view as its Action parameter asks.
            ZoomedTo = string.Join(";", Board.AllObjects().Where(p => p.Selected).Select(p => p.BoundingRectangle().ToString()));
        }

        // Moves the selected components to the point the user picks; with no pick point the user cancelled.
        private void PlaceComponent(IServerDocumentView context, ref string parameters)
        {
            if (PickX == null || PickY == null)
            {
                return;
            }

            foreach (var component in Board.Objects.OfType<IPCB_Component>().Where(c => c.Selected))
            {
                component.MoveByXY(PickX.Value - component.XLocation, PickY.Value - component.YLocation);
            }
        }
    }

    public static class IPCB_ServerInterfaceHelper
    {
        public static IPCB_Board GetCurrentPCBBoard(this IPCB_ServerInterface server)
        {
            return server.Board;
        }

        public static IPCB_Primitive PCBObjectFactory(this IPCB_ServerInterface server, TObjectId id, TDimensionKind kind, TObjectCreationMode mode)
        {
            switch (id)
            {
                case TObjectId.eArcObject: return new IPCB_Arc();
                case TObjectId.ePadObject: return new IPCB_Pad();
                case TObjectId.eViaObject: return new IPCB_Via();
                case TObjectId.eTrackObject: return new IPCB_Track();
                case TObjectId.eTextObject: return new IPCB_Text();
                case TObjectId.eFillObject: return new IPCB_Fill();
                case TObjectId.eNetObject: return new IPCB_Net();
                case TObjectId.eComponentObject: return new IPCB_Component();
                case TObjectId.ePolyObject: return new IPCB_Polygon();
                case TObjectId.eRegionObject: return new IPCB_Region();
                default: return null;
            }
        }

        public static IPCB_GeometricPolygon PCBGeometricPolygonFactory(this IPCB_ServerInterface server)
        {
            return new IPCB_GeometricPolygon();
        }

        public static IPCB_Contour PCBContourFactory(this IPCB_ServerInterface server)
        {
            return new IPCB_Contour();
        }

        public static IPCB_ContourUtilities PCBContourUtilities(this IPCB_ServerInterface server)
        {
            return new IPCB_ContourUtilities();
        }

        public static IPCB_ContourMaker PCBContourMaker(this IPCB_ServerInterface server)
        {
            return new IPCB_ContourMaker();
        }

        public static void PreProcess(this IPCB_ServerInterface server)
        {
            // Here PreProcess and PostProcess only count nesting depth. In Altium they bracket a
            // batch of board changes so the server can register them, for example for undo.
            server.ProcessDepth++;
        }

        public static void PostProcess(this IPCB_ServerInterface server)
        {
            server.ProcessDepth--;
        }
    }
}
