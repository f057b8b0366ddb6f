<%@ Page Language="C#" AutoEventWireup="false" Inherits="MCM_application_editor.Pages.UploadWavFile" %>
<html>
<head><title>Upload a wav file</title><link rel="stylesheet" type="text/css" href="../CSS/style_ie.css"></head>
<body>
<form id="fUpload" runat="server" enctype="multipart/form-data">
  <asp:Panel id="pFile" runat="server" CssClass="body">
    <p class="l3Head">Upload a wav file</p>
    <input type="file" id="fFile" runat="server" accept=".wav" />
    <asp:RegularExpressionValidator id="revFile" runat="server" ControlToValidate="fFile" Display="Dynamic"
      ValidationExpression="^.+\.[wW][aA][vV]$" ErrorMessage="Select a .wav file." />
    <asp:RegularExpressionValidator id="revNoSpace" runat="server" ControlToValidate="fFile" Display="Dynamic"
      ValidationExpression="^[^ ]+$" ErrorMessage="The file name may not contain spaces." />
    <p><asp:Button id="bUpload" runat="server" Text="Upload" /></p>
  </asp:Panel>
  <asp:Panel id="pError" runat="server" Visible="false" CssClass="body">
    <p><asp:Label id="lError" runat="server" /></p>
    <asp:Button id="bUseExisting" runat="server" Text="Yes" CausesValidation="false" />
    <asp:Button id="bDoNotUseExisting" runat="server" Text="No" CausesValidation="false" />
  </asp:Panel>
  <input type="hidden" id="hTextPartId" runat="server" />
  <input type="hidden" id="hPromptType" runat="server" />
  <input type="hidden" id="hElementType" runat="server" />
  <input type="hidden" id="hFileName" runat="server" />
</form>
</body>
</html>
