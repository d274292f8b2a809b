<%@ Page Language="C#" Inherits="Welririx.Portal.BatchManagerPage" %>
<%-- Stand-in for the Welririx portal (the product's host, not to be had here): the batch manager page. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Batch manager</title></head>
<body>
<h1>Batch manager</h1>
<form id="form1" runat="server">
  <asp:Literal ID="litMessages" runat="server" />
  <asp:PlaceHolder ID="phPage" runat="server" />
</form>
<p><a href="Default.aspx">To-do list</a></p>
</body>
</html>
