/*
 * Checks the JSON that the InteractiveBom model produces. The first test builds a minimal Data
 * object with one footprint, two silkscreen drawings, a bottom-side polygon and one BOM row. It
 * serializes that with Converter.Settings and parses it back, then checks key names, key order,
 * enum strings, the bare values of BOM cells and which members are left out. The second test
 * serializes Config with JsonConvert's default settings and checks its property names and their
 * order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeldeRen.InteractiveBom;
using Xunit;

namespace TeldeRen.Tests
{
    public class InteractiveBomTests
    {
        [Fact]
        public void PcbdataFollowsInteractiveHtmlBomLayout()
        {
            // The test adds directly to Footprints, Drawings.Silkscreen.F, Tracks.B and Bom.Both,
            // so a new Data must already hold these collections.
            var data = new Data();
            data.Footprints.Add(new Footprint
            {
                Ref = "R1",
                Bbox = new Bbox { Pos = new List<double> { 1, 2 }, Relpos = new List<double> { -0.5, -0.5 }, Size = new List<double> { 1, 1 }, Angle = 90 },
                Pads = new List<Pad> { new Pad { Layers = new List<Layer> { Layer.F }, Pos = new List<double> { 1, 2 }, Size = new List<double> { 1, 1 }, Shape = Shape.Rect, Type = PadType.Smd, Pin1 = 1, Net = "GND" } },
                Drawings = new List<object>(),
                Layer = Layer.F
            });
            data.Drawings.Silkscreen.F.Add(new Primitive { Type = BType.Segment, Start = new List<double> { 0, 0 }, End = new List<double> { 1, 0 }, Width = 0.1, Net = "No Net" });
            data.Drawings.Silkscreen.F.Add(new Primitive { Type = BType.Arc, Start = new List<double> { 0, 0 }, Width = 0.1, Radius = 2, Startangle = 0, Endangle = 90 });
            data.Tracks.B.Add(new Primitive { Type = BType.Polygon, Pos = new List<double> { 0, 0 }, Angle = new List<long> { 0 }, Polygons = new List<List<List<double>>> { new List<List<double>> { new List<double> { 0, 0 }, new List<double> { 1, 1 } } }, isref = "1" });
            // One BOM row: quantity, value, footprint, [reference, id] pairs and one extra field.
            // Each cell sets just one of its alternatives.
            data.Bom.Both.Add(new List<BomB>
            {
                new BomB { Integer = 2 },
                new BomB { String = "10k" },
                new BomB { String = "0603" },
                new BomB { AnythingArrayArray = new List<List<BB>> { new List<BB> { new BB { String = "R1" }, new BB { Integer = 0 } }, new List<BB> { new BB { String = "R2" }, new BB { Integer = 1 } } } },
                new BomB { AnythingArray = new List<BB> { new BB { String = "1%" } } }
            });

            var sw = new StringWriter();
            // Every assertion below depends on Converter.Settings: the enum spellings, the renamed
            // keys and the omitted nulls.
            JsonSerializer.Create(Converter.Settings).Serialize(sw, data);
            var json = JObject.Parse(sw.ToString());

            // DeepEquals shows that the BomB and BB wrappers vanish and each cell is written as
            // its bare number, string or array.
            Assert.True(JToken.DeepEquals(JArray.Parse("[2,\"10k\",\"0603\",[[\"R1\",0],[\"R2\",1]],[\"1%\"]]"), json["bom"]["both"][0]));
            // Order is compared, not only presence: all four sides appear although only both was
            // filled.
            Assert.Equal(new[] { "both", "F", "B", "skipped" }, ((JObject)json["bom"]).Properties().Select(p => p.Name));
            // edges_bbox is written with these four keys in this order although the test never
            // sets it.
            Assert.Equal(new[] { "minx", "miny", "maxx", "maxy" }, ((JObject)json["edges_bbox"]).Properties().Select(p => p.Name));

            var footprint = json["footprints"][0];
            var pad = footprint["pads"][0];
            Assert.Equal("F", (string)footprint["layer"]);
            Assert.Equal(90, (long)footprint["bbox"]["angle"]);
            // Shape.Rect and PadType.Smd come out in lower case, while Layer.F stays "F".
            Assert.Equal(new[] { "rect", "smd", "F" }, new[] { (string)pad["shape"], (string)pad["type"], (string)pad["layers"].Single() });
            Assert.Equal(1, (int)pad["pin1"]);

            var segment = json["drawings"]["silkscreen"]["F"][0];
            var arc = json["drawings"]["silkscreen"]["F"][1];
            var polygon = json["tracks"]["B"][0];
            Assert.Equal(new[] { "segment", "arc", "polygon" }, new[] { (string)segment["type"], (string)arc["type"], (string)polygon["type"] });
            Assert.Equal(new[] { 2.0, 0, 90 }, new[] { (double)arc["radius"], (double)arc["startangle"], (double)arc["endangle"] });
            // The isref member is written under the key "ref".
            Assert.Equal("1", (string)polygon["ref"]);

            // Null members are left out; empty sides are still written.
            Assert.Null(segment["radius"]);
            // The segment never sets isref, so no ref key is written for it.
            Assert.Null(segment["ref"]);
            Assert.Null(arc["end"]);
            Assert.Null(json["nets"]);
            Assert.Null(json["font_data"]);
            Assert.NotNull(json["drawings"]["fabrication"]["B"]);
        }

        [Fact]
        public void ConfigKeepsLowerCaseNames()
        {
            // Plain JsonConvert defaults are used here, not Converter.Settings.
            var json = JObject.Parse(JsonConvert.SerializeObject(new Config { layer_view = "F", highlight_pin1 = true }));

            // All eight properties appear, in declaration order, although only two were set; names
            // such as hiddenColumns keep their declared casing.
            Assert.Equal(new[] { "fields", "dark_mode", "show_fabrication", "extra_fields", "layer_view", "highlight_pin1", "hiddenColumns", "groupdes" }, json.Properties().Select(p => p.Name));
            Assert.Equal("F", (string)json["layer_view"]);
            Assert.True((bool)json["highlight_pin1"]);
        }
    }
}
