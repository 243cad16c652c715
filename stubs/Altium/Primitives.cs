// Stand-in for the Altium Designer SDK (namespace PCB): the board's primitives with plain state, their outlines
// (grown by an expansion, as the contour maker gives them), contours and geometric polygons. Clipper2 does the geometry.
using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;
using EDP;

namespace PCB
{
    public interface ICoordRect
    {
        int GetX1();
        int GetY1();
        int GetX2();
        int GetY2();
    }

    public class CoordRect : ICoordRect
    {
        public int Left, Bottom, Right, Top;

        public int GetX1() => Left;
        public int GetY1() => Bottom;
        public int GetX2() => Right;
        public int GetY2() => Top;
        public int GetLeft() => Left;
        public int GetBottom() => Bottom;
        public int GetRight() => Right;
        public int GetTop() => Top;

        internal static CoordRect Of(Paths64 paths)
        {
            var r = Clipper.GetBounds(paths);
            return new CoordRect { Left = (int)r.left, Bottom = (int)r.top, Right = (int)r.right, Top = (int)r.bottom };
        }

        public override string ToString() => $"{Left},{Bottom},{Right},{Top}";
    }

    public class IPCB_Primitive
    {
        internal readonly TObjectId ObjectId;
        public TV6_Layer Layer;
        public bool Selected, IsKeepout;
        public IPCB_Net Net;
        public int UnionIndex;
        internal IPCB_Group Owner;
        internal IPCB_Board Board;

        protected IPCB_Primitive(TObjectId id)
        {
            ObjectId = id;
        }

        // The primitive's outline grown by the expansion, as the contour maker gives it on that layer.
        internal virtual Paths64 Outline(int expansion, TV6_Layer layer) => new Paths64();

        // Moves (and turns) the primitive's points; angle is the turn in degrees.
        internal virtual void Map(Func<Point64, Point64> map, double angle)
        {
        }

        internal virtual IPCB_Primitive Copy()
        {
            var copy = (IPCB_Primitive)MemberwiseClone();
            copy.Owner = null;
            copy.Board = null;
            return copy;
        }

        public TObjectId GetState_ObjectID() => ObjectId;
        public bool GetState_Selected() => Selected;
        public void SetState_Selected(bool value) => Selected = value;
        public TV6_Layer GetState_Layer() => Layer;
        public void SetState_Layer(TV6_Layer value) => Layer = value;
        public V7_Layer GetState_V7Layer() => new V7_Layer(Layer);
        public void SetState_V7Layer(V7_Layer value) => Layer = (TV6_Layer)value.ID;
        public bool GetState_InNet() => Net != null;
        public bool GetState_IsKeepout() => IsKeepout;
        public int GetState_UnionIndex() => UnionIndex;
        public void SetState_UnionIndex(int value) => UnionIndex = value;
        public void SetState_Board(IPCB_Board board) => Board = board;
        public bool IsFreePrimitive() => Owner == null;
        public CoordRect BoundingRectangleForSelection() => BoundingRectangle();
        public CoordRect BoundingRectangle() => CoordRect.Of(Outline(0, Layer));

        public void MoveByXY(int dx, int dy)
        {
            Map(p => new Point64(p.X + dx, p.Y + dy), 0);
        }

        /// <summary>
        /// Empty here, where Altium redraws the primitive on screen.
        /// </summary>
        public void GraphicallyInvalidate()
        {
        }

        internal static Point64 Turn(Point64 p, Point64 center, double angle)
        {
            double a = angle * Math.PI / 180, x = p.X - center.X, y = p.Y - center.Y;
            return new Point64(center.X + x * Math.Cos(a) - y * Math.Sin(a), center.Y + x * Math.Sin(a) + y * Math.Cos(a));
        }

        // A line from (x1, y1) to (x2, y2), grown by radius with round ends: a capsule, or a circle when both ends meet.
        internal static Paths64 Capsule(long x1, long y1, long x2, long y2, double radius)
        {
            return Band(new Path64 { new Point64(x1, y1), new Point64(x2, y2) }, radius);
        }

        internal static Paths64 Band(Path64 line, double radius)
        {
            return radius > 0 ? Clipper.InflatePaths(new Paths64 { line }, radius, JoinType.Round, EndType.Round) : new Paths64();
        }

        internal static Paths64 Box(long x1, long y1, long x2, long y2, int expansion)
        {
            return new Paths64 { Clipper.MakePath(new long[] { x1 - expansion, y1 - expansion, x2 + expansion, y1 - expansion, x2 + expansion, y2 + expansion, x1 - expansion, y2 + expansion }) };
        }
    }

    public static class IPCB_PrimitiveHelper
    {
        public static TObjectId GetState_ObjectID(this IPCB_Primitive primitive) => primitive.ObjectId;
        public static IPCB_Net GetState_Net(this IPCB_Primitive primitive) => primitive.Net;
        public static IPCB_Component GetState_Component(this IPCB_Primitive primitive) => primitive.Owner as IPCB_Component;
        public static IPCB_Primitive Replicate(this IPCB_Primitive primitive) => primitive.Copy();
        public static CoordRect BoundingRectangle(this IPCB_Primitive primitive) => primitive.BoundingRectangle();

        public static void SetState_Component(this IPCB_Primitive primitive, IPCB_Component component)
        {
            component.AddPCBObject(primitive);
        }
    }

    public class IPCB_Track : IPCB_Primitive
    {
        public int X1, Y1, X2, Y2, Width;

        public IPCB_Track() : base(TObjectId.eTrackObject)
        {
        }

        public int GetState_X1() => X1;
        public int GetState_Y1() => Y1;
        public int GetState_X2() => X2;
        public int GetState_Y2() => Y2;
        public int GetState_Width() => Width;

        internal override Paths64 Outline(int expansion, TV6_Layer layer) => Capsule(X1, Y1, X2, Y2, Width / 2.0 + expansion);

        internal override void Map(Func<Point64, Point64> map, double angle)
        {
            var a = map(new Point64(X1, Y1));
            var b = map(new Point64(X2, Y2));
            X1 = (int)a.X; Y1 = (int)a.Y; X2 = (int)b.X; Y2 = (int)b.Y;
        }
    }

    public class IPCB_Arc : IPCB_Primitive
    {
        public int CenterX, CenterY, Radius, LineWidth;
        public double StartAngle, EndAngle;

        public IPCB_Arc() : base(TObjectId.eArcObject)
        {
        }

        public int GetState_CenterX() => CenterX;
        public int GetState_CenterY() => CenterY;
        public int GetState_Radius() => Radius;
        public int GetState_LineWidth() => LineWidth;
        public double GetState_StartAngle() => StartAngle;
        public double GetState_EndAngle() => EndAngle;

        // The band around the arc's centre line, which runs counter-clockwise from the start angle to the end angle.
        internal override Paths64 Outline(int expansion, TV6_Layer layer)
        {
            var sweep = EndAngle - StartAngle;
            if (sweep <= 0) sweep += 360;
            var line = new Path64();
            for (var i = 0; i <= 72; i++)
            {
                var a = (StartAngle + sweep * i / 72) * Math.PI / 180;
                line.Add(new Point64(CenterX + Radius * Math.Cos(a), CenterY + Radius * Math.Sin(a)));
            }

            return Band(line, LineWidth / 2.0 + expansion);
        }

        internal override void Map(Func<Point64, Point64> map, double angle)
        {
            var c = map(new Point64(CenterX, CenterY));
            CenterX = (int)c.X; CenterY = (int)c.Y;
            StartAngle = (StartAngle + angle) % 360;
            EndAngle = (EndAngle + angle) % 360;
        }
    }

    public class IPCB_Pad : IPCB_Primitive
    {
        public int XLocation, YLocation, TopXSize, TopYSize, XOffset, YOffset, HoleSize, HoleWidth, SolderMaskExpansion;
        public double Rotation, HoleRotation;
        public TShape TopShape = TShape.eRectangular;
        public bool IsTenting_Top, IsTenting_Bottom;
        public string Name;

        public IPCB_Pad() : base(TObjectId.ePadObject)
        {
        }

        public int GetState_XLocation() => XLocation;
        public int GetState_YLocation() => YLocation;
        public int GetState_TopXSize() => TopXSize;
        public int GetState_TopYSize() => TopYSize;
        /// <summary>
        /// The layer argument is ignored and one offset holds for every layer, where Altium can
        /// keep a separate pad offset per layer; the Y offset below does the same.
        /// </summary>
        public int GetState_XPadOffsetOnLayer(TV6_Layer layer) => XOffset;
        public int GetState_YPadOffsetOnLayer(TV6_Layer layer) => YOffset;
        public int GetState_HoleSize() => HoleSize;
        public int GetState_HoleWidth() => HoleWidth;
        public int GetState_SolderMaskExpansion() => SolderMaskExpansion;
        public double GetState_Rotation() => Rotation;
        public double GetState_HoleRotation() => HoleRotation;
        public TShape GetState_TopShape() => TopShape;
        public bool GetState_IsTenting_Top() => IsTenting_Top;
        public bool GetState_IsTenting_Bottom() => IsTenting_Bottom;
        public string GetState_Name() => Name;

        // On the drill drawing layer the hole, elsewhere the pad: a rectangle, or a round end shape for round pads.
        internal override Paths64 Outline(int expansion, TV6_Layer layer)
        {
            var center = new Point64(XLocation, YLocation);
            if (layer == TV6_Layer.eDrillDrawing)
            {
                return Capsule(XLocation, YLocation, XLocation, YLocation, HoleSize / 2.0 + expansion);
            }

            if (TopShape == TShape.eRounded || TopShape == TShape.eCircleShape)
            {
                var half = Math.Abs(TopXSize - TopYSize) / 2;
                var a = Turn(new Point64(XLocation - (TopXSize > TopYSize ? half : 0), YLocation - (TopXSize > TopYSize ? 0 : half)), center, Rotation);
                var b = Turn(new Point64(XLocation + (TopXSize > TopYSize ? half : 0), YLocation + (TopXSize > TopYSize ? 0 : half)), center, Rotation);
                return Capsule(a.X, a.Y, b.X, b.Y, Math.Min(TopXSize, TopYSize) / 2.0 + expansion);
            }

            var box = Box(XLocation - TopXSize / 2, YLocation - TopYSize / 2, XLocation + TopXSize / 2, YLocation + TopYSize / 2, expansion);
            return new Paths64 { new Path64(box[0].Select(p => Turn(p, center, Rotation))) };
        }

        internal override void Map(Func<Point64, Point64> map, double angle)
        {
            var c = map(new Point64(XLocation, YLocation));
            XLocation = (int)c.X; YLocation = (int)c.Y;
            Rotation = (Rotation + angle) % 360;
        }
    }

    public class IPCB_Via : IPCB_Primitive
    {
        public int XLocation, YLocation, Size, HoleSize, SolderMaskExpansion;
        public bool IsTenting_Top, IsTenting_Bottom;
        public TV6_Layer LowLayer = TV6_Layer.eTopLayer, HighLayer = TV6_Layer.eBottomLayer;

        public IPCB_Via() : base(TObjectId.eViaObject)
        {
            Layer = TV6_Layer.eMultiLayer;
        }

        public int GetState_XLocation() => XLocation;
        public int GetState_YLocation() => YLocation;
        public int GetState_Size() => Size;
        public int GetState_HoleSize() => HoleSize;
        public int GetState_SolderMaskExpansion() => SolderMaskExpansion;
        public bool GetState_IsTenting_Top() => IsTenting_Top;
        public bool GetState_IsTenting_Bottom() => IsTenting_Bottom;
        public V7_Layer GetState_LowLayer() => new V7_Layer(LowLayer);
        public V7_Layer GetState_HighLayer() => new V7_Layer(HighLayer);

        internal override Paths64 Outline(int expansion, TV6_Layer layer) => Capsule(XLocation, YLocation, XLocation, YLocation, Size / 2.0 + expansion);

        internal override void Map(Func<Point64, Point64> map, double angle)
        {
            var c = map(new Point64(XLocation, YLocation));
            XLocation = (int)c.X; YLocation = (int)c.Y;
        }
    }

    public class IPCB_Fill : IPCB_Primitive
    {
        public int X1Location, Y1Location, X2Location, Y2Location;

        public IPCB_Fill() : base(TObjectId.eFillObject)
        {
        }

        internal override Paths64 Outline(int expansion, TV6_Layer layer) => Box(X1Location, Y1Location, X2Location, Y2Location, expansion);

        internal override void Map(Func<Point64, Point64> map, double angle)
        {
            var a = map(new Point64(X1Location, Y1Location));
            var b = map(new Point64(X2Location, Y2Location));
            X1Location = (int)Math.Min(a.X, b.X); Y1Location = (int)Math.Min(a.Y, b.Y);
            X2Location = (int)Math.Max(a.X, b.X); Y2Location = (int)Math.Max(a.Y, b.Y);
        }
    }

    public class IPCB_Text : IPCB_Primitive
    {
        public int XLocation, YLocation, Size, Width;
        public string Text = "";
        public bool Enabled = true, Hidden, Designator, TrueType;

        public IPCB_Text() : base(TObjectId.eTextObject)
        {
        }

        public string GetState_Text() => Text;
        public void SetState_Text(string value) => Text = value;
        public int GetState_XLocation() => XLocation;
        public int GetState_YLocation() => YLocation;
        public int GetState_Width() => Width;
        public bool GetState_Enabled() => Enabled;
        public bool IsHidden() => Hidden;
        public bool IsDesignator() => Designator;

        // The text's box: each character a square of the text height, from the location up and to the right.
        internal override Paths64 Outline(int expansion, TV6_Layer layer) => Box(XLocation, YLocation, XLocation + (long)Size * Text.Length, YLocation + Size, expansion);

        internal override void Map(Func<Point64, Point64> map, double angle)
        {
            var c = map(new Point64(XLocation, YLocation));
            XLocation = (int)c.X; YLocation = (int)c.Y;
        }

        // Stroke fonts give the strokes of the text's box; TrueType texts have no strokes.
        public IPCB_StrokeArray ConvertToStrokeArray()
        {
            var strokes = new IPCB_StrokeArray();
            if (!TrueType)
            {
                // Gives the four edges of the text's box, where Altium gives the strokes of the
                // font's glyphs; the modulo joins the last corner back to the first.
                var box = Outline(0, Layer)[0];
                for (var i = 0; i < box.Count; i++)
                {
                    var next = box[(i + 1) % box.Count];
                    strokes.Records.Add(new StrokeRecord { X1 = (int)box[i].X, Y1 = (int)box[i].Y, X2 = (int)next.X, Y2 = (int)next.Y });
                }
            }

            return strokes;
        }

        public IPCB_GeometricPolygon GetTrueTypeTextOutlineGeometricPolygon_1(string text)
        {
            // Gives the box of the passed text at this text's location and size, not the glyph
            // outlines Altium gives, and does so whether or not TrueType is set.
            return IPCB_GeometricPolygon.Of(Box(XLocation, YLocation, XLocation + (long)Size * text.Length, YLocation + Size, 0));
        }
    }

    public class IPCB_Region : IPCB_Primitive
    {
        public TRegionKind Kind;
        public IPCB_GeometricPolygon Polygon = new IPCB_GeometricPolygon();
        private static int lastId;
        private readonly int id = ++lastId;

        public IPCB_Region() : base(TObjectId.eRegionObject)
        {
        }

        public TRegionKind GetState_Kind() => Kind;
        public bool GetState_InPolygon() => Owner is IPCB_Polygon;
        public string GetState_Identifier() => "Region " + id;
        public string GetState_UniqueId() => id.ToString("X8");
        public IPCB_Contour GetMainContour() => Polygon.Contours.First(c => !c.IsHole);
        public int GetHoleCount() => Polygon.Contours.Count(c => c.IsHole);
        public IPCB_Contour GetHole(int index) => Polygon.Contours.Where(c => c.IsHole).ElementAt(index);

        public void SetGeometricPolygon(IPCB_GeometricPolygon polygon)
        {
            Polygon = IPCB_GeometricPolygon.Of(polygon.Paths());
        }

        internal override Paths64 Outline(int expansion, TV6_Layer layer)
        {
            var paths = Polygon.Paths();
            return expansion == 0 ? paths : Clipper.InflatePaths(Clipper.Union(paths, FillRule.EvenOdd), expansion, JoinType.Round, EndType.Polygon);
        }

        internal override void Map(Func<Point64, Point64> map, double angle)
        {
            foreach (var contour in Polygon.Contours)
            {
                contour.Points = new Path64(contour.Points.Select(map));
            }
        }

        internal override IPCB_Primitive Copy()
        {
            var copy = (IPCB_Region)base.Copy();
            copy.Polygon = IPCB_GeometricPolygon.Of(Polygon.Paths());
            return copy;
        }
    }

    public class IPCB_Group : IPCB_Primitive
    {
        internal List<IPCB_Primitive> Children = new List<IPCB_Primitive>();

        protected IPCB_Group(TObjectId id) : base(id)
        {
        }

        internal IEnumerable<IPCB_Primitive> AllChildren()
        {
            return Children.ToList().SelectMany(c => new[] { c }.Concat(c is IPCB_Group g ? g.AllChildren() : Enumerable.Empty<IPCB_Primitive>()));
        }

        public void AddPCBObject(IPCB_Primitive primitive)
        {
            Board?.Objects.Remove(primitive);
            primitive.Owner?.Children.Remove(primitive);
            primitive.Owner = this;
            Children.Add(primitive);
        }

        public IPCB_GroupIterator GroupIterator_Create()
        {
            return new IPCB_GroupIterator(() => Children);
        }

        public void GroupIterator_Destroy(ref IPCB_GroupIterator iterator)
        {
            iterator = null;
        }

        public IPCB_Primitive ReplicateWithChildren()
        {
            var copy = (IPCB_Group)Copy();
            foreach (var child in Children)
            {
                copy.AddPCBObject(child is IPCB_Group g ? g.ReplicateWithChildren() : child.Copy());
            }

            return copy;
        }

        internal override IPCB_Primitive Copy()
        {
            var copy = (IPCB_Group)base.Copy();
            copy.Children = new List<IPCB_Primitive>();
            return copy;
        }

        internal override Paths64 Outline(int expansion, TV6_Layer layer)
        {
            return new Paths64(Children.SelectMany(c => c.Outline(expansion, c.Layer)));
        }

        internal override void Map(Func<Point64, Point64> map, double angle)
        {
            foreach (var child in Children)
            {
                child.Map(map, angle);
            }
        }
    }

    public static class IPCB_GroupHelper
    {
        public static IPCB_GroupIterator GroupIterator_Create(this IPCB_Group group) => group.GroupIterator_Create();
    }

    public class IPCB_Component : IPCB_Group, IPCB_PrimitiveParameters
    {
        public int XLocation, YLocation;
        public double Rotation;
        public string Pattern, FootprintDescription, SourceDesignItemID, SourceDescription;
        public IPCB_Text Name = new IPCB_Text { Designator = true }, Comment = new IPCB_Text();
        public TComponentKind ComponentKind;
        public bool PrimitiveLock, LockStrings, Moveable, NameOn = true;
        public readonly List<IPCB_Parameter> Parameters = new List<IPCB_Parameter>();

        public IPCB_Component() : base(TObjectId.eComponentObject)
        {
        }

        public IPCB_Text GetState_Name() => Name;
        public IPCB_Text GetState_Comment() => Comment;
        public string GetState_Pattern() => Pattern;
        public void SetState_Pattern(string value) => Pattern = value;
        public void SetState_FootprintDescription(string value) => FootprintDescription = value;
        public string GetState_SourceCompDesignItemID() => SourceDesignItemID;
        public string GetState_SourceDescription() => SourceDescription;
        public int GetState_XLocation() => XLocation;
        public int GetState_YLocation() => YLocation;
        public void SetState_XLocation(int value) => XLocation = value;
        public void SetState_YLocation(int value) => YLocation = value;
        public double GetState_Rotation() => Rotation;
        public TComponentKind GetState_ComponentKind() => ComponentKind;
        public void SetState_ComponentKind(TComponentKind value) => ComponentKind = value;
        public void SetState_PrimitiveLock(bool value) => PrimitiveLock = value;
        public void SetState_LockStrings(bool value) => LockStrings = value;
        public void SetState_Moveable(bool value) => Moveable = value;
        public void SetState_NameOn(bool value) => NameOn = value;
        public int Count() => Parameters.Count;
        public IPCB_Parameter GetParameterByIndex(int index) => Parameters[index];

        // Turns the component and its children about its location.
        public void SetState_Rotation(double value)
        {
            var center = new Point64(XLocation, YLocation);
            var angle = value - Rotation;
            base.Map(p => Turn(p, center, angle), angle);
            Rotation = value;
        }

        internal override void Map(Func<Point64, Point64> map, double angle)
        {
            var c = map(new Point64(XLocation, YLocation));
            XLocation = (int)c.X; YLocation = (int)c.Y;
            Rotation = (Rotation + angle) % 360;
            base.Map(map, angle);
        }

        internal override IPCB_Primitive Copy()
        {
            var copy = (IPCB_Component)base.Copy();
            copy.Name = (IPCB_Text)Name.Copy();
            copy.Comment = (IPCB_Text)Comment.Copy();
            return copy;
        }
    }

    public class IPCB_Polygon : IPCB_Group
    {
        public TPolyHatchStyle PolyHatchStyle;
        public bool RemoveDead;
        public int XLocation, YLocation, PointCount;
        public List<PolySegment> Segments = new List<PolySegment>();

        public IPCB_Polygon() : this(TObjectId.ePolyObject)
        {
        }

        protected IPCB_Polygon(TObjectId id) : base(id)
        {
        }

        public TPolyHatchStyle GetState_PolyHatchStyle() => PolyHatchStyle;
        public void SetState_PolyHatchStyle(TPolyHatchStyle value) => PolyHatchStyle = value;
        public void SetState_RemoveDead(bool value) => RemoveDead = value;
        public void SetState_XLocation(int value) => XLocation = value;
        public void SetState_YLocation(int value) => YLocation = value;
        public int GetState_PointCount() => PointCount;
        public void SetState_PointCount(int value) => PointCount = value;
        public IPolySegment GetState_Segments(int index) => Segments[index];

        public void SetState_Segments(int index, PolySegment segment)
        {
            while (Segments.Count <= index) Segments.Add(null);
            Segments[index] = segment;
        }

        internal override IPCB_Primitive Copy()
        {
            var copy = (IPCB_Polygon)base.Copy();
            copy.Segments = Segments.Select(s => s == null ? null : (PolySegment)s.Clone()).ToList();
            return copy;
        }

        internal Paths64 Shape()
        {
            // Only each segment's vertex is taken, up to PointCount, so an arc segment, which
            // Altium draws as an arc, becomes a straight edge.
            return new Paths64 { new Path64(Segments.Take(PointCount).Select(s => new Point64(s.Vx, s.Vy))) };
        }

        // Pours the polygon: one region over its whole shape, on its layer and net.
        public void Rebuild()
        {
            // Altium pours around other nets' objects with their clearances and follows the hatch
            // style and dead-copper removal; here the single region covers the whole shape, and
            // PolyHatchStyle and RemoveDead have no effect.
            Children.RemoveAll(c => c is IPCB_Region);
            AddPCBObject(new IPCB_Region { Layer = Layer, Net = Net, Polygon = IPCB_GeometricPolygon.Of(Shape()) });
        }

        internal override void Map(Func<Point64, Point64> map, double angle)
        {
            foreach (var s in Segments.Where(s => s != null))
            {
                var v = map(new Point64(s.Vx, s.Vy));
                s.Vx = (int)v.X; s.Vy = (int)v.Y;
            }

            base.Map(map, angle);
        }
    }

    public static class IPCB_PolygonHelper
    {
        public static TPolyHatchStyle GetState_PolyHatchStyle(this IPCB_Polygon polygon) => polygon.PolyHatchStyle;
    }

    public class IPCB_BoardOutline : IPCB_Polygon
    {
        public IPCB_BoardOutline() : base(TObjectId.eBoardOutlineObject)
        {
        }

        internal override Paths64 Outline(int expansion, TV6_Layer layer) => Shape();

        /// <summary>
        /// Empty, as is Validate below, where Altium refreshes the board outline after it changes.
        /// </summary>
        public void Invalidate()
        {
        }

        public void Validate()
        {
        }

    }

    public class IPCB_Contour
    {
        internal Path64 Points = new Path64();
        internal bool IsHole;

        public int GetState_Count() => Points.Count;

        // Point indexes wrap: index Count is the first point again.
        public int GetState_PointX(int index) => (int)Points[index % Points.Count].X;
        public int GetState_PointY(int index) => (int)Points[index % Points.Count].Y;
        public double GetState_Area() => Math.Abs(Clipper.Area(Points));

        public void AddPoint(int x, int y)
        {
            Points.Add(new Point64(x, y));
        }
    }

    public class IPCB_GeometricPolygon
    {
        internal readonly List<IPCB_Contour> Contours = new List<IPCB_Contour>();

        public int GetState_Count() => Contours.Count;
        public IPCB_Contour GetState_Contour(int index) => Contours[index];

        public void AddContour(IPCB_Contour contour)
        {
            Contours.Add(contour);
        }

        internal Paths64 Paths() => new Paths64(Contours.Select(c => new Path64(c.Points)));

        // The contours of the area the paths enclose (even-odd), outer contours and holes marked.
        internal static IPCB_GeometricPolygon Of(Paths64 paths)
        {
            var tree = new PolyTree64();
            var clipper = new Clipper64();
            clipper.AddSubject(paths);
            clipper.Execute(ClipType.Union, FillRule.EvenOdd, tree);
            var polygon = new IPCB_GeometricPolygon();
            polygon.Add(tree);
            return polygon;
        }

        private void Add(PolyPath64 node)
        {
            for (var i = 0; i < node.Count; i++)
            {
                var child = node.Child(i);
                Contours.Add(new IPCB_Contour { Points = child.Polygon, IsHole = child.IsHole });
                Add(child);
            }
        }
    }

    public static class IPCB_GeometricPolygonHelper
    {
        public static void AddContour(this IPCB_GeometricPolygon polygon, IPCB_Contour contour) => polygon.AddContour(contour);
        public static IPCB_Contour GetState_Contour(this IPCB_GeometricPolygon polygon, int index) => polygon.GetState_Contour(index);
    }

    public class IPCB_ContourUtilities
    {
        // Puts polygon (operation) contour into result.
        public void ClipSetContour(TSetOperation operation, IPCB_GeometricPolygon polygon, IPCB_Contour contour, IPCB_GeometricPolygon result)
        {
            var type = operation == TSetOperation.ePolygonSet_Union ? ClipType.Union : operation == TSetOperation.ePolygonSet_Intersection ? ClipType.Intersection : ClipType.Difference;
            var paths = Clipper.BooleanOp(type, Clipper.Union(polygon.Paths(), FillRule.EvenOdd), new Paths64 { contour.Points }, FillRule.NonZero);
            var polygonResult = IPCB_GeometricPolygon.Of(paths);
            result.Contours.Clear();
            result.Contours.AddRange(polygonResult.Contours);
        }
    }

    public class IPCB_ContourMaker
    {
        public IPCB_GeometricPolygon MakeContour(IPCB_Primitive primitive, int expansion, TV6_Layer layer)
        {
            return IPCB_GeometricPolygon.Of(primitive.Outline(expansion, layer));
        }
    }

    public static class IPCB_ContourMakerHelper
    {
        public static IPCB_GeometricPolygon MakeContour_1(this IPCB_ContourMaker maker, IPCB_Track track, int expansion, TV6_Layer layer) => maker.MakeContour(track, expansion, layer);
        public static IPCB_GeometricPolygon MakeContour_2(this IPCB_ContourMaker maker, IPCB_Pad pad, int expansion, TV6_Layer layer) => maker.MakeContour(pad, expansion, layer);
        public static IPCB_GeometricPolygon MakeContour_3(this IPCB_ContourMaker maker, IPCB_Fill fill, int expansion, TV6_Layer layer) => maker.MakeContour(fill, expansion, layer);
        public static IPCB_GeometricPolygon MakeContour_4(this IPCB_ContourMaker maker, IPCB_Via via, int expansion, TV6_Layer layer) => maker.MakeContour(via, expansion, layer);
        public static IPCB_GeometricPolygon MakeContour_5(this IPCB_ContourMaker maker, IPCB_Arc arc, int expansion, TV6_Layer layer) => maker.MakeContour(arc, expansion, layer);
        public static IPCB_GeometricPolygon MakeContour_6(this IPCB_ContourMaker maker, IPCB_Region region, int expansion, TV6_Layer layer) => maker.MakeContour(region, expansion, layer);
        /// <summary>
        /// A text's contour is its box here, not the outline of its glyphs as in Altium.
        /// </summary>
        public static IPCB_GeometricPolygon MakeContour_7(this IPCB_ContourMaker maker, IPCB_Text text, int expansion, TV6_Layer layer) => maker.MakeContour(text, expansion, layer);
    }
}
