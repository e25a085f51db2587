<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="AlvoZa.Crm.ExternalView.Service.Default" %>

<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title>AlvoZa CRM External View Service</title>
</head>
<body>
    <form id="form1" runat="server">
    <asp:Panel ID="uxConfiguration" runat="server">
        <p>CRM Online username: <asp:TextBox ID="uxUsername" runat="server" /></p>
        <p>CRM Online password: <asp:TextBox ID="uxPassword" runat="server" TextMode="Password" /></p>
        <p>CRM Online organisation: <asp:TextBox ID="uxOrganisation" runat="server" /></p>
        <p><asp:Button ID="uxValidate" runat="server" Text="Validate" OnClick="uxValidate_Click" /></p>
        <p><asp:Label ID="uxMessage" runat="server" /></p>
    </asp:Panel>
    </form>
</body>
</html>
