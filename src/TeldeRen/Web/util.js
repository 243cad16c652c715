/* Small helpers shared by the BOM page scripts. */

function deg2rad(deg) {
  return deg * Math.PI / 180;
}

// Angles of polygons may come as a number or as a one-element array.
function angleOf(value) {
  if (Array.isArray(value)) {
    value = value[0];
  }
  return Number(value) || 0;
}

function cssColor(name) {
  var div = document.getElementById('topmostdiv');
  return getComputedStyle(div).getPropertyValue(name).trim();
}

// edges_bbox may hold miny > maxy (y is negated in the data): return min/max.
function normalisedBbox(box) {
  box = box || {};
  var r = {
    minx: Math.min(box.minx || 0, box.maxx || 0),
    maxx: Math.max(box.minx || 0, box.maxx || 0),
    miny: Math.min(box.miny || 0, box.maxy || 0),
    maxy: Math.max(box.miny || 0, box.maxy || 0)
  };
  if (r.maxx - r.minx <= 0) {
    r.maxx = r.minx + 1;
  }
  if (r.maxy - r.miny <= 0) {
    r.maxy = r.miny + 1;
  }
  return r;
}

// Compare strings so that "R2" sorts before "R10".
function naturalCompare(a, b) {
  var ra = String(a).match(/(\d+|\D+)/g) || [];
  var rb = String(b).match(/(\d+|\D+)/g) || [];
  for (var i = 0; i < Math.min(ra.length, rb.length); i++) {
    var x = ra[i];
    var y = rb[i];
    if (x === y) {
      continue;
    }
    var nx = /^\d/.test(x);
    var ny = /^\d/.test(y);
    if (nx && ny) {
      return parseInt(x, 10) - parseInt(y, 10) || x.length - y.length;
    }
    var lx = x.toLowerCase();
    var ly = y.toLowerCase();
    if (lx !== ly) {
      return lx < ly ? -1 : 1;
    }
    return x < y ? -1 : 1;
  }
  return ra.length - rb.length;
}

// "R1, R2, R3, R5" -> "R1-R3, R5"; runs of three or more become a range.
function groupReferences(refs) {
  var sorted = refs.slice().sort(naturalCompare);
  var out = [];
  var i = 0;
  while (i < sorted.length) {
    var m = /^(.*?)(\d+)$/.exec(sorted[i]);
    var j = i;
    if (m) {
      while (j + 1 < sorted.length) {
        var n = /^(.*?)(\d+)$/.exec(sorted[j + 1]);
        if (!n || n[1] !== m[1] || parseInt(n[2], 10) !== parseInt(m[2], 10) + (j + 1 - i)) {
          break;
        }
        j++;
      }
    }
    if (j - i >= 2) {
      out.push(sorted[i] + '-' + sorted[j]);
    } else {
      for (var k = i; k <= j; k++) {
        out.push(sorted[k]);
      }
    }
    i = j + 1;
  }
  return out.join(', ');
}
