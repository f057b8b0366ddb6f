<%@ Page Language="C#" AutoEventWireup="false" ClientTarget="uplevel" Inherits="WelneNix.Pages.Dashboard" %>
<%@ Register TagPrefix="uc" TagName="DashboardHeader" Src="../Controls/DashboardHeader.ascx" %>
<html>
<head><title>Dashboard</title></head>
<body>
<form runat="server"><uc:DashboardHeader id="ucDashboardHeader" runat="server" /></form>
</body>
</html>
