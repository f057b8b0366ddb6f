<%@ Page Language="C#" AutoEventWireup="false" Inherits="MCM_application_editor.Pages.MCM_editor_help" %>
<%@ Register TagPrefix="uc" TagName="SelectDialogOrVariable" Src="../Controls/SelectDialogOrVariable.ascx" %>
<html>
<head><title>Help</title><link rel="stylesheet" type="text/css" href="../CSS/style_ie.css"></head>
<body>
<uc:SelectDialogOrVariable id="ucSelect" runat="server" />
<div class="body">
  <p>Pick an application in the list at the top. Its tree shows the scripts, their functions with the
  dialogs and calls they make, and the business variables; linked applications follow it and are read-only.</p>
  <p>Click a call to jump to the function it calls. Click a dialog to edit its prompt text on the main and
  help tabs, or a business variable to edit its value, then press Update: the application is saved and relinked.
  If the linker reports errors, follow the link to see them.</p>
  <p>Use the folder icon to upload a wav file for a text part, the phone icon to record it by phone, and
  play to hear it. Text parts may not contain ( ) or |.</p>
</div>
</body>
</html>
