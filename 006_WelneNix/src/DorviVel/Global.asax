<%@ Application Inherits="DorviVel.Global" %>
