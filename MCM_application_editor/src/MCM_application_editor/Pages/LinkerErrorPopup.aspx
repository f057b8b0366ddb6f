<%@ Page Language="C#" AutoEventWireup="false" Inherits="MCM_application_editor.Pages.LinkerErrorPopup" %>
<html>
<head><title>Linker errors</title><link rel="stylesheet" type="text/css" href="../CSS/style_ie.css"></head>
<body>
<p class="l3Head">Linker errors</p>
<asp:Repeater id="rptErrorList" runat="server">
  <ItemTemplate>
    <div class="body" style="margin-bottom:8px">
      <asp:Label id="lMessage" runat="server" />
      <asp:Panel id="pLineNumber" runat="server" Visible="false">Line: <asp:Label id="lLineNumber" runat="server" /></asp:Panel>
      <asp:Panel id="pScript" runat="server" Visible="false">Script: <asp:Label id="lScript" runat="server" /></asp:Panel>
    </div>
  </ItemTemplate>
</asp:Repeater>
<input type="button" value="close" onclick="window.close();">
</body>
</html>
