<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Cars</title></head>
<body>
  <form id="form" runat="server">
    <ar:WebViewer ID="viewer" runat="server" ReportName="cars.rdlx" Height="600px" Width="100%" />
  </form>
</body>
</html>
