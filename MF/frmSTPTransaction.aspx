<%@ Page Language="C#" MasterPageFile="~/MF/MasterPages/Transactions.master" Src="frmSTPTransaction.aspx.cs" Inherits="MF_frmSTPTransaction" %>
<%@ Register TagPrefix="uc" TagName="SystematicGridUC" Src="~/UserControls/SystematicGridUC.ascx" %>
<asp:Content ContentPlaceHolderID="cph" runat="server">
<ft:FTWebLiteral ID="lblAMC" runat="server" Text="Transfer to" /> <asp:DropDownList ID="ddlSchemeName" runat="server" />
<ft:FTWebLiteral ID="FTWebLiteral1" runat="server" Text="Option" />
<asp:RadioButtonList ID="rblSTPOptions" runat="server" RepeatDirection="Horizontal">
<asp:ListItem Value="G">Growth</asp:ListItem><asp:ListItem Value="D">Dividend</asp:ListItem>
</asp:RadioButtonList>
<uc:SystematicGridUC ID="SysOEGridUC" runat="server" />
<asp:CheckBox ID="chkTC" runat="server" Text="I accept the terms" />
<asp:CustomValidator ID="cvSTP" runat="server" />
<input type="hidden" id="hidSchemeCode" runat="server" /><input type="hidden" id="hidAMCCode" runat="server" />
<input type="hidden" id="hidTransactionMode" runat="server" /><input type="hidden" id="hidTransactionNo" runat="server" />
<input type="hidden" id="hidLoginThruOdin" runat="server" /><input type="hidden" id="hidOrderTime" runat="server" />
<input type="hidden" id="hidBackMenuId" runat="server" />
<div id="divSubmit" runat="server">
<ft:FTWebButton ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
<ft:FTWebButton ID="btnBack" runat="server" Text="Back" OnClick="btnBack_Click" />
</div>
<div id="divConfirm" runat="server" hidden="hidden">
<ft:FTWebButton ID="btnConfirm" runat="server" Text="Confirm" OnClick="btnConfirm_Click" />
<ft:FTWebButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
</div>
</asp:Content>
