<%@ Page Language="C#" AutoEventWireup="false" EnableEventValidation="false" Inherits="MCM_application_editor.Pages.RecordPrompt" %>
<html>
<head><title>Record a prompt by phone</title><link rel="stylesheet" type="text/css" href="../CSS/style_ie.css">
<script type="text/javascript">
function SetProgressText(m) { document.getElementById('progress').innerHTML = m; }
</script>
</head>
<body>
<form id="fRecord" runat="server">
  <asp:Panel id="pPlaceCall" runat="server" CssClass="body">
    <p class="l3Head">Record a prompt by phone</p>
    Your phone number: <asp:TextBox id="tbPhone" runat="server" Columns="20" />
    <asp:RegularExpressionValidator id="revPhone" runat="server" ControlToValidate="tbPhone" Display="Dynamic"
      ValidationExpression="^[0-9 ()+.\-]+$" ErrorMessage="Digits, spaces and ( ) - + . only." />
    <p><asp:Button id="bCallMe" runat="server" Text="Call me" /></p>
  </asp:Panel>
  <asp:Panel id="pInProgress" runat="server" Visible="false" CssClass="body">
    <p class="l3Head">Recording by phone</p>
    <div id="progress"></div>
  </asp:Panel>
</form>
</body>
</html>
