<%@ Page Language="C#" %>
<%@ Import Namespace="FT.GenericBL" %>
<%@ Import Namespace="FT.MutualFundBL" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        LoggedinUser objUser = SessionManager.GetLoggedinUser;
        gvHoldings.DataSource = MFManager.GetUserAMCDetails(objUser.UserId, objUser.GroupId, 0, "", "", "", "P", "Y", "STP", objUser.UserInfo.MFConString).ResponseDataset;
        gvHoldings.DataBind();
    }
</script>
<html>
<body>
<form runat="server">
<asp:GridView ID="gvHoldings" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:BoundField DataField="SchemeName" HeaderText="Scheme" />
<asp:BoundField DataField="FolioNo" HeaderText="Folio" />
<asp:BoundField DataField="Units" HeaderText="Units" />
<asp:HyperLinkField Text="STP" DataNavigateUrlFields="SchemeCode,AMCCode,ExchangeCode,UserId,GroupId,FolioNo"
    DataNavigateUrlFormatString="frmSTPTransaction.aspx?SchemeCode={0}&AMCCode={1}&EC={2}&ClientId={3}&GroupId={4}&FolioNo={5}" />
</Columns>
</asp:GridView>
</form>
</body>
</html>
