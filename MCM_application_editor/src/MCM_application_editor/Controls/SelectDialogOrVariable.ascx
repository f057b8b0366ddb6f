<%@ Control Language="C#" AutoEventWireup="false" Inherits="MCM_application_editor.Controls.SelectDialogOrVariable" %>
<p class="l3Head">Select a dialog or business variable in the tree</p>
