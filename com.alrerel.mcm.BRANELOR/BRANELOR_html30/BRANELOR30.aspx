<%@ Page Language="C#" AutoEventWireup="false" %>
<%
	// Starts a call or answers its next turn; html pages for the browser simulator, else VoiceXML or SALT XML
	var i = new com.alrerel.mcm.BRANELOR.Interface();
	var o = i.ProcessRequest(Request.Params, Request.Url.GetLeftPart(UriPartial.Path));
	Response.ContentType = i.mSpeechInterfaceType == "html" ? "text/html" : "text/xml";
	Response.Write(o);
%>
