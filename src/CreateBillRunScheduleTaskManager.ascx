<%@ Control Language="C#" Inherits="Welririx.Billing.CreateBillRunScheduleTaskManager" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<wx:GroupArea ID="GroupArea1" runat="server" GroupingText="Preview">
  <wx:Label ID="lblMyhansen" runat="server" Text="Preview the bill run" />
  <wx:EditBox ID="ebPreview" runat="server" ToolTip="Preview" DataType="Integer" />
  <wx:DropDownBox ID="dllBillingTimeFrame" runat="server" ToolTip="Billing Time Frame" />
  <wx:Label ID="lblPriorToRun" runat="server" Text="prior to the run" />
  <table>
    <tr><td><wx:Label ID="lblScheduleStartDate1" runat="server" Text="Schedule start" /></td>
      <td><wx:EditBox ID="ebFromDate" runat="server" ToolTip="From" DataType="Date" /></td>
      <td><wx:EditBox ID="ebToDate" runat="server" ToolTip="To" DataType="Date" /></td></tr>
    <tr><td><wx:Label ID="lblScheduleStartDate2" runat="server" Text="Next start" /></td>
      <td><wx:EditBox ID="EditBox2" runat="server" ToolTip="From" DataType="Date" /></td>
      <td><wx:EditBox ID="EditBox3" runat="server" ToolTip="To" DataType="Date" /></td></tr>
    <tr><td><wx:Label ID="lblScheduleStartDate3" runat="server" Text="" /></td>
      <td colspan="2"><wx:Label ID="lblPrevoiusTodate" runat="server" Text="" /></td></tr>
  </table>
</wx:GroupArea>
<wx:GroupArea ID="gaBillRun" runat="server" GroupingText="Bill Run">
  <wx:Label ID="lblParameters" runat="server" Text="Parameters" />
  <table>
    <tr><td>Run Type</td><td><wx:DropDownBox ID="ddRunType" runat="server" ToolTip="Run Type" onchange="document.getElementById('btnRunType').click();" />
      <button type="submit" id="btnRunType" name="__handler" value="OnClickRunType" style="display:none">Run Type</button></td></tr>
    <tr><td>Bill Type</td><td><wx:EditBox ID="ebBillType" runat="server" ToolTip="Bill Type" Required="true" />
      <button type="submit" name="__handler" value="OnClickBillTypePopup">...</button></td></tr>
    <tr><td>Commit Interval</td><td><wx:EditBox ID="ebCommitInterval" runat="server" ToolTip="Commit Interval" DataType="Integer" /></td></tr>
    <tr><td>Bill Date</td><td><wx:EditBox ID="ebBillDate" runat="server" ToolTip="Bill Date" DataType="Date" /></td></tr>
    <tr><td>Due Date</td><td><wx:EditBox ID="ebDueDate" runat="server" ToolTip="Due Date" DataType="Date" /></td></tr>
    <tr><td>Billing From</td><td><wx:EditBox ID="ebBillingFromDate" runat="server" ToolTip="Billing From" DataType="Date" /></td></tr>
    <tr><td>Billing To</td><td><wx:EditBox ID="ebBillingToDate" runat="server" ToolTip="Billing To" DataType="Date" /></td></tr>
    <tr><td>Billing Status</td><td><wx:EditBox ID="ebBillingStatus" runat="server" ToolTip="Billing Status" /></td></tr>
    <tr><td>Account Class</td><td><wx:EditBox ID="ebAccountClass" runat="server" ToolTip="Account Class" /></td></tr>
    <tr><td>Cycle</td><td><wx:EditBox ID="ebCycle" runat="server" ToolTip="Cycle" /></td></tr>
    <tr><td>Route</td><td><wx:EditBox ID="ebAddressRoute" runat="server" ToolTip="Route" />
      <button type="submit" name="__handler" value="OnClickRoutePopup">...</button></td></tr>
    <tr><td>Account Area</td><td><wx:EditBox ID="ebAccountArea" runat="server" ToolTip="Account Area" /></td></tr>
    <tr><td></td><td><wx:CheckBox ID="cbPreSelected" runat="server" Text="Use Pre-selected Accounts" /></td></tr>
  </table>
  <wx:Label ID="lblProceedBills" runat="server" Text="Proceed with bills" />
  <wx:CheckBox ID="cbPostBills" runat="server" Text="Post Bills" />
  <wx:CheckBox ID="cbOutputBills" runat="server" Text="Output Bills" />
</wx:GroupArea>
