<%@ Control Language="C#" AutoEventWireup="false" Inherits="WelneNix.Controls.ChartControl" %>
<table cellspacing="0" cellpadding="1">
<tr><td colspan="3" align="center"><b><asp:Label id="lHeading" runat="server" /></b></td></tr>
<tr><td valign="top" align="right"><asp:Label id="lXAxisMax" runat="server" /><br><asp:Label id="lXAxisLabel" runat="server" /></td>
<td rowspan="2" valign="bottom" style="border-left:1px solid black;border-bottom:1px solid black" colspan="2"><asp:Repeater id="rptBar" runat="server"><HeaderTemplate><asp:Image id="iSpacer" runat="server" ImageUrl="~/Images/spacer.gif" /></HeaderTemplate><ItemTemplate><asp:Image id="iBar" runat="server" ImageUrl="~/Images/bar.gif" /></ItemTemplate></asp:Repeater></td></tr>
<tr><td valign="bottom" align="right"><asp:Label id="lXAxisMin" runat="server" /></td></tr>
<tr><td></td><td align="left"><asp:Label id="lYAxisMin" runat="server" /></td><td align="right"><asp:Label id="lYAxisMax" runat="server" /></td></tr>
</table>
