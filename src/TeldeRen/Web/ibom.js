/* Interactive BOM page: builds the table from `config` and `pcbdata`,
   draws both sides of the board and highlights the footprints of a row. */

var boards = {};          // side ("F" or "B") -> {div, bg, hl, transform}
var bomEntries = [];      // shown rows: {row, tr, ids}
var hoveredEntry = null;
var selectedEntry = null;
var highlightedNet = null;
var boardColors = {};
var boardBox = null;

function shownSides() {
  if (config.layer_view === 'F') {
    return ['F'];
  }
  if (config.layer_view === 'B') {
    return ['B'];
  }
  return ['F', 'B'];
}

function currentBom() {
  var bom = pcbdata.bom || {};
  if (config.layer_view === 'F') {
    return bom.F || [];
  }
  if (config.layer_view === 'B') {
    return bom.B || [];
  }
  return bom.both || [];
}

function showTitle() {
  var meta = pcbdata.metadata || {};
  var title = meta.title || 'Interactive BOM';
  document.title = title;
  document.getElementById('title').textContent = title;
  document.getElementById('subtitle').textContent = [meta.revision, meta.company, meta.date]
    .filter(function (s) { return s; }).join('  |  ');
}

/* ---- BOM table ---- */

function buildBomHeader() {
  var tr = document.createElement('tr');
  ['#'].concat(bomColumns()).forEach(function (name) {
    var th = document.createElement('th');
    th.textContent = name;
    tr.appendChild(th);
  });
  var head = document.getElementById('bomhead');
  head.innerHTML = '';
  head.appendChild(tr);
}

function buildBomTable() {
  buildBomHeader();
  var columns = bomColumns();
  var rows = currentBom();
  var body = document.getElementById('bombody');
  body.innerHTML = '';
  var previous = selectedEntry;
  bomEntries = [];
  hoveredEntry = null;
  selectedEntry = null;
  rows.forEach(function (row) {
    var tr = document.createElement('tr');
    var entry = { row: row, tr: tr, ids: bomFootprintIds(row) };
    [bomEntries.length + 1].concat(columns.map(function (name) {
      return bomFieldValue(row, name);
    })).forEach(function (value) {
      var td = document.createElement('td');
      td.textContent = value == null ? '' : value;
      tr.appendChild(td);
    });
    tr.onmouseenter = function () { hoverBomEntry(entry); };
    tr.onmouseleave = function () { hoverBomEntry(null); };
    tr.onclick = function () {
      selectBomEntry(selectedEntry === entry ? null : entry, false);
    };
    if (previous && previous.row === row) {
      selectedEntry = entry;
      tr.classList.add('selected');
    }
    bomEntries.push(entry);
    body.appendChild(tr);
  });
  redrawHighlights();
}

function hoverBomEntry(entry) {
  if (hoveredEntry) {
    hoveredEntry.tr.classList.remove('highlighted');
  }
  hoveredEntry = entry;
  if (entry) {
    entry.tr.classList.add('highlighted');
  }
  redrawHighlights();
}

function selectBomEntry(entry, scroll) {
  if (selectedEntry) {
    selectedEntry.tr.classList.remove('selected');
  }
  selectedEntry = entry;
  if (entry) {
    entry.tr.classList.add('selected');
    if (scroll) {
      entry.tr.scrollIntoView({ block: 'nearest' });
    }
  }
  redrawHighlights();
}

// The shown row that lists the footprint with this index, or null.
function findBomEntry(footprintId) {
  for (var i = 0; i < bomEntries.length; i++) {
    if (bomEntries[i].ids.indexOf(footprintId) >= 0) {
      return bomEntries[i];
    }
  }
  return null;
}

/* ---- Board canvases ---- */

function computeTransform(side, width, height) {
  var b = boardBox;
  var bw = b.maxx - b.minx;
  var bh = b.maxy - b.miny;
  var s = Math.min(width / bw, height / bh) * 0.95;
  return {
    s: s,
    flip: side === 'B' ? -1 : 1,
    x0: (width - bw * s) / 2 - (side === 'B' ? -b.maxx : b.minx) * s,
    y0: (height - bh * s) / 2 - b.miny * s
  };
}

function applyTransform(ctx, t) {
  var r = window.devicePixelRatio || 1;
  ctx.setTransform(r * t.s * t.flip, 0, 0, r * t.s, r * t.x0, r * t.y0);
}

function clearCanvas(canvas) {
  var ctx = canvas.getContext('2d');
  ctx.setTransform(1, 0, 0, 1, 0, 0);
  ctx.clearRect(0, 0, canvas.width, canvas.height);
  return ctx;
}

// Board coordinates (mm) of a mouse or pointer event on a side's canvas.
function boardPoint(side, event) {
  var board = boards[side];
  var rect = board.hl.getBoundingClientRect();
  var t = board.transform;
  var x = (event.clientX - rect.left - t.x0) / (t.s * t.flip);
  var y = (event.clientY - rect.top - t.y0) / t.s;
  return [x, y];
}

function redrawBoard(side) {
  var board = boards[side];
  var ctx = clearCanvas(board.bg);
  applyTransform(ctx, board.transform);
  drawBoard(ctx, side, boardColors, 1 / board.transform.s);
}

function redrawHighlights() {
  var state = {
    hovered: hoveredEntry ? hoveredEntry.ids : [],
    selected: selectedEntry ? selectedEntry.ids : [],
    net: highlightedNet
  };
  Object.keys(boards).forEach(function (side) {
    var board = boards[side];
    if (!board.transform) {
      return;
    }
    var ctx = clearCanvas(board.hl);
    applyTransform(ctx, board.transform);
    drawHighlights(ctx, side, boardColors, 1 / board.transform.s, state);
  });
}

function resizeBoards() {
  var ratio = window.devicePixelRatio || 1;
  Object.keys(boards).forEach(function (side) {
    var board = boards[side];
    var w = board.div.clientWidth;
    var h = board.div.clientHeight;
    [board.bg, board.hl].forEach(function (canvas) {
      canvas.width = Math.max(1, Math.round(w * ratio));
      canvas.height = Math.max(1, Math.round(h * ratio));
    });
    board.transform = computeTransform(side, Math.max(w, 1), Math.max(h, 1));
    redrawBoard(side);
  });
  redrawHighlights();
}

// Highlights the net of the pad under the pointer on double click, or clears it.
function padNetAt(side, point) {
  var found = null;
  (pcbdata.footprints || []).forEach(function (fp) {
    (fp.pads || []).forEach(function (pad) {
      if (!pad.pos || !pad.size || !padOnSide(pad, side)) {
        return;
      }
      var dx = point[0] - pad.pos[0];
      var dy = point[1] - pad.pos[1];
      var r = Math.max(pad.size[0], pad.size[1]) / 2;
      if (dx * dx + dy * dy <= r * r && pad.net && pad.net !== 'No Net') {
        found = pad.net;
      }
    });
  });
  return found;
}

function setupBoards() {
  var divs = { F: 'frontdiv', B: 'backdiv' };
  var sides = shownSides();
  ['F', 'B'].forEach(function (side) {
    var div = document.getElementById(divs[side]);
    if (sides.indexOf(side) < 0) {
      div.parentNode.removeChild(div);
      return;
    }
    boards[side] = {
      div: div,
      bg: document.getElementById(side + '_bg'),
      hl: document.getElementById(side + '_hl'),
      transform: null
    };
    boards[side].hl.addEventListener('dblclick', function (event) {
      var net = padNetAt(side, boardPoint(side, event));
      highlightedNet = net === highlightedNet ? null : net;
      redrawHighlights();
    });
  });
}

function setupSplit() {
  if (typeof Split === 'undefined') {
    return;
  }
  var options = { gutterSize: 5, onDrag: resizeBoards, onDragEnd: resizeBoards };
  Split(['#bomdiv', '#canvasdiv'], Object.assign({ sizes: [50, 50], minSize: 100 }, options));
  if (shownSides().length === 2) {
    Split(['#frontdiv', '#backdiv'], Object.assign({ sizes: [50, 50], minSize: 50, direction: 'vertical' }, options));
  }
}

function initPage() {
  var top = document.getElementById('topmostdiv');
  if (typeof config === 'undefined' || typeof pcbdata === 'undefined' || !pcbdata) {
    document.getElementById('title').textContent = 'No board data';
    return;
  }
  if (config.dark_mode) {
    top.classList.add('dark');
  }
  boardColors = readColors();
  boardBox = normalisedBbox(pcbdata.edges_bbox);
  showTitle();
  setupBoards();
  setupSplit();
  window.addEventListener('resize', resizeBoards);
  resizeBoards();
  buildBomTable();
}

initPage();
