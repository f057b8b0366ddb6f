<%@ Control Language="C#" AutoEventWireup="false" Inherits="WelneNix.Controls.DashboardDetailHeader" %>
<%@ Register TagPrefix="uc" TagName="ChartControl" Src="ChartControl.ascx" %>
<table><tr>
<td><uc:ChartControl id="ucCPUChart" runat="server" /></td>
<td><uc:ChartControl id="ucMemoryChart" runat="server" /></td>
<td><uc:ChartControl id="ucSessionsChart" runat="server" /></td>
<td valign="top">Active calls: <asp:Label id="lActiveSessions" runat="server" /><br>
Earliest call start: <asp:Label id="lEarliestCallStart" runat="server" /><br>
Latest call start: <asp:Label id="lLatestCallStart" runat="server" /><br>
<asp:LinkButton id="lbtShowDetails" runat="server" /></td>
</tr></table>
<asp:DataList id="dlSessions" runat="server" RepeatLayout="Table" CellPadding="3" GridLines="Both">
<HeaderTemplate>Session | Application | Interface | Call start | Turn | Turn end | Prompt | Reco on | User input | Confidence | Matched | Event type | Event value</HeaderTemplate>
<ItemTemplate><asp:Label id="lSessionId" runat="server" /> | <asp:Label id="lApplication" runat="server" /> | <asp:Label id="lInterface" runat="server" /> | <asp:Label id="lCallStart" runat="server" /> | <asp:Label id="lTurn" runat="server" /> | <asp:Label id="lTurnEnd" runat="server" /> | <asp:Label id="lPrompt" runat="server" /> | <asp:Label id="lRecoOn" runat="server" /> | <asp:Label id="lUserInput" runat="server" /> | <asp:Label id="lRecoConf" runat="server" /> | <asp:Label id="lMatched" runat="server" /> | <asp:Label id="lEventType" runat="server" /> | <asp:Label id="lEventValue" runat="server" /></ItemTemplate>
</asp:DataList>
