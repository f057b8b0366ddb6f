<%@ Control Language="C#" AutoEventWireup="false" Inherits="MCM_application_editor.Controls.PromptList" %>
<input type="hidden" id="hPromptType" runat="server" />
<asp:DataList id="dlTextPart" runat="server" CssClass="body">
  <ItemTemplate>
    <asp:Panel id="pVariablePanel" runat="server">
      <asp:Label id="lVariablePartLabel" runat="server" />&nbsp;<asp:Label id="lVariableName" runat="server" />
    </asp:Panel>
    <asp:Panel id="pTextPanel" runat="server">
      <asp:Label id="lTextPartLabel" runat="server" />
      <asp:TextBox id="tbSayText" runat="server" Columns="60" />
      <asp:HyperLink id="hlPlay" runat="server" Text="play" />
      <asp:ImageButton id="ibUpload" runat="server" AlternateText="upload" ImageUrl="../Images/upload.svg" />
      <asp:ImageButton id="ibCall" runat="server" AlternateText="record by phone" ImageUrl="../Images/call.svg" />
      <asp:Panel id="pPromptValidation" runat="server" Visible="false">
        <asp:RegularExpressionValidator id="revPrompt" runat="server" ControlToValidate="tbSayText" Enabled="false"
          ValidationExpression="^[^()|]*$" Display="Dynamic" ErrorMessage="A text part may not contain ( ) or |." />
      </asp:Panel>
    </asp:Panel>
  </ItemTemplate>
</asp:DataList>
