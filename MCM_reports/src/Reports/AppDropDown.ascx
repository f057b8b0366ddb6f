<%@ Control Language="C#" AutoEventWireup="false" Inherits="Reports.AppDropDown" %>
Application: <asp:DropDownList id="ddlApp" runat="server" AutoPostBack="True" />
<asp:RequiredFieldValidator id="requiredApp" runat="server" ControlToValidate="ddlApp" ErrorMessage="Choose an application." Text="*" />
