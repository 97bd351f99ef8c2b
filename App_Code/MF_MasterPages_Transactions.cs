/*
 * Master page framing the transaction pages: a client bar shown only to admins, a scheme details
 * view, the folio list with the chosen folio's units, and a coloured message line. Admins pick
 * client and group in the bar, while other users get the session user's ids; ClientId and GroupId
 * hide this difference from content pages. The Go button raises btnClickedEvent so that a content
 * page handles the submission. OnSubmit checks that a client and a folio are chosen.
 * SubmitTransaction stamps the bar's client, group, exchange and folio onto the order before
 * MFManager checks and saves it, always with the session user's connection string.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using FT.GenericBL;
using FT.MutualFundBL;

/// <summary>
/// The frame of the transaction pages: client bar, scheme, holding and message line.
/// </summary>
public class MF_MasterPages_Transactions : MasterPage
{
    protected PlaceHolder phClient;
    protected TextBox txtClientId;
    protected DropDownList ddlGroupId;
    protected DropDownList ddlExchange;
    protected DropDownList ddlFolioNo;
    protected Literal litUnits;
    protected DetailsView dvScheme;
    protected Label lblMessage;

    /// <summary>
    /// Raised by the Go button. An exception thrown by a handler is caught in btnGo_Click and only
    /// logged.
    /// </summary>
    public event EventHandler<EventArgs> btnClickedEvent;
    public string TransactionType { get; set; }

    public string PageTitle
    {
        set { Page.Title = value; }
    }
    public string ExchangeCode
    {
        get { return ddlExchange.SelectedValue; }
        set { ddlExchange.SelectedValue = value; }
    }
    public string ClientId
    {
        // Admins get the trimmed text box; other users get the session user's id, whatever the box
        // holds.
        get { return GenericConfigManager.IsAdminUser ? txtClientId.Text.Trim() : SessionManager.GetLoggedinUser.UserId; }
        set { txtClientId.Text = value; }
    }
    public string GroupId
    {
        get { return GenericConfigManager.IsAdminUser ? ddlGroupId.SelectedValue : SessionManager.GetLoggedinUser.GroupId; }
        set { ddlGroupId.SelectedValue = value; }
    }
    public bool EnabledClientId
    {
        set { txtClientId.Enabled = ddlGroupId.Enabled = value; }
    }
    public string FolioNo
    {
        get { return ddlFolioNo.SelectedValue; }
    }
    public string LoginThruOdin
    {
        // Looked up by the current ClientId and GroupId; "N" when Users has no such row.
        get { return MFManager.GetLoginThruOdin(ClientId, GroupId, ConString); }
    }
    private string ConString
    {
        get { return SessionManager.GetLoggedinUser.UserInfo.MFConString; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, so the client bar's visibility follows the admin setting each
        // time.
        phClient.Visible = GenericConfigManager.IsAdminUser;
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            // With no subscriber the click does nothing.
            btnClickedEvent?.Invoke(sender, e);
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("Transactions.master", "btnGo_Click", ex.ToString());
        }
    }
    public void BindGroupId()
    {
        ddlGroupId.DataSource = MFCommonMethods.GetGroupList(ConString).ResponseDataset;
        ddlGroupId.DataBind();
    }
    public void BindExchange()
    {
        ddlExchange.DataSource = MFCommonMethods.GetExchangeList(ConString).ResponseDataset;
        ddlExchange.DataBind();
    }
    public void SetErrorMessage(string strMessage, bool blnIsSuccess)
    {
        lblMessage.Text = strMessage;
        lblMessage.ForeColor = blnIsSuccess ? Color.Green : Color.Red;
    }
    public void SetSchemeBasicDetails(DataSet dsScheme)
    {
        // Only the first table binds; any further tables in the set are ignored.
        dvScheme.DataSource = dsScheme.Tables[0];
        dvScheme.DataBind();
    }
    /// <summary>
    /// Binds the user's folios in the scheme, an order's folio chosen, and the units of the chosen one.
    /// </summary>
    public void SetUserSchemeDetails(DataSet dsHoldings, string strTransactionMode, TransactionDetails objTransactionDetails)
    {
        ddlFolioNo.DataSource = dsHoldings.Tables[0];
        ddlFolioNo.DataBind();
        if (objTransactionDetails != null)
        {
            // A folio that is not among the bound holdings makes the DropDownList throw
            // ArgumentOutOfRangeException.
            ddlFolioNo.SelectedValue = objTransactionDetails.FolioNo;
        }
        // Units are read by position, so list item i must be row i of the table. An empty list
        // gives SelectedIndex -1 and blank units. With folios A and B and B chosen, Rows[1] is
        // read.
        litUnits.Text = ddlFolioNo.SelectedIndex < 0 ? string.Empty : dsHoldings.Tables[0].Rows[ddlFolioNo.SelectedIndex]["Units"].ToString();
    }
    public bool OnSubmit()
    {
        // Client is checked first, so a blank client reports MF155 even when the folio is blank
        // too. Null means both are set.
        string strMsgCode = string.IsNullOrEmpty(ClientId) ? "MF155" : string.IsNullOrEmpty(FolioNo) ? "MF156" : null;
        if (strMsgCode != null)
        {
            SetErrorMessage(MsgManager.GetMsgCodeValue(strMsgCode), false);
        }
        return strMsgCode == null;
    }
    public GenericResponse SubmitTransaction(TransactionDetails objTransactionDetails, string strOEUIMode)
    {
        objTransactionDetails.UserId = ClientId;
        objTransactionDetails.GroupId = GroupId;
        // Convert.ToInt32 throws when the exchange list has no selection, because its value is
        // then empty.
        objTransactionDetails.ExchangeCode = Convert.ToInt32(ExchangeCode);
        objTransactionDetails.FolioNo = FolioNo;
        // strOEUIMode is passed through unchanged; MFManager saves only when it is "C".
        return MFManager.SubmitTransaction(objTransactionDetails, strOEUIMode, ConString);
    }
}
