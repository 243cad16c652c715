/* Select by click: a click on a board over a footprint selects the BOM row
   that lists it. Uses boards, boardPoint, findBomEntry and selectBomEntry from ibom.js. */

(function () {
  // True when the point lies inside the footprint's (rotated) bounding box.
  function insideBbox(fp, point) {
    var b = fp.bbox;
    if (!b || !b.pos || !b.size) {
      return false;
    }
    var a = deg2rad(b.angle || 0);
    var dx = point[0] - b.pos[0];
    var dy = point[1] - b.pos[1];
    // Undo the drawing rotation (ctx.rotate(-angle)).
    var x = dx * Math.cos(a) - dy * Math.sin(a);
    var y = dx * Math.sin(a) + dy * Math.cos(a);
    var rel = b.relpos || [-b.size[0] / 2, -b.size[1] / 2];
    return x >= rel[0] && x <= rel[0] + b.size[0] && y >= rel[1] && y <= rel[1] + b.size[1];
  }

  // Footprints under the point, those on the clicked side first, smallest first.
  function footprintsAt(side, point) {
    var hits = [];
    (pcbdata.footprints || []).forEach(function (fp, id) {
      if (insideBbox(fp, point)) {
        hits.push({ id: id, own: fp.layer === side, area: fp.bbox.size[0] * fp.bbox.size[1] });
      }
    });
    hits.sort(function (p, q) {
      return (q.own - p.own) || (p.area - q.area);
    });
    return hits.map(function (h) { return h.id; });
  }

  Object.keys(boards).forEach(function (side) {
    boards[side].hl.addEventListener('click', function (event) {
      var ids = footprintsAt(side, boardPoint(side, event));
      for (var i = 0; i < ids.length; i++) {
        var entry = findBomEntry(ids[i]);
        if (entry) {
          selectBomEntry(entry, true);
          return;
        }
      }
      selectBomEntry(null, false);
    });
  });
})();
