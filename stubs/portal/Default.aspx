<%@ Page Language="C#" Inherits="Welririx.Portal.ToDoListPage" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<%-- Stand-in for the Welririx portal (the product's host, not to be had here): the to-do list page. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>To-do list</title></head>
<body>
<h1>Upcoming bill runs</h1>
<form id="form1" runat="server">
  <asp:Literal ID="litMessages" runat="server" />
  <wx:Grid ID="grid" runat="server" />
  <asp:PlaceHolder ID="phCommands" runat="server" />
</form>
<p><a href="BatchManager.aspx">Batch manager</a></p>
</body>
</html>
