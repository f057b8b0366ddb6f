<%@ Page Language="C#" AutoEventWireup="false" Inherits="WelneNix.Pages.dashboard_detail" %>
<%@ Register TagPrefix="uc" TagName="DashboardDetailHeader" Src="../Controls/DashboardDetailHeader.ascx" %>
<html>
<head><title>Dashboard detail</title></head>
<body>
<form runat="server"><uc:DashboardDetailHeader id="ucDashboardDetailHeader" runat="server" /></form>
</body>
</html>
