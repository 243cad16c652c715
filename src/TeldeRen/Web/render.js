/* Drawing of the board on a canvas. Coordinates are in mm with y pointing down;
   the caller sets the transform (the back side is mirrored horizontally). */

var colorNames = [
  'pcb-edge-color', 'pad-color', 'pad-color-highlight', 'pad-color-highlight-both',
  'pin1-outline-color', 'pin1-outline-color-highlight', 'pin1-outline-color-highlight-both',
  'silkscreen-edge-color', 'silkscreen-polygon-color', 'silkscreen-text-color',
  'fabrication-edge-color', 'fabrication-polygon-color', 'fabrication-text-color',
  'track-color', 'track-color-highlight', 'zone-color', 'zone-color-highlight'
];

function readColors() {
  var colors = {};
  colorNames.forEach(function (name) {
    colors[name] = cssColor('--' + name);
  });
  return colors;
}

// The list of one side of a {F: [...], B: [...]} object, or [] when absent.
function sideList(obj, side) {
  return obj && Array.isArray(obj[side]) ? obj[side] : [];
}

function padOnSide(pad, side) {
  return pad.type === 'th' || (pad.layers || []).indexOf(side) >= 0;
}

function polygonsPath(ctx, polygons) {
  (polygons || []).forEach(function (poly) {
    poly.forEach(function (p, i) {
      if (i === 0) {
        ctx.moveTo(p[0], p[1]);
      } else {
        ctx.lineTo(p[0], p[1]);
      }
    });
    ctx.closePath();
  });
}

function drawPolygons(ctx, d, color) {
  ctx.save();
  if (d.pos) {
    ctx.translate(d.pos[0], d.pos[1]);
  }
  ctx.rotate(-deg2rad(angleOf(d.angle)));
  ctx.beginPath();
  polygonsPath(ctx, d.polygons);
  ctx.fillStyle = color;
  ctx.fill('evenodd');
  ctx.restore();
}

// Draws one drawing: segment, arc, circle, rect (stroked) or polygon (filled).
function drawDrawing(ctx, d, edgeColor, polygonColor, minWidth) {
  if (d.type === 'polygon' || (!d.type && d.polygons)) {
    drawPolygons(ctx, d, polygonColor);
    return;
  }
  var type = d.type || (d.radius !== undefined ? 'arc' : 'segment');
  ctx.beginPath();
  if (type === 'segment') {
    ctx.moveTo(d.start[0], d.start[1]);
    ctx.lineTo(d.end[0], d.end[1]);
  } else if (type === 'arc') {
    var c = d.center || d.start;
    ctx.arc(c[0], c[1], d.radius, deg2rad(d.startangle), deg2rad(d.endangle));
  } else if (type === 'circle') {
    ctx.arc(d.start[0], d.start[1], d.radius, 0, 2 * Math.PI);
    if (d.filled) {
      ctx.fillStyle = edgeColor;
      ctx.fill();
    }
  } else if (type === 'rect') {
    ctx.rect(d.start[0], d.start[1], d.end[0] - d.start[0], d.end[1] - d.start[1]);
  } else {
    return;
  }
  ctx.lineCap = 'round';
  ctx.lineJoin = 'round';
  ctx.lineWidth = Math.max(d.width || 0, minWidth);
  ctx.strokeStyle = edgeColor;
  ctx.stroke();
}

function roundRectPath(ctx, x, y, w, h, r) {
  r = Math.max(0, Math.min(r, w / 2, h / 2));
  ctx.moveTo(x + r, y);
  ctx.arcTo(x + w, y, x + w, y + h, r);
  ctx.arcTo(x + w, y + h, x, y + h, r);
  ctx.arcTo(x, y + h, x, y, r);
  ctx.arcTo(x, y, x + w, y, r);
  ctx.closePath();
}

function padShapePath(ctx, shape, w, h, radius) {
  if (shape === 'circle') {
    ctx.arc(0, 0, w / 2, 0, 2 * Math.PI);
  } else if (shape === 'oval') {
    roundRectPath(ctx, -w / 2, -h / 2, w, h, Math.min(w, h) / 2);
  } else if (shape === 'roundrect') {
    roundRectPath(ctx, -w / 2, -h / 2, w, h, radius || 0);
  } else {
    ctx.rect(-w / 2, -h / 2, w, h);
  }
}

// Fills the pad, or strokes its outline when lineWidth is given.
function drawPad(ctx, pad, color, lineWidth) {
  if (!pad.pos || !pad.size) {
    return;
  }
  ctx.save();
  ctx.translate(pad.pos[0], pad.pos[1]);
  ctx.rotate(-deg2rad(pad.angle || 0));
  if (pad.offset) {
    ctx.translate(pad.offset[0], pad.offset[1]);
  }
  ctx.beginPath();
  if (pad.shape === 'custom' && pad.polygons) {
    polygonsPath(ctx, pad.polygons);
  } else {
    padShapePath(ctx, pad.shape, pad.size[0], pad.size[1], pad.radius);
  }
  if (lineWidth) {
    ctx.lineWidth = lineWidth;
    ctx.strokeStyle = color;
    ctx.stroke();
  } else {
    ctx.fillStyle = color;
    ctx.fill('evenodd');
  }
  ctx.restore();
}

// Cuts the drill hole of a through-hole pad out of what is drawn below it.
function cutPadHole(ctx, pad) {
  if (pad.type !== 'th' || !pad.drillsize || !pad.pos) {
    return;
  }
  ctx.save();
  ctx.globalCompositeOperation = 'destination-out';
  ctx.translate(pad.pos[0], pad.pos[1]);
  ctx.rotate(-deg2rad(pad.angle || 0));
  ctx.beginPath();
  padShapePath(ctx, pad.drillshape === 'circle' ? 'circle' : 'oval', pad.drillsize[0], pad.drillsize[1]);
  ctx.fill();
  ctx.restore();
}

// Footprint drawings may be plain drawings or {layer, drawing} items.
function drawFootprintDrawings(ctx, fp, side, color, px) {
  (fp.drawings || []).forEach(function (item) {
    var d = item.drawing || item;
    var layer = item.layer || fp.layer;
    if (layer === side && d) {
      drawDrawing(ctx, d, color, color, px);
    }
  });
}

function drawLayerDrawings(ctx, list, prefix, colors, px) {
  list.forEach(function (d) {
    if (d.type === 'text') {
      return;
    }
    var text = d.ref || d.val;  // strokes of designator or comment texts
    var edge = colors[prefix + (text ? '-text-color' : '-edge-color')];
    var poly = colors[prefix + (text ? '-text-color' : '-polygon-color')];
    drawDrawing(ctx, d, edge, poly, px);
  });
}

// Draws the static picture of one side; px is the size of one screen pixel in mm.
function drawBoard(ctx, side, colors, px) {
  sideList(pcbdata.zones, side).forEach(function (z) {
    drawPolygons(ctx, z, colors['zone-color']);
  });
  sideList(pcbdata.tracks, side).forEach(function (t) {
    drawDrawing(ctx, t, colors['track-color'], colors['track-color'], px);
  });
  var footprints = pcbdata.footprints || [];
  footprints.forEach(function (fp) {
    drawFootprintDrawings(ctx, fp, side, colors['pad-color'], px);
    (fp.pads || []).forEach(function (pad) {
      if (padOnSide(pad, side)) {
        drawPad(ctx, pad, colors['pad-color']);
        if (config.highlight_pin1 && pad.pin1) {
          drawPad(ctx, pad, colors['pin1-outline-color'], 2 * px);
        }
      }
    });
  });
  footprints.forEach(function (fp) {
    (fp.pads || []).forEach(function (pad) {
      cutPadHole(ctx, pad);
    });
  });
  (pcbdata.edges || []).forEach(function (e) {
    drawDrawing(ctx, e, colors['pcb-edge-color'], colors['pcb-edge-color'], px);
  });
  var drawings = pcbdata.drawings || {};
  if (config.show_fabrication) {
    drawLayerDrawings(ctx, sideList(drawings.fabrication, side), 'fabrication', colors, px);
  }
  drawLayerDrawings(ctx, sideList(drawings.silkscreen, side), 'silkscreen', colors, px);
}

function drawFootprintBbox(ctx, fp, color, px) {
  var b = fp.bbox;
  if (!b || !b.pos || !b.size) {
    return;
  }
  ctx.save();
  ctx.translate(b.pos[0], b.pos[1]);
  ctx.rotate(-deg2rad(b.angle || 0));
  if (b.relpos) {
    ctx.translate(b.relpos[0], b.relpos[1]);
  }
  ctx.beginPath();
  ctx.rect(0, 0, b.size[0], b.size[1]);
  ctx.globalAlpha = 0.2;
  ctx.fillStyle = color;
  ctx.fill();
  ctx.globalAlpha = 1;
  ctx.lineWidth = px;
  ctx.strokeStyle = color;
  ctx.stroke();
  ctx.restore();
}

// Draws the highlight layer: copper of the highlighted net, then the footprints
// that are hovered or selected ("both" colours when a footprint is both).
function drawHighlights(ctx, side, colors, px, state) {
  if (state.net) {
    sideList(pcbdata.zones, side).forEach(function (z) {
      if (z.net === state.net) {
        drawPolygons(ctx, z, colors['zone-color-highlight']);
      }
    });
    sideList(pcbdata.tracks, side).forEach(function (t) {
      if (t.net === state.net) {
        drawDrawing(ctx, t, colors['track-color-highlight'], colors['track-color-highlight'], px);
      }
    });
  }
  var footprints = pcbdata.footprints || [];
  footprints.forEach(function (fp, id) {
    var hovered = state.hovered.indexOf(id) >= 0;
    var selected = state.selected.indexOf(id) >= 0;
    var both = hovered && selected;
    var padColor = colors[both ? 'pad-color-highlight-both' : 'pad-color-highlight'];
    var pinColor = colors[both ? 'pin1-outline-color-highlight-both' : 'pin1-outline-color-highlight'];
    var lit = hovered || selected;
    if (lit && fp.layer === side) {
      drawFootprintBbox(ctx, fp, padColor, px);
    }
    (fp.pads || []).forEach(function (pad) {
      if (!padOnSide(pad, side)) {
        return;
      }
      if (lit) {
        drawPad(ctx, pad, padColor);
        if (config.highlight_pin1 && pad.pin1) {
          drawPad(ctx, pad, pinColor, 3 * px);
        }
      } else if (state.net && pad.net === state.net) {
        drawPad(ctx, pad, colors['pad-color-highlight']);
      }
    });
  });
  footprints.forEach(function (fp) {
    (fp.pads || []).forEach(function (pad) {
      cutPadHole(ctx, pad);
    });
  });
}
