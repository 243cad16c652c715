/* BOM table content: columns and cell values.
   A BOM row is [qty, value, footprint, [[ref, footprintId], ...], [extra values...]]. */

function bomFieldValue(row, name) {
  if (name === 'References') {
    var refs = row[3].map(function (r) { return r[0]; });
    return config.groupdes ? groupReferences(refs) : refs.join(', ');
  }
  if (name === 'Value') {
    return row[1];
  }
  if (name === 'Footprint') {
    return row[2];
  }
  if (name === 'Qty') {
    return row[0];
  }
  var index = (config.extra_fields || []).indexOf(name);
  if (index >= 0 && row[4] && index < row[4].length) {
    return row[4][index];
  }
  return '';
}

// Names of the columns shown: config.fields less the hidden ones.
function bomColumns() {
  var hidden = config.hiddenColumns || [];
  var fields = config.fields && config.fields.length ? config.fields : ['References', 'Value', 'Footprint', 'Qty'];
  return fields.filter(function (name) {
    return hidden.indexOf(name) < 0;
  });
}

function bomFootprintIds(row) {
  return row[3].map(function (r) { return r[1]; });
}
