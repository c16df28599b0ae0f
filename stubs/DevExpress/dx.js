// Stand-in for DevExpress ASP.NET controls: own code written from the project's callers, not the vendor's.
// Client objects of the stand-in controls. dx.init (written after each control) builds the object, names it
// window[ClientInstanceName], binds the control's element and its ClientSideEvents (called as f(s, e)).
var dx = window.dx || (function () {
  var objs = {};
  function el(o) { return document.getElementById(o.id); }
  function q(o, sel) { return el(o).querySelector(sel); }
  function named(o, suffix) { return q(o, '[name="' + o.uid + (suffix || '') + '"]'); }
  function fire(o, name, e) { e = e || {}; if (o.ev[name]) o.ev[name](o, e); return e; }
  function post(o, arg) { __doPostBack(o.uid, arg); }
  function json(s) { try { return JSON.parse(s || '{}') || {}; } catch (x) { return {}; } }

  // ASP.NET script callback: the form's fields plus __CALLBACKID / __CALLBACKPARAM; the answer is "0|" + JSON.
  function callback(o, param, done) {
    var f = document.forms[0], fd = new FormData(f), x = new XMLHttpRequest();
    fd.set('__CALLBACKID', o.uid);
    fd.set('__CALLBACKPARAM', param);
    x.open('POST', f.action);
    x.onload = function () {
      if (x.responseURL && x.responseURL.split('#')[0] != f.action) { location.href = x.responseURL; return; }
      var t = x.responseText, r = json(t.slice(t.indexOf('{')));
      if (r.r) { location.href = r.r; return; }
      if (r.e) { fire(o, 'CallbackError', { message: r.e }); alert(r.e); return; }
      for (var k in r.p || {}) o[k] = r.p[k];
      if (r.h) replace(o, r.h);
      if (done) done(r);
      if (r.v) alert(r.v);
      fire(o, 'EndCallback');
    };
    x.send(fd);
  }

  // Puts the control's new HTML (element + its script) in place of the old one and runs the scripts.
  function replace(o, html) {
    var old = el(o), box = document.createElement('div'), next = old.nextElementSibling;
    box.innerHTML = html;
    var scripts = [].slice.call(box.querySelectorAll('script'));
    while (box.firstChild) old.parentNode.insertBefore(box.firstChild, old);
    if (next && next.tagName == 'SCRIPT') next.remove();
    old.remove();
    scripts.forEach(function (s) { (0, eval)(s.text); });
  }

  // Handles the event on the nodes of this control (also those added later, e.g. new batch rows), not those of the controls inside it.
  function on(o, sel, type, f) {
    var root = el(o);
    root.addEventListener(type, function (ev) {
      var n = ev.target.closest && ev.target.closest(sel);
      if (n && n.closest('[data-dx]') === root) f(n, ev);
    });
  }

  function Ctl() { }
  Ctl.prototype = {
    GetMainElement: function () { return el(this); },
    GetValue: function () {
      var t = this.type, i;
      if (t == 'ASPxComboBox') return named(this, '$V').value || this.GetText() || null;
      if (t == 'ASPxCheckBox') return q(this, '[type=checkbox]').checked;
      if (t == 'ASPxRadioButtonList') { i = q(this, ':checked'); return i ? i.value : null; }
      if (t == 'ASPxLabel' || t == 'ASPxHyperLink') return el(this).textContent;
      i = named(this);
      return !i || i.value === '' ? null : t == 'ASPxSpinEdit' ? +i.value : i.value;
    },
    SetValue: function (v) {
      var t = this.type, s = v == null ? '' : String(v);
      if (t == 'ASPxCheckBox') { q(this, '[type=checkbox]').checked = !!v; return; }
      if (t == 'ASPxRadioButtonList') { [].forEach.call(el(this).querySelectorAll('input'), function (i) { i.checked = i.value == s; }); return; }
      if (t == 'ASPxComboBox') {
        var opt = q(this, 'option[data-v="' + s.replace(/"/g, '\\"') + '"]');
        named(this, '$V').value = s;
        named(this).value = opt ? opt.value : s;
        return;
      }
      this.SetText(s);
    },
    GetText: function () { var i = named(this); return i ? i.value : el(this).textContent; },
    SetText: function (s) {
      var i = named(this);
      if (!i) { el(this).textContent = s; return; }
      i.value = s;
      if (this.type == 'ASPxComboBox') match(this);
    },
    GetChecked: function () { return this.GetValue(); },
    SetChecked: function (b) { this.SetValue(b); },
    Show: function () { var e = el(this); e.hidden = false; e.style.display = ''; },
    Hide: function () { var e = el(this); e.hidden = true; e.style.display = 'none'; },
    SetVisible: function (b) { if (b) this.Show(); else this.Hide(); },
    GetVisible: function () { var e = el(this); return !e.hidden && e.style.display != 'none'; },
    Focus: function () { var i = q(this, 'input:not([type=hidden]),textarea,select'); if (i) i.focus(); },
    PerformCallback: function (p) {
      var o = this;
      if (o.type == 'ASPxComboBox') callback(o, 'F|', function (r) { fill(o, r.i); });
      else callback(o, (o.batch !== undefined ? 'CUSTOMCALLBACK|' : '') + (p == null ? '' : p));
    },
    // hidden field
    Get: function (k) { return json(el(this).value)[k]; },
    Set: function (k, v) { var s = json(el(this).value); s[k] = v; el(this).value = JSON.stringify(s); },
    Contains: function (k) { return k in json(el(this).value); },
    // upload control
    Upload: function () {
      var o = this;
      callback(o, 'U', function (r) { fire(o, 'FileUploadComplete', { callbackData: r.d, isValid: r.ok, errorText: r.t }); });
    },
    // grid
    AddNewRow: function () {
      if (!this.batch) { callback(this, 'ADDNEWROW'); return; }
      var tpl = q(this, '[data-i="-2"]'), row = tpl.cloneNode(true);
      row.hidden = false;
      row.setAttribute('data-i', 'n' + (this.added = (this.added || 0) + 1));
      row.setAttribute('data-new', '1');
      tpl.parentNode.insertBefore(row, tpl.nextSibling);
      bindBatch(this, row);
      sync(this);
    },
    StartEditRow: function (i) { callback(this, 'STARTEDIT|' + this.GetRowKey(i)); },
    UpdateEdit: function () { callback(this, this.batch ? 'BATCH|' + JSON.stringify(batch(this)) : 'UPDATEEDIT'); },
    CancelEdit: function () { callback(this, 'CANCELEDIT'); },
    DeleteRow: function (i) {
      if (!this.batch) { callback(this, 'DELETEROW|' + this.GetRowKey(i)); return; }
      var row = q(this, '[data-i="' + i + '"]');
      if (!row.hasAttribute('data-new')) (this.deleted = this.deleted || []).push(row.getAttribute('data-k'));
      row.remove();
      sync(this);
    },
    GetFocusedRowIndex: function () { return state(this).f; },
    SetFocusedRowIndex: function (i) {
      var s = state(this);
      s.f = i;
      named(this).value = JSON.stringify(s);
      [].forEach.call(el(this).querySelectorAll('tr[data-k]'), function (r) { r.style.background = r.getAttribute('data-i') == i ? '#dde6f5' : ''; });
    },
    GetRowKey: function (i) { var r = q(this, '[data-i="' + i + '"]'); return r ? r.getAttribute('data-k') : null; },
    GotoPage: function (i) { callback(this, 'PAGE|' + i); },
    Refresh: function () { callback(this, 'REFRESH'); }
  };

  function state(o) { return json(named(o).value); }

  // Combo box: the item whose text is typed gives the value.
  function match(o) {
    var t = named(o).value, opt = [].filter.call(el(o).querySelectorAll('option'), function (x) { return x.value == t; })[0];
    named(o, '$V').value = opt ? opt.getAttribute('data-v') : '';
  }

  function fill(o, items) {
    var list = q(o, 'datalist');
    list.innerHTML = '';
    (items || []).forEach(function (it) {
      var opt = document.createElement('option');
      opt.value = it[0];
      opt.setAttribute('data-v', it[1]);
      list.appendChild(opt);
    });
  }

  // Batch editing: each input keeps its first value (data-o); the batch of the grid state holds the changed values of new rows
  // and every value of a row with a changed one.
  function bindBatch(o, root) {
    [].forEach.call(root.querySelectorAll('[data-f]'), function (i) {
      i.setAttribute('data-o', value(i));
      i.addEventListener('change', function () { sync(o); });
    });
  }

  function value(i) { return i.type == 'checkbox' ? (i.checked ? '1' : '0') : i.value; }

  function batch(o) {
    var b = { insert: [], update: [], delete: o.deleted || [] };
    [].forEach.call(el(o).querySelectorAll('[data-new],[data-k]'), function (r) {
      var values = {}, isNew = r.hasAttribute('data-new'), changed = false;
      if (r.closest('[data-dx]') !== el(o)) return;
      [].forEach.call(r.querySelectorAll('[data-f]'), function (i) {
        var same = value(i) == i.getAttribute('data-o');
        changed = changed || !same;
        if (!isNew || !same) values[i.getAttribute('data-f')] = value(i);
      });
      if (isNew) b.insert.push(values); else if (changed) b.update.push({ key: r.getAttribute('data-k'), values: values });
    });
    return b;
  }

  function sync(o) { var s = state(o); s.b = batch(o); named(o).value = JSON.stringify(s); }

  function bind(o) {
    var t = o.type, timer;
    on(o, 'input,textarea,select', 'keydown', function (n, ev) { fire(o, 'KeyDown', { htmlEvent: ev }); });
    if (/Edit|TextBox|Memo|ComboBox|CheckBox|RadioButtonList/.test(t))
      on(o, 'input,textarea', 'change', function () {
        if (t == 'ASPxComboBox') { match(o); fire(o, 'SelectedIndexChanged'); }
        if (t == 'ASPxRadioButtonList') fire(o, 'SelectedIndexChanged');
        if (fire(o, 'ValueChanged', { processOnServer: o.ap }).processOnServer) post(o, '');
      });
    on(o, 'button[data-b]', 'click', function (n) {
      var i = n.getAttribute('data-b');
      if (fire(o, 'ButtonClick', { buttonIndex: +i, processOnServer: o.sb }).processOnServer) post(o, 'B|' + i);
    });
    if (t == 'ASPxComboBox' && o.cbf)
      on(o, 'input[list]', 'input', function (n) {
        clearTimeout(timer);
        if (n.value.length >= o.fml) timer = setTimeout(function () { callback(o, 'F|' + n.value + '|0|', function (r) { fill(o, r.i); }); }, 300);
      });
    if (t == 'ASPxButton')
      el(o).addEventListener('click', function (ev) {
        var e = fire(o, 'Click', { processOnServer: o.ap, htmlEvent: ev });
        if (!e.processOnServer) ev.preventDefault();
        else if (el(o).type == 'button') post(o, '');
      });
    on(o, '[data-close]', 'click', function () { o.Hide(); fire(o, 'CloseUp'); });
    on(o, '[data-upload]', 'click', function () { o.Upload(); });
    if (/Menu/.test(t))
      on(o, 'li > a:not([href])', 'click', function (n) {
        var li = n.parentNode;
        if (fire(o, 'ItemClick', { item: { name: li.getAttribute('data-name') }, processOnServer: o.sc }).processOnServer) post(o, 'I|' + li.getAttribute('data-path'));
      });
    if (t == 'ASPxTreeView') bindTree(o);
    if (t == 'ASPxHint') window.addEventListener('load', function () { [].forEach.call(document.querySelectorAll(o.t), function (n) { n.title = o.c; }); });
    if (o.batch !== undefined) bindGrid(o);
  }

  function bindTree(o) {
    el(o).addEventListener('click', function (ev) {
      var n = ev.target, li = n.closest('li');
      if (!li) return;
      if (n.matches('b[data-e="1"]')) { li.querySelector('ul').remove(); n.setAttribute('data-e', '0'); n.textContent = '+'; }
      else if (n.matches('b[data-e]'))
        callback(o, 'E|' + li.getAttribute('data-name'), function (r) { li.insertAdjacentHTML('beforeend', r.c); n.setAttribute('data-e', '1'); n.textContent = '−'; });
      else if (n.tagName == 'A') fire(o, 'NodeClick', { node: { name: li.getAttribute('data-name'), text: n.textContent, GetText: function () { return n.textContent; } } });
    });
  }

  function bindGrid(o) {
    var cmd = { 'new': function () { o.AddNewRow(); }, update: function () { o.UpdateEdit(); }, cancel: function () { o.CancelEdit(); } };
    o.deleted = [];
    on(o, 'tr[data-k],td[data-k]', 'click', function (n) {
      var i = +n.getAttribute('data-i');
      if (i == o.GetFocusedRowIndex()) return;
      o.SetFocusedRowIndex(i);
      fire(o, 'FocusedRowChanged');
    });
    on(o, 'tr[data-k],td[data-k]', 'dblclick', function (n) { fire(o, 'RowDblClick', { visibleIndex: +n.getAttribute('data-i') }); });
    on(o, 'button[data-item]', 'click', function (n) {
      var name = n.getAttribute('data-item'), e = fire(o, 'ToolbarItemClick', { item: { name: name }, processOnServer: true, usePostBack: false });
      if (e.processOnServer) { if (e.usePostBack) post(o, 'TOOLBAR|' + name); else callback(o, 'TOOLBAR|' + name); }
    });
    on(o, 'a[data-cmd]', 'click', function (n, ev) {
      ev.preventDefault();
      var c = n.getAttribute('data-cmd'), r = n.closest('[data-i]');
      if (cmd[c]) cmd[c]();
      else if (c == 'edit') o.StartEditRow(r.getAttribute('data-i'));
      else if (c == 'delete') o.DeleteRow(r.getAttribute('data-i'));
      else callback(o, c.toUpperCase() + '|' + r.getAttribute('data-k'));
    });
    on(o, 'a[data-page]', 'click', function (n, ev) { ev.preventDefault(); o.GotoPage(n.getAttribute('data-page')); });
    on(o, 'tr[data-group]', 'click', function () { callback(o, state(o).g ? 'EXPANDALL' : 'COLLAPSEALL'); });
    bindBatch(o, el(o));
  }

  return {
    init: function (id, uid, type, props, ev) {
      var o = objs[id] || (objs[id] = new Ctl());
      o.id = id; o.uid = uid; o.type = type; o.ev = ev;
      for (var k in props) o[k] = props[k];
      if (props.name) window[props.name] = o;
      if (el(o)) bind(o);
      fire(o, 'Init');
    },
    objects: objs
  };
})();
