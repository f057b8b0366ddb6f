<%@ Control Language="C#" AutoEventWireup="false" Inherits="MCM_application_editor.Controls.BusinessVariable" %>
<script type="text/javascript">
function hideUpdateDiv() { document.getElementById('updateDiv').style.display = 'none'; }
</script>
<p class="l3Head">Business variable: <asp:Label id="lName" runat="server" /></p>
<table class="body">
  <tr><td>Category:</td><td><asp:Label id="lCategory" runat="server" /></td></tr>
  <tr><td>Type:</td><td><asp:Label id="lType" runat="server" /></td></tr>
</table>
<asp:Panel id="pStringType" runat="server" CssClass="body">
  Value: <asp:TextBox id="tbStringAudio" runat="server" Columns="60" />
  <asp:HyperLink id="hlPlay" runat="server" Text="play" />
  <asp:ImageButton id="ibUpload" runat="server" AlternateText="upload" ImageUrl="../Images/upload.svg" />
  <asp:ImageButton id="ibCall" runat="server" AlternateText="record by phone" ImageUrl="../Images/call.svg" />
  <asp:RegularExpressionValidator id="revPrompt" runat="server" ControlToValidate="tbStringAudio" Enabled="false"
    ValidationExpression="^[^()|]*$" Display="Dynamic" ErrorMessage="The value may not contain ( ) or |." />
</asp:Panel>
<asp:Panel id="pOther" runat="server" CssClass="body">
  Value: <asp:TextBox id="tbValue" runat="server" Columns="30" />
  <asp:RegularExpressionValidator id="revInteger" runat="server" ControlToValidate="tbValue" Enabled="false"
    ValidationExpression="^-?\d+$" Display="Dynamic" ErrorMessage="Enter a whole number." />
  <asp:RegularExpressionValidator id="revFloat" runat="server" ControlToValidate="tbValue" Enabled="false"
    ValidationExpression="^-?\d+(\.\d+)?$" Display="Dynamic" ErrorMessage="Enter a number." />
  <asp:RegularExpressionValidator id="revBool" runat="server" ControlToValidate="tbValue" Enabled="false"
    ValidationExpression="^(true|false)$" Display="Dynamic" ErrorMessage="Enter true or false." />
  <asp:RegularExpressionValidator id="revInt2" runat="server" ControlToValidate="tbValue" Enabled="false"
    ValidationExpression="^-?\d+$" Display="Dynamic" ErrorMessage="Enter a whole number." />
</asp:Panel>
<p><asp:Button id="bUpdate" runat="server" Text="Update" /></p>
<div id="updateDiv"><asp:Label id="lStatus" runat="server" CssClass="body" /></div>
