<%@ Page Language="C#" AutoEventWireup="false" Inherits="MCM_application_editor.Pages.MCM_variable_detail" %>
<%@ Register TagPrefix="uc" TagName="BusinessVariable" Src="../Controls/BusinessVariable.ascx" %>
<html>
<head><title>Business variable</title><link rel="stylesheet" type="text/css" href="../CSS/style_ie.css"></head>
<body>
<form id="fVariable" runat="server">
  <uc:BusinessVariable id="ucBusinessVariable" runat="server" />
</form>
</body>
</html>
