<%@ Page Language="C#" AutoEventWireup="false" Inherits="MCM_application_editor.Pages.MCM_application_manager" %>
<html>
<head><title>Application manager</title><link rel="stylesheet" type="text/css" href="../CSS/style_ie.css"></head>
<body>
<form id="fManager" runat="server" class="body">
  <p class="l3Head">Application manager</p>
  File version: <asp:DropDownList id="ddFileVersions" runat="server" />
  <p><asp:Button id="bApply" runat="server" Text="Apply" />
  <asp:Button id="bRollback" runat="server" Text="Rollback" /></p>
  <asp:Label id="lApplyResults" runat="server" Visible="false" />
  <asp:Label id="lRollbackResults" runat="server" Visible="false" />
</form>
</body>
</html>
