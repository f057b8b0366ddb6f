<%@ Page Language="C#" AutoEventWireup="false" ClientTarget="uplevel" Inherits="MCM_reports.EventStatistics" %>
<%@ Register TagPrefix="rep" TagName="AppDropDown" Src="Reports/AppDropDown.ascx" %>
<%@ Register TagPrefix="rep" TagName="DateRange" Src="Reports/DateRange.ascx" %>
<%@ Register TagPrefix="dotnet" Namespace="dotnetCHARTING" Assembly="dotnetCHARTING" %>
<html>
<head><title>Event statistics</title></head>
<body>
<h3>Event statistics</h3> <a href="WebForm1.aspx">Call report</a>
<form id="Form1" runat="server">
<rep:AppDropDown id="apdAppDropDown" runat="server" />
<rep:DateRange id="dtrDateRange" runat="server" />
<asp:Button id="btnPreviewReport" runat="server" Text="Preview" />
<asp:ValidationSummary id="ValidationSummary1" runat="server" />
<p><asp:Label id="Message" runat="server" /></p>
<dotnet:Chart id="Chart" runat="server" Width="600" Height="350" />
<dotnet:Chart id="Pie" runat="server" Type="Pie" Width="400" Height="350" />
</form>
</body>
</html>
