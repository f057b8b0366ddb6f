<%@ Application Language="C#" Inherits="MCM_application_editor.Global" %>
