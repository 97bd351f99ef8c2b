/*
 * Runs a web page for placing a new STP order or changing an existing one, with the order shown
 * and validated through the transactions master page. On the first request it reads the request
 * parameters and takes one of two paths. Scheme, AMC and exchange codes start a new order, while a
 * transaction mode with a transaction number loads an existing TransactionDetails. Both paths then
 * call SetSchemeDetails and SetUserAMCTransactionDetails to fill the master page, the grid user
 * control and the scheme dropdown. Hidden fields carry the codes, the mode, the transaction number
 * and the order time across postbacks. Submit sends mode "S" and swaps in the confirm section,
 * Confirm sends mode "C", and Cancel unlocks the fields again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using FT.GenericBL;
using FT.MutualFundBL;
using System.Text;
using FT;

/// <summary>
/// Implements IRequiresSessionState so the handler gets read and write session access, which the
/// logged-in user lookups on every request rely on.
/// </summary>
public class MF_frmSTPTransaction : BasePage, System.Web.SessionState.IRequiresSessionState
{
    protected FTWebControl.FTWebLiteral lblAMC;
    protected DropDownList ddlSchemeName;
    protected FTWebControl.FTWebLiteral FTWebLiteral1;
    protected RadioButtonList rblSTPOptions;
    protected UserControls_SystematicGridUC SysOEGridUC;
    protected CheckBox chkTC;
    protected HtmlInputHidden hidSchemeCode;
    protected HtmlInputHidden hidAMCCode;
    protected HtmlInputHidden hidTransactionMode;
    protected HtmlInputHidden hidTransactionNo;
    protected HtmlInputHidden hidLoginThruOdin;
    protected HtmlInputHidden hidOrderTime;
    protected HtmlInputHidden hidBackMenuId;
    protected FTWebControl.FTWebButton btnSubmit;
    protected FTWebControl.FTWebButton btnBack;
    protected HtmlGenericControl divSubmit;
    protected FTWebControl.FTWebButton btnConfirm;
    protected FTWebControl.FTWebButton btnCancel;
    protected HtmlGenericControl divConfirm;
    protected CustomValidator cvSTP;

    /// <summary>
    /// Filled only on the first request in Page_Load and not kept across postbacks, so it is null
    /// during button handlers.
    /// </summary>
    NameValueCollection nvcCollection = null;

    /// <summary>
    /// Casts base.Master, so the page throws InvalidCastException if it is ever hosted under a
    /// different master page type.
    /// </summary>
    public new MF_MasterPages_Transactions Master
    {
        get { return (MF_MasterPages_Transactions)base.Master; }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Runs on every request, postbacks included, because event subscriptions are not kept
            // between requests; without it the master's button would not reach
            // Master_btnClickedEvent.
            Master.btnClickedEvent += new EventHandler<EventArgs>(Master_btnClickedEvent);
            Master.TransactionType = MFCommon.TransactionType.STP.ToString();

            Master.PageTitle = "Mutual Fund - Place Order STP";
            // Runs before the postback check, so the grid state is restored on every request and
            // not only on the first.
            SysOEGridUC.PreservGridState();
            if (!Page.IsPostBack)
            {
                ddlSchemeName.Focus();
                // A null collection skips both entry paths and shows message MF38.
                nvcCollection = RequestManager.GetNameValueCollection();
                if (nvcCollection != null)
                {
                    this.Master.BindGroupId();
                    this.Master.BindExchange();

                    string strSchemeCode = string.Empty;
                    string strAMCCode = string.Empty;
                    string strUserId = string.Empty;
                    string strGroupId = string.Empty;
                    string strTransactionNo = string.Empty;
                    string strFolioNo = string.Empty;
                    string strECCode = string.Empty;

                    // All three keys are needed for the new-order path. Otherwise the
                    // TransactionMode branch is tried, and when neither applies the page loads
                    // empty with no message.
                    if (!string.IsNullOrEmpty(nvcCollection["SchemeCode"]) && !string.IsNullOrEmpty(nvcCollection["AMCCode"])
                        && !string.IsNullOrEmpty(nvcCollection["EC"]))
                    {
                        strSchemeCode = nvcCollection["SchemeCode"];
                        strAMCCode = nvcCollection["AMCCode"];
                        this.hidSchemeCode.Value = strSchemeCode;
                        this.hidAMCCode.Value = strAMCCode;
                        strECCode = nvcCollection["EC"];
                        this.Master.ExchangeCode = strECCode;
                        if (strSchemeCode.Length > 0 && strAMCCode.Length > 0)
                        {
                            this.hidBackMenuId.Value = "UH";
                            SetSchemeDetails(strSchemeCode, strECCode);

                            // A client and group given in the request fix the order to that
                            // client, so the client selector is disabled. Only admin users also
                            // get them pushed into the master's ClientId and GroupId.
                            if (!string.IsNullOrEmpty(nvcCollection["ClientId"]) && !string.IsNullOrEmpty(nvcCollection["GroupId"]))
                            {
                                strUserId = nvcCollection["ClientId"];
                                strGroupId = nvcCollection["GroupId"];
                                strFolioNo = nvcCollection["FolioNo"];
                                SetUserAMCTransactionDetails(strUserId, strGroupId, strECCode, strSchemeCode, strAMCCode, strFolioNo, ((int)MFCommon.TransactionMode.PlaceOrder).ToString(), null);
                                if (GenericConfigManager.IsAdminUser)
                                {
                                    Master.ClientId = strUserId;
                                    Master.GroupId = strGroupId;
                                }
                                Master.EnabledClientId = false;
                            }
                            else
                            {
                                // With no client in the request, non-admin users load details for
                                // their own login and the master's folio. Admin users load nothing
                                // here, and their user details come later through
                                // Master_btnClickedEvent.
                                this.hidBackMenuId.Value = "MW";
                                if (!GenericConfigManager.IsAdminUser)
                                {
                                    strUserId = SessionManager.GetLoggedinUser.UserId;
                                    strGroupId = SessionManager.GetLoggedinUser.GroupId;
                                    SetUserAMCTransactionDetails(strUserId, strGroupId, strECCode, strSchemeCode, strAMCCode, Master.FolioNo, ((int)MFCommon.TransactionMode.PlaceOrder).ToString(), null);
                                }
                            }
                        }
                        else
                        {
                            Master.SetErrorMessage(MsgManager.GetMsgCodeValue("MF19"), false);
                        }
                    }
                    else if (!string.IsNullOrEmpty(nvcCollection["TransactionMode"]))
                    {
                        this.hidTransactionMode.Value = nvcCollection["TransactionMode"];
                        if (!string.IsNullOrEmpty(nvcCollection["TransactionNo"]))
                        {
                            strTransactionNo = nvcCollection["TransactionNo"];
                            if (strTransactionNo.Length > 0)
                            {
                                // Loads the stored transaction by number. Its scheme, AMC,
                                // exchange, user and folio then drive everything below in place of
                                // request values.
                                TransactionDetails objTransactionDetails = new TransactionDetails(strTransactionNo, MFCommon.TransactionType.STP.ToString(),SessionManager.GetLoggedinUser.UserInfo.MFConString);
                                if (this.hidTransactionMode.Value == ((int)MFCommon.TransactionMode.ModifyOrder).ToString())
                                {
                                    // Stores "number|InTransactionSeqNo", for example "1001|1002",
                                    // which SubmitTransactionToMaster splits at '|' to rebuild the
                                    // sequence numbers for the changed order.
                                    this.hidTransactionNo.Value = strTransactionNo + "|" + objTransactionDetails.InTransactionSeqNo;
                                    this.hidBackMenuId.Value = "OB";
                                }
                                else if (this.hidTransactionMode.Value == ((int)MFCommon.TransactionMode.ModifySTP).ToString())
                                {
                                    this.hidBackMenuId.Value = "SB";
                                }
                                
                                strSchemeCode = objTransactionDetails.SchemeCode;
                                this.hidSchemeCode.Value = strSchemeCode;
                                this.hidAMCCode.Value = objTransactionDetails.AMCCode;
                                strECCode = objTransactionDetails.ExchangeCode.ToString();
                                Master.ExchangeCode = strECCode;

                                if (GenericConfigManager.IsAdminUser)
                                {
                                    Master.ClientId = objTransactionDetails.UserId;
                                    Master.GroupId = objTransactionDetails.GroupId;
                                }
                                Master.EnabledClientId = false;

                                if (strSchemeCode.Length > 0)
                                {
                                    SetSchemeDetails(strSchemeCode, strECCode);
                                    // Passes the loaded transaction so that
                                    // SetUserAMCTransactionDetails can prefill the grid and
                                    // selections for the two modify modes.
                                    SetUserAMCTransactionDetails(objTransactionDetails.UserId, objTransactionDetails.GroupId, objTransactionDetails.ExchangeCode.ToString(), strSchemeCode, objTransactionDetails.AMCCode, objTransactionDetails.FolioNo, this.hidTransactionMode.Value, objTransactionDetails);
                                }
                                else
                                {
                                    Master.SetErrorMessage(MsgManager.GetMsgCodeValue("MF19"), false);
                                }
                            }
                            else
                            {
                                Master.SetErrorMessage(MsgManager.GetMsgCodeValue("MF37"), false);
                            }
                        }
                    }
                }
                else
                {
                    Master.SetErrorMessage(MsgManager.GetMsgCodeValue("MF38"), false);
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure during loading is logged and the user sees the same MF38 message as for
            // missing parameters.
            ErrorLog.WriteLog("frmSTPTransaction.aspx", "Page_Load", ex.ToString());
            Master.SetErrorMessage(MsgManager.GetMsgCodeValue("MF38"), false);
        }
    }
    /// <summary>
    /// Reloads user and scheme data from the master's current client, group, exchange and folio. It
    /// always uses PlaceOrder mode with no transaction, so the modify prefill branches are skipped.
    /// </summary>
    private void Master_btnClickedEvent(object sender, EventArgs e)
    {
        SetUserAMCTransactionDetails(Master.ClientId, Master.GroupId, Master.ExchangeCode, hidSchemeCode.Value, hidAMCCode.Value, Master.FolioNo, ((int)MFCommon.TransactionMode.PlaceOrder).ToString(), null);
    }
    /// <summary>
    /// Function is used to set the scheme basic details.
    /// </summary>
    /// <param name="strSchemeCode"></param>
    private void SetSchemeDetails(string strSchemeCode, string strExchCode)
    {
        // Convert.ToInt32 throws on a non-numeric exchange code. The exception reaches the
        // caller's catch block.
        GenericResponse objGenericResponse = MFManager.GetSchemeDetails(Convert.ToInt32(strExchCode), strSchemeCode, MFCommon.TransactionType.STP.ToString(),SessionManager.GetLoggedinUser.UserInfo.MFConString,SessionManager.GetLoggedinUser.XPlazaGroupId);
        if (objGenericResponse.ResponseStatus && objGenericResponse.ResponseDataset.Tables.Count > 0)
        {
            //Bind Scheme Basic Details
            Master.SetSchemeBasicDetails(objGenericResponse.ResponseDataset);
            // The master page receives the whole dataset, while the grid is bound from the second
            // table only. When that table is empty, nothing is bound to the grid.
            DataTable dtSchemeSTPDetails = objGenericResponse.ResponseDataset.Tables[1];
            if (dtSchemeSTPDetails != null && dtSchemeSTPDetails.Rows.Count > 0)
            {
                SetSchemeSTPDetails(dtSchemeSTPDetails);
            }
        }
    }
    private void SetUserAMCTransactionDetails(string strUserId, string strGroupId, string strExchCode, string strSchemeCode, string strAMCCode, string strFolioNo, string strTransactionMode, TransactionDetails objTransactionDetails)
    {
        // Fetches the user's details for this scheme and AMC before any binding, because the
        // response is used after the modify prefill steps below.
        GenericResponse objGenericResponse =  MFManager.GetUserAMCDetails(strUserId, strGroupId, Convert.ToInt32(strExchCode), strSchemeCode, strAMCCode, strFolioNo, "P", "Y", MFCommon.TransactionType.STP.ToString(),SessionManager.GetLoggedinUser.UserInfo.MFConString);
        //Bind Trasaction Information To Master
        Master.TransactionType = MFCommon.TransactionType.STP.ToString();
        SysOEGridUC.TransactionType = MFCommon.TransactionType.STP.ToString();
        // The ModifyOrder path needs a non-null objTransactionDetails. Every PlaceOrder call
        // passes null and never enters it. The amount is formatted with two decimals, so 1500
        // becomes "1500.00".
        if (strTransactionMode == ((int)MFCommon.TransactionMode.ModifyOrder).ToString())
        {
            // Keeps the order's last update time in a hidden field so SubmitTransactionToMaster
            // can send it back as LastUpdateTime.
            this.hidOrderTime.Value = objTransactionDetails.LastUpdateTime;
            SysOEGridUC.TransactionMode = ((int)MFCommon.TransactionMode.ModifyOrder).ToString();
            SysOEGridUC.Amount = objTransactionDetails.Amount.ToString("0.00");
            SysOEGridUC.NoOfInstallment = objTransactionDetails.EnrolmentPeriod.ToString();
            SysOEGridUC.Frequency = objTransactionDetails.Frequency;
            SysOEGridUC.StartingDate = objTransactionDetails.StartingDate;
            ddlSchemeName.SelectedValue = objTransactionDetails.InSchemeCode;
            rblSTPOptions.SelectedValue = objTransactionDetails.Option.ToString();
            SysOEGridUC.SetModifiedDetails();
        }
        // ModifySTP prefills the grid from the existing order but resets hidTransactionMode to
        // PlaceOrder, so a later submit goes through the new-order branch of
        // SubmitTransactionToMaster. This path does not copy StartingDate.
        if (strTransactionMode == ((int)MFCommon.TransactionMode.ModifySTP).ToString())
        {
            this.hidTransactionMode.Value = ((int)MFCommon.TransactionMode.PlaceOrder).ToString();
            SysOEGridUC.TransactionMode = ((int)MFCommon.TransactionMode.ModifySTP).ToString();
            SysOEGridUC.Amount = objTransactionDetails.Amount.ToString("0.00");
            SysOEGridUC.NoOfInstallment = objTransactionDetails.EnrolmentPeriod.ToString();
            SysOEGridUC.Frequency = objTransactionDetails.Frequency;
            ddlSchemeName.SelectedValue = objTransactionDetails.InSchemeCode;
            rblSTPOptions.SelectedValue = objTransactionDetails.Option.ToString();
            SysOEGridUC.SetModifiedDetails();
        }
        if (objGenericResponse.ResponseStatus && objGenericResponse.ResponseDataset.Tables.Count > 0)
        {
            // Receives hidTransactionMode.Value after the reset above, so for ModifySTP the master
            // sees PlaceOrder.
            Master.SetUserSchemeDetails(objGenericResponse.ResponseDataset, hidTransactionMode.Value, objTransactionDetails);
        }

        //Bind Scheme Combo.
        GenericResponse objGeneric = MFCommonMethods.GetAMCWiseSchemeList(strAMCCode,SessionManager.GetLoggedinUser.XPlazaGroupId,strSchemeCode, "STP",SessionManager.GetLoggedinUser.UserInfo.MFConString);
        if (objGeneric.ResponseStatus && objGeneric.ResponseDataset.Tables.Count > 0)
        {
            ddlSchemeName.DataSource = objGeneric.ResponseDataset.Tables[0];
            ddlSchemeName.DataTextField = "sSchemeName";
            ddlSchemeName.DataValueField = "nSchemeCode";
            ddlSchemeName.DataBind();
            // Adds "Select" at index 0 after binding, used as both the text and the value of that
            // item.
            ddlSchemeName.Items.Insert(0, "Select");
        }

        // Refreshed on every call so it matches the user currently loaded.
        hidLoginThruOdin.Value = MFManager.GetLoginThruOdin(strUserId, strGroupId,SessionManager.GetLoggedinUser.UserInfo.MFConString);
    }

    private void SetSchemeSTPDetails(DataTable dtSTPDetails)
    {
        // Hands the scheme's STP rows straight to the grid user control.
        SysOEGridUC.BindGrid(dtSTPDetails);
    }
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        try
        {
            // Copies the selected grid row into the control's properties before the master
            // validates the form.
            SysOEGridUC.SetSelectedRowValues();
            // When the master's validation fails, nothing is sent.
            if (Master.OnSubmit())
            {
                // Takes the login flag from the master, replacing the value set during loading.
                hidLoginThruOdin.Value = Master.LoginThruOdin;
                // Mode "S" is the first step of a two-step submit. Messages are shown even when
                // the call succeeds, and success locks the inputs until Confirm or Cancel is
                // clicked.
                GenericResponse objGenericResponse = SubmitTransactionToMaster("S");
                if (objGenericResponse.Messages.Count > 0)
                {
                    Master.SetErrorMessage(PrepareDisplayMessage(objGenericResponse.Messages), false);
                }
                if (objGenericResponse.ResponseStatus)
                {
                    DisableFields();
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmSTPTransaction.aspx", "btnSubmit_Click", ex.ToString());
            // Errors from submitting, including bad numeric grid values, are logged and shown as
            // MF45.
            Master.SetErrorMessage(MsgManager.GetMsgCodeValue("MF45"), false);
        }
    }
    /// <summary>
    /// Function is used to frame the message with <br> for web
    /// </summary>
    private string PrepareDisplayMessage(List<string> lstMessages)
    {
        // Prefixes each message with "<br/><li>", so ["A","B"] becomes "<br/><li>A<br/><li>B". An
        // empty list gives an empty string.
        StringBuilder sbMessages = new StringBuilder();
        foreach (var strMessage in lstMessages)
        {
            sbMessages.Append("<br/><li>");
            sbMessages.Append(strMessage);
        }
        return sbMessages.ToString();
    }
    /// <summary>
    /// Function used to Submit STP Transaction To Master.
    /// </summary>
    private GenericResponse SubmitTransactionToMaster(string strOEUIMode)
    {
        // Builds a new transaction from the hidden fields and controls on each call. It is sent as
        // type TO with subtype STP, and its incoming side is typed TI.
        TransactionDetails objTransactionDetails = new TransactionDetails();
        objTransactionDetails.SchemeCode = this.hidSchemeCode.Value.Trim();
        objTransactionDetails.AMCCode = this.hidAMCCode.Value.Trim();
        objTransactionDetails.TransactionType = MFCommon.TransactionType.TO.ToString();
        objTransactionDetails.SubTransactionType = MFCommon.TransactionType.STP.ToString();

        if (hidTransactionMode.Value == ((int)MFCommon.TransactionMode.ModifyOrder).ToString())
        {
            objTransactionDetails.TransactionMode = ((int)MFCommon.TransactionMode.ModifyOrder).ToString();
            // Expects the two-part value written in Page_Load, using the first part for both
            // TransactionSeqNo and BaseTransactionSeqNo.
            string[] arrTransactionSeqNo = hidTransactionNo.Value.Split('|');
            objTransactionDetails.TransactionSeqNo = arrTransactionSeqNo[0].Trim();
            objTransactionDetails.BaseTransactionSeqNo = arrTransactionSeqNo[0].Trim();
            objTransactionDetails.InTransactionSeqNo = arrTransactionSeqNo[1].Trim();
            objTransactionDetails.LastUpdateTime = hidOrderTime.Value.Trim();
        }
        else
        {
            objTransactionDetails.TransactionMode = ((int)MFCommon.TransactionMode.PlaceOrder).ToString();
        }
        // Called here as well so the Confirm path, which skips btnSubmit_Click, also reads the
        // current grid selection.
        SysOEGridUC.SetSelectedRowValues();
        objTransactionDetails.Amount = Convert.ToDouble(SysOEGridUC.Amount);
        objTransactionDetails.Frequency = SysOEGridUC.Frequency;
        objTransactionDetails.EnrolmentPeriod = Convert.ToInt32(SysOEGridUC.NoOfInstallment);
        // Counts the remaining dues as the enrolment period minus one, so 12 installments give 11
        // and 0 gives -1.
        objTransactionDetails.RemainingDues = objTransactionDetails.EnrolmentPeriod - 1;
        objTransactionDetails.StartingDate = SysOEGridUC.StartingDate;
        objTransactionDetails.Option = rblSTPOptions.SelectedValue;
        objTransactionDetails.InSchemeCode = ddlSchemeName.SelectedValue;
        objTransactionDetails.InTransactionType = MFCommon.InTransactionType.TI.ToString();

        return Master.SubmitTransaction(objTransactionDetails, strOEUIMode);
    }
    protected void btnConfirm_Click(object sender, EventArgs e)
    {
        try
        {
            // Mode "C" sends the same rebuilt transaction for confirmation. On failure the
            // messages are shown and the form is unlocked for correction. On success the message
            // is MF145 for a changed order and MF46 otherwise.
            GenericResponse objGenericResponse = SubmitTransactionToMaster("C");
            if (!objGenericResponse.ResponseStatus)
            {
                Master.SetErrorMessage(PrepareDisplayMessage(objGenericResponse.Messages), false);
                EnableFields();
            }
            else
            {
                if (hidTransactionMode.Value == ((int)MFCommon.TransactionMode.ModifyOrder).ToString())
                {
                    Master.SetErrorMessage(MsgManager.GetMsgCodeValue("MF145"), true);
                }
                else
                {
                    Master.SetErrorMessage(MsgManager.GetMsgCodeValue("MF46"), true);
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmSTPTransaction.aspx", "btnConfirm_Click", ex.ToString());
            Master.SetErrorMessage(MsgManager.GetMsgCodeValue("MF45"), false);
        }
    }
    /// <summary>
    /// Function Disable the Fields After Successful Transaction.
    /// </summary>
    private void DisableFields()
    {
        // Locks the order inputs and the grid, and swaps the visible section from submit to
        // confirm through inline display styles.
        this.rblSTPOptions.Enabled = false;
        this.ddlSchemeName.Enabled = false;
        this.chkTC.Enabled = false;
        divSubmit.Style.Add("display", "none");
        divConfirm.Style.Add("display", "block");

        SysOEGridUC.EnblDsblGrid(false);
    }

    /// <summary>
    /// Function Enable the Fields.
    /// </summary>
    private void EnableFields()
    {
        // Reverses DisableFields, showing the submit section again and hiding the confirm section.
        this.rblSTPOptions.Enabled = true;
        this.ddlSchemeName.Enabled = true;
        this.chkTC.Enabled = true;
        divSubmit.Style.Add("display", "block");
        divConfirm.Style.Add("display", "none");

        SysOEGridUC.EnblDsblGrid(true);
    }


    protected void btnBack_Click(object sender, EventArgs e)
    {
        // Transfers on the server to the unit holdings page, passing false so this page's form and
        // query values are not kept.
        Server.Transfer("frmUnitHoldings.aspx", false);
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Cancelling only unlocks the form. Nothing is sent to the master, so the user can edit
        // and submit again.
        EnableFields();
    }
}
