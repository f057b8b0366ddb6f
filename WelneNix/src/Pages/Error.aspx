<%@ Page Language="C#" AutoEventWireup="false" ValidateRequest="false" Inherits="WelneNix.Pages.Error" %>
<html>
<head><title>Error</title></head>
<body>
<h3>Error</h3>
<asp:Label id="lErrorMessage" runat="server" />
</body>
</html>
