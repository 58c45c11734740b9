<%@ Page Language="C#" AutoEventWireup="true" Inherits="SelraNia.Web.Enhancements.ProcessExplorer.Host.ProcessExplorer" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <table>
            <tr id="headerRow" runat="server">
                <td><asp:Literal ID="litTitle" runat="server" Text="<%$ Resources:Strings, ProcessExplorer %>" /></td>
            </tr>
        </table>
        <!-- The Process Explorer client, a separate program, reads initParams. -->
        <object type="application/x-silverlight-2" width="100%" height="100%">
            <param id="InitParameters" name="initParams" runat="server" />
        </object>
    </form>
</body>
</html>
