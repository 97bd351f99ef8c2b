<%@ Control Language="C#" Inherits="UserControls_SystematicGridUC" %>
<asp:GridView ID="gvSystematic" runat="server" DataKeyNames="Frequency">
<Columns>
<asp:TemplateField><ItemTemplate><asp:Literal ID="litSelect" runat="server" /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="Amount"><ItemTemplate><asp:TextBox ID="txtAmount" runat="server" /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="Instalments"><ItemTemplate><asp:TextBox ID="txtNoOfInstallment" runat="server" /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="Start date"><ItemTemplate><asp:TextBox ID="txtStartingDate" runat="server" /></ItemTemplate></asp:TemplateField>
</Columns>
</asp:GridView>
