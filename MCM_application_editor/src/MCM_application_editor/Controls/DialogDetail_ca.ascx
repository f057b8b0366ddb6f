<%@ Control Language="C#" AutoEventWireup="false" Inherits="MCM_application_editor.Controls.DialogDetail_ca" %>
<%@ Register TagPrefix="ComponentArt" Namespace="ComponentArt.Web.UI" Assembly="ComponentArt.Web.UI" %>
<script type="text/javascript">
function hideUpdateDiv() { document.getElementById('updateDiv').style.display = 'none'; }
</script>
<p class="l3Head">Dialog: <asp:Label id="lDialog" runat="server" /></p>
<asp:Panel id="pDiv" runat="server" BackColor="#E5FAE6" style="padding:8px; border:1px solid #999">
  <ComponentArt:TabStrip id="tbPrompts" runat="server">
    <Tabs>
      <ComponentArt:TabStripTab ID="tbpMainPrompt" Text="Main prompt" />
      <ComponentArt:TabStripTab ID="tbpHelpPrompt" Text="Help prompt" />
    </Tabs>
  </ComponentArt:TabStrip>
  <ComponentArt:MultiPage id="mpPrompts" runat="server" />
</asp:Panel>
<p><asp:Button id="bUpdate" runat="server" Text="Update" /></p>
<div id="updateDiv"><asp:Label id="lStatus" runat="server" CssClass="body" /></div>
