<%@ Page Language="C#" AutoEventWireup="false" Inherits="MCM_application_editor.Pages.MCM_application_list" %>
<html>
<head><title>Applications</title><link rel="stylesheet" type="text/css" href="../CSS/style_ie.css"></head>
<body>
<form id="fApplications" runat="server">
  <span class="l3Head">MCM application editor</span>&nbsp;&nbsp;
  Application: <asp:DropDownList id="ddApplications" runat="server" AutoPostBack="true" />
  <asp:ImageButton id="lnkShowHide" runat="server" ImageUrl="../Images/show_detail.gif" />
  <input type="hidden" id="hHideShow" runat="server" value="true" />
  &nbsp;&nbsp;<a href="MCM_editor_help.aspx" target="fDetail">Help</a>
</form>
</body>
</html>
