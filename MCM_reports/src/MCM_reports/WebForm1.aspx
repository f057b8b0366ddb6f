<%@ Page Language="C#" AutoEventWireup="false" ClientTarget="uplevel" Inherits="MCM_reports.WebForm1" %>
<%@ Register TagPrefix="rep" TagName="AppDropDown" Src="Reports/AppDropDown.ascx" %>
<%@ Register TagPrefix="rep" TagName="DateRange" Src="Reports/DateRange.ascx" %>
<%@ Register TagPrefix="dotnet" Namespace="dotnetCHARTING" Assembly="dotnetCHARTING" %>
<html>
<head><title>Call report</title>
<script type="text/javascript">
function checkCost(source, args)
{
	args.IsValid = /^\d+(\.\d*)?$|^\.\d+$/.test(args.Value);
}
</script>
</head>
<body>
<h3>Call report</h3> <a href="EventStatistics.aspx">Event statistics</a>
<form id="Form1" runat="server">
<rep:AppDropDown id="apdAppDropDown" runat="server" />
<rep:DateRange id="dtrDateRange" runat="server" />
<asp:CheckBox id="chkShowCostOfAutomation" runat="server" Text="Show cost of automation" />
cost per minute: <asp:TextBox id="txtCostPerMinute" runat="server" Columns="6" />
<asp:CustomValidator id="validateCostPerMinute" runat="server" ControlToValidate="txtCostPerMinute" ClientValidationFunction="checkCost" ErrorMessage="The cost per minute must be a non-negative number." Text="*" />
<asp:Button id="btnPreviewReport" runat="server" Text="Preview" />
<asp:ValidationSummary id="ValidationSummary1" runat="server" />
<p><asp:Label id="Message" runat="server" /></p>
<dotnet:Chart id="Chart" runat="server" Width="600" Height="350" />
<dotnet:Chart id="Pie" runat="server" Type="Pie" Width="400" Height="350" />
</form>
</body>
</html>
