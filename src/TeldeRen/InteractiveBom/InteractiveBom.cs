/*
 * Plain classes whose JsonProperty names give the keys of the page data, with Data as the root and
 * per-side content kept in lists keyed "F" and "B". Enums are written as strings by
 * StringEnumConverter, in camel case where the attribute asks for it. The union-like BomB and BB
 * cells become bare JSON values only through the write-only converters in Converter.
 * Converter.Settings must therefore be used when serializing, and that same setting drops
 * properties whose value is null. Config carries no JsonProperty, so its keys are its property
 * names exactly as spelled.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

// Page data of the interactive HTML BOM, in the layout the InteractiveHtmlBom page reads
// (pcbdata and config).
namespace TeldeRen.InteractiveBom
{
    /// <summary>
    /// Most collections start out empty, so builders can add to them without null checks. Nets and
    /// FontData start as null and are left out of the JSON until they are assigned.
    /// </summary>
    public class Data
    {
        [JsonProperty("edges_bbox")]
        public EdgesBbox EdgesBbox { get; set; } = new EdgesBbox();

        [JsonProperty("edges")]
        public List<Edge> Edges { get; set; } = new List<Edge>();

        [JsonProperty("drawings")]
        public Drawings Drawings { get; set; } = new Drawings();

        [JsonProperty("footprints")]
        public List<Footprint> Footprints { get; set; } = new List<Footprint>();

        [JsonProperty("metadata")]
        public Metadata Metadata { get; set; } = new Metadata();

        [JsonProperty("bom")]
        public Bom Bom { get; set; } = new Bom();

        [JsonProperty("tracks")]
        public Tracks Tracks { get; set; } = new Tracks();

        [JsonProperty("zones")]
        public Zones Zones { get; set; } = new Zones();

        [JsonProperty("nets")]
        public List<string> Nets { get; set; }

        [JsonProperty("font_data")]
        public Dictionary<string, FontDatum> FontData { get; set; }
    }

    public class EdgesBbox
    {
        [JsonProperty("minx")]
        public double Minx { get; set; }

        [JsonProperty("miny")]
        public double Miny { get; set; }

        [JsonProperty("maxx")]
        public double Maxx { get; set; }

        [JsonProperty("maxy")]
        public double Maxy { get; set; }
    }

    /// <summary>
    /// Radius and the two angles are nullable, so under Converter.Settings an edge writes them only
    /// when they are set.
    /// </summary>
    public class Edge
    {
        [JsonProperty("type")]
        public BType Type { get; set; }

        [JsonProperty("start")]
        public List<double> Start { get; set; }

        [JsonProperty("end")]
        public List<double> End { get; set; }

        [JsonProperty("width")]
        public double Width { get; set; }

        [JsonProperty("radius")]
        public double? Radius { get; set; }

        [JsonProperty("startangle")]
        public int? Startangle { get; set; }

        [JsonProperty("endangle")]
        public int? Endangle { get; set; }
    }

    /// <summary>
    /// Silkscreen and fabrication drawings have the same shape, one list of primitives per side.
    /// </summary>
    public class Drawings
    {
        [JsonProperty("silkscreen")]
        public Fabrication Silkscreen { get; set; } = new Fabrication();

        [JsonProperty("fabrication")]
        public Fabrication Fabrication { get; set; } = new Fabrication();
    }

    public class Fabrication
    {
        [JsonProperty("F")]
        public List<Primitive> F { get; set; } = new List<Primitive>();

        [JsonProperty("B")]
        public List<Primitive> B { get; set; } = new List<Primitive>();
    }

    public class Tracks
    {
        [JsonProperty("F")]
        public List<Primitive> F { get; set; } = new List<Primitive>();

        [JsonProperty("B")]
        public List<Primitive> B { get; set; } = new List<Primitive>();
    }

    public class Zones
    {
        [JsonProperty("F")]
        public List<Zone> F { get; set; } = new List<Zone>();

        [JsonProperty("B")]
        public List<Zone> B { get; set; } = new List<Zone>();
    }

    public class Zone
    {
        [JsonProperty("net")]
        public string Net { get; set; }

        /// <summary>
        /// Each polygon is a list of points, and each point is a list of doubles.
        /// </summary>
        [JsonProperty("polygons")]
        public List<List<List<double>>> Polygons { get; set; }
    }

    // A drawing (segment, arc or polygon) of a silkscreen, fabrication or track layer.
    public class Primitive
    {
        [JsonProperty("type")]
        public BType Type { get; set; }

        [JsonProperty("start")]
        public List<double> Start { get; set; }

        [JsonProperty("end")]
        public List<double> End { get; set; }

        [JsonProperty("width")]
        public double Width { get; set; }

        [JsonProperty("net")]
        public string Net { get; set; }

        [JsonProperty("radius")]
        public double? Radius { get; set; }

        [JsonProperty("startangle")]
        public int? Startangle { get; set; }

        [JsonProperty("endangle")]
        public int? Endangle { get; set; }

        [JsonProperty("pos")]
        public List<double> Pos { get; set; }

        /// <summary>
        /// Unlike the nullable int angles above, this is a list of longs.
        /// </summary>
        [JsonProperty("angle")]
        public List<long> Angle { get; set; }

        [JsonProperty("polygons")]
        public List<List<List<double>>> Polygons { get; set; }

        /// <summary>
        /// The C# names differ from the keys; the attribute alone decides that these are written as
        /// "ref" and "val".
        /// </summary>
        [JsonProperty("ref")]
        public string isref { get; set; }

        [JsonProperty("val")]
        public string isval { get; set; }
    }

    public class Footprint
    {
        [JsonProperty("ref")]
        public string Ref { get; set; }

        [JsonProperty("bbox")]
        public Bbox Bbox { get; set; }

        [JsonProperty("pads")]
        public List<Pad> Pads { get; set; }

        /// <summary>
        /// Declared as object, so each drawing is serialized by its runtime type.
        /// </summary>
        [JsonProperty("drawings")]
        public List<object> Drawings { get; set; }

        /// <summary>
        /// Written as "F" or "B" because Layer uses StringEnumConverter without a naming strategy.
        /// </summary>
        [JsonProperty("layer")]
        public Layer Layer { get; set; }
    }

    public class Bbox
    {
        [JsonProperty("pos")]
        public List<double> Pos { get; set; }

        [JsonProperty("relpos")]
        public List<double> Relpos { get; set; }

        [JsonProperty("size")]
        public List<double> Size { get; set; }

        [JsonProperty("angle")]
        public long Angle { get; set; }
    }

    public class Pad
    {
        [JsonProperty("layers")]
        public List<Layer> Layers { get; set; }

        [JsonProperty("pos")]
        public List<double> Pos { get; set; }

        [JsonProperty("size")]
        public List<double> Size { get; set; }

        /// <summary>
        /// Angle and HoleAngle are not nullable, so they are always written, as 0 when never set.
        /// </summary>
        [JsonProperty("angle")]
        public int Angle { get; set; }

        [JsonProperty("holeangle")]
        public int HoleAngle { get; set; }

        /// <summary>
        /// The enum fields of a pad are always written; an unset pad gives "circle", "smd" and
        /// "circle" for shape, type and drill shape, the first member of each enum.
        /// </summary>
        [JsonProperty("shape")]
        public Shape Shape { get; set; }

        [JsonProperty("type")]
        public PadType Type { get; set; }

        [JsonProperty("drillsize")]
        public List<double> Drillsize { get; set; }

        [JsonProperty("drillshape")]
        public Drillshape Drillshape { get; set; }

        [JsonProperty("offset")]
        public List<double> Offset { get; set; }

        /// <summary>
        /// Null when there is no pin-1 marking, and then omitted from the JSON.
        /// </summary>
        [JsonProperty("pin1")]
        public int? Pin1 { get; set; }

        [JsonProperty("net")]
        public string Net { get; set; }
    }

    public class Metadata
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("revision")]
        public string Revision { get; set; }

        [JsonProperty("company")]
        public string Company { get; set; }

        [JsonProperty("date")]
        public string Date { get; set; }
    }

    // A BOM row is [qty, value, footprint, [[ref, id]...], [extra field values...]].
    public class Bom
    {
        [JsonProperty("both")]
        public List<List<BomB>> Both { get; set; } = new List<List<BomB>>();

        [JsonProperty("F")]
        public List<List<BomB>> F { get; set; } = new List<List<BomB>>();

        [JsonProperty("B")]
        public List<List<BomB>> B { get; set; } = new List<List<BomB>>();

        /// <summary>
        /// Skipped entries are plain integers, not BomB cells.
        /// </summary>
        [JsonProperty("skipped")]
        public List<long> Skipped { get; set; } = new List<long>();
    }

    // One cell of a BOM row; written as the one value it holds.
    public class BomB
    {
        /// <summary>
        /// The converter checks these in order Integer, String, AnythingArray, AnythingArrayArray
        /// and writes only the first one set; a cell holding both 3 and "x" writes 3.
        /// </summary>
        public long? Integer { get; set; }
        public string String { get; set; }
        public List<BB> AnythingArray { get; set; }
        public List<List<BB>> AnythingArrayArray { get; set; }
    }

    // One item of a BOM cell array; written as the one value it holds.
    public class BB
    {
        /// <summary>
        /// Integer wins over String when both are set; a cell with neither is written as null.
        /// </summary>
        public long? Integer { get; set; }
        public string String { get; set; }
    }

    public class FontDatum
    {
        [JsonProperty("l")]
        public List<List<List<double>>> L { get; set; }

        [JsonProperty("w")]
        public double W { get; set; }
    }

    public static class FontData
    {
        public static readonly string[] newstroke_font = new string[0];
    }

    /// <summary>
    /// Keys come from these snake_case and camelCase property names as they stand; layer_view
    /// starts as "FB" and the lists start empty.
    /// </summary>
    public class Config
    {
        public List<string> fields { get; set; } = new List<string>();
        public bool dark_mode { get; set; }
        public bool show_fabrication { get; set; }
        public List<string> extra_fields { get; set; } = new List<string>();
        public string layer_view { get; set; } = "FB";
        public bool highlight_pin1 { get; set; }
        public List<string> hiddenColumns { get; set; } = new List<string>();
        public bool groupdes { get; set; }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum Layer
    {
        F,
        B
    }

    /// <summary>
    /// This enum has no converter attribute, so Json.NET writes it as its number, 0 for Both.
    /// </summary>
    public enum BomSide
    {
        Both,
        F,
        B
    }

    /// <summary>
    /// CamelCaseNamingStrategy writes "arc", "polygon" and "segment".
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter), typeof(CamelCaseNamingStrategy))]
    public enum BType
    {
        Arc,
        Polygon,
        Segment
    }

    /// <summary>
    /// Written as "circle", "oval" and "rect".
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter), typeof(CamelCaseNamingStrategy))]
    public enum Shape
    {
        Circle,
        Oval,
        Rect
    }

    /// <summary>
    /// Written as "smd" and "th".
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter), typeof(CamelCaseNamingStrategy))]
    public enum PadType
    {
        Smd,
        Th
    }

    /// <summary>
    /// Written as "circle" and "oblong".
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter), typeof(CamelCaseNamingStrategy))]
    public enum Drillshape
    {
        Circle,
        Oblong
    }

    /// <summary>
    /// Without these settings Json.NET writes a BomB as an object with four properties instead of
    /// the bare value the page expects.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// NullValueHandling.Ignore applies to object properties only; a null item inside a list is
        /// still written as null.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new BomBConverter(), new BBConverter() }
        };

        /// <summary>
        /// Write-only: with CanRead false, Json.NET falls back to its default handling when
        /// reading, and ReadJson throws only if it is called directly.
        /// </summary>
        private class BomBConverter : JsonConverter<BomB>
        {
            public override bool CanRead => false;

            public override BomB ReadJson(JsonReader reader, Type objectType, BomB existingValue, bool hasExistingValue, JsonSerializer serializer) => throw new NotSupportedException();

            public override void WriteJson(JsonWriter writer, BomB value, JsonSerializer serializer)
            {
                if (value.Integer != null)
                {
                    writer.WriteValue(value.Integer.Value);
                }
                else if (value.String != null)
                {
                    writer.WriteValue(value.String);
                }
                else if (value.AnythingArray != null)
                {
                    // The serializer passed in carries the same converters, so each BB item is
                    // written through BBConverter.
                    serializer.Serialize(writer, value.AnythingArray);
                }
                else if (value.AnythingArrayArray != null)
                {
                    serializer.Serialize(writer, value.AnythingArrayArray);
                }
                else
                {
                    // A cell with no member set becomes a JSON null inside its row rather than
                    // being dropped.
                    writer.WriteNull();
                }
            }
        }

        private class BBConverter : JsonConverter<BB>
        {
            public override bool CanRead => false;

            public override BB ReadJson(JsonReader reader, Type objectType, BB existingValue, bool hasExistingValue, JsonSerializer serializer) => throw new NotSupportedException();

            public override void WriteJson(JsonWriter writer, BB value, JsonSerializer serializer)
            {
                if (value.Integer != null)
                {
                    writer.WriteValue(value.Integer.Value);
                }
                else if (value.String != null)
                {
                    writer.WriteValue(value.String);
                }
                else
                {
                    writer.WriteNull();
                }
            }
        }
    }
}
