<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="Form1" runat="server">
  <wx:Grid ID="grdLookup" runat="server" />
  <button type="submit" name="__handler" value="OnClickOK">OK</button>
  <button type="submit" name="__handler" value="OnClickCancel">Cancel</button>
</form>
</body>
</html>
