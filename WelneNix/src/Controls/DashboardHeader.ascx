<%@ Control Language="C#" AutoEventWireup="false" Inherits="WelneNix.Controls.DashboardHeader" %>
<table><tr>
<td>Application: <asp:DropDownList id="ddDatabase" runat="server" AutoPostBack="True" /></td>
<td><asp:Label id="lLogLevel" runat="server" Text="Log level:" /> <asp:DropDownList id="ddLogLevel" runat="server" AutoPostBack="True" /></td>
<td>Refresh (s): <asp:TextBox id="tbRefreshRate" runat="server" Columns="3" />
<asp:Button id="bSetRefresh" runat="server" Text="Set" />
<asp:RegularExpressionValidator id="revRefreshRate" runat="server" ControlToValidate="tbRefreshRate" ValidationExpression="[1-9][0-9]*" ErrorMessage="Enter a whole number of seconds" /></td>
<td>App server: <asp:DropDownList id="ddAppServers" runat="server" AutoPostBack="True" /></td>
</tr></table>
