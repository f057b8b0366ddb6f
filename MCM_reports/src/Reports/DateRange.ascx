<%@ Control Language="C#" AutoEventWireup="false" Inherits="Reports.DateRange" %>
<script type="text/javascript">
function ddlPredefinedRange_Change(ddl)
{
	if(ddl.value == "") return;
	var prefix = ddl.id.substring(0, ddl.id.lastIndexOf("ddlPredefinedRange"));
	var end = new Date(), start = new Date();
	start.setDate(end.getDate() - parseInt(ddl.value));
	var mdy = function(d) { return (d.getMonth() + 1) + "/" + d.getDate() + "/" + d.getFullYear(); };
	document.getElementById(prefix + "txtStartDate").value = mdy(start);
	document.getElementById(prefix + "txtEndDate").value = mdy(end);
}
function checkDate(source, args)
{
	var m = /^(\d{1,2})\/(\d{1,2})\/(\d{4})( (\d{1,2}):(\d\d))?$/.exec(args.Value);
	var d = m && new Date(m[3], m[1] - 1, m[2]);
	args.IsValid = !!m && d.getMonth() == m[1] - 1 && d.getDate() == m[2] && (!m[4] || (m[5] < 24 && m[6] < 60));
}
</script>
Range: <asp:DropDownList id="ddlPredefinedRange" runat="server">
<asp:ListItem Value="">custom</asp:ListItem>
<asp:ListItem Value="0">today</asp:ListItem>
<asp:ListItem Value="6">last 7 days</asp:ListItem>
<asp:ListItem Value="29">last 30 days</asp:ListItem>
</asp:DropDownList>
from <asp:TextBox id="txtStartDate" runat="server" Columns="15" />
<asp:RequiredFieldValidator id="requiredStartDate" runat="server" ControlToValidate="txtStartDate" ErrorMessage="Enter a start date." Text="*" />
<asp:CustomValidator id="validateStartDate" runat="server" ControlToValidate="txtStartDate" ClientValidationFunction="checkDate" ErrorMessage="The start date must read M/D/YYYY or M/D/YYYY H:MM." Text="*" />
to <asp:TextBox id="txtEndDate" runat="server" Columns="15" />
<asp:RequiredFieldValidator id="requiredEndDate" runat="server" ControlToValidate="txtEndDate" ErrorMessage="Enter an end date." Text="*" />
<asp:CustomValidator id="validateEndDate" runat="server" ControlToValidate="txtEndDate" ClientValidationFunction="checkDate" ErrorMessage="The end date must read M/D/YYYY or M/D/YYYY H:MM." Text="*" />
(M/D/YYYY [H:MM])
