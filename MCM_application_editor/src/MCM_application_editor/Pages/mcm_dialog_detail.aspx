<%@ Page Language="C#" AutoEventWireup="false" Inherits="MCM_application_editor.Pages.MCM_dialog_detail" %>
<%@ Register TagPrefix="uc" TagName="DialogDetail" Src="../Controls/DialogDetail_ca.ascx" %>
<html>
<head><title>Dialog</title><link rel="stylesheet" type="text/css" href="../CSS/style_ie.css"></head>
<body>
<form id="fDialog" runat="server">
  <uc:DialogDetail id="ucDialogDetail" runat="server" />
</form>
</body>
</html>
