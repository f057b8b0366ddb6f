<%@ Page Language="C#" AutoEventWireup="false" Inherits="MCM_application_editor.Pages.MCM_application_tree_ca" %>
<%@ Register TagPrefix="ComponentArt" Namespace="ComponentArt.Web.UI" Assembly="ComponentArt.Web.UI" %>
<html>
<head><title>Application tree</title><link rel="stylesheet" type="text/css" href="../CSS/style_ie.css">
<script type="text/javascript">
// Node markup (ComponentArt stand-in): <li data-node-id> <span.tg/> [img] <a|span>text</a|span> [<ul>children</ul>]
function nodeText(li) {
  for (var c = li.firstChild; c; c = c.nextSibling)
    if ((c.tagName == 'A' || c.tagName == 'SPAN') && c.className != 'tg') return c.textContent;
  return '';
}
function childNodes(li) {
  var u = li.lastChild, r = [];
  if (u && u.tagName == 'UL') for (var c = u.firstChild; c; c = c.nextSibling) if (c.tagName == 'LI') r.push(c);
  return r;
}
function childByText(li, text) {
  var k = childNodes(li);
  for (var i = 0; i < k.length; i++) if (nodeText(k[i]).toLowerCase() == text.toLowerCase()) return k[i];
  return null;
}
// root -> Scripts -> script -> function whose text equals the call's, ignoring case
function findFunction(root, text) {
  var scripts = root ? childByText(root, 'Scripts') : null;
  if (!scripts) return null;
  var k = childNodes(scripts);
  for (var i = 0; i < k.length; i++) { var f = childByText(k[i], text); if (f) return f; }
  return null;
}
function callNode(id) { return document.querySelector('li[data-node-id="' + id + '"]'); }
function rootOf(li) { while (li.parentNode.parentNode.tagName == 'LI') li = li.parentNode.parentNode; return li; }
function showNode(li) {
  if (!li) { alert('The called function was not found in the tree.'); return; }
  var old = document.querySelector('li.selected');
  if (old) old.classList.remove('selected');
  li.classList.add('selected');
  for (var u = li.parentNode; u.parentNode.tagName == 'LI'; u = u.parentNode.parentNode) {
    u.style.display = '';
    u.parentNode.firstChild.innerHTML = '-';
  }
  li.scrollIntoView();
}
function expandFunctionNode(id) {
  var call = callNode(id);
  showNode(findFunction(rootOf(call), nodeText(call)));
}
// "App: func[: args]": the function "func[: args]" in the root named "App"
function expandLinkedFunctionNode(id) {
  var text = nodeText(callNode(id)), i = text.indexOf(': ');
  var app = text.substring(0, i).toLowerCase(), roots = document.querySelectorAll('#tvwApp > ul > li'), root = null;
  for (var k = 0; k < roots.length; k++) if (nodeText(roots[k]).toLowerCase() == app) root = roots[k];
  showNode(findFunction(root, text.substring(i + 2)));
}
</script>
</head>
<body>
<form id="fTree" runat="server">
  <ComponentArt:TreeView id="tvwApp" runat="server" />
</form>
</body>
</html>
