<%@ Application Inherits="MCM_reports.Global" %>
