/*
 * Shows a scheme's rules in a grid with one radio button per row and text boxes for amount,
 * instalments and start date. The radio buttons are raw HTML written in OnPreRender, so the choice
 * comes back only as the posted rdoFrequency row index, which PreservGridState makes the selected
 * row. SetSelectedRowValues then copies that row's data key, used as the frequency, and its text
 * boxes into the string properties. SetModifiedDetails works the other way, selecting and filling
 * the row whose key equals Frequency.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// A scheme's systematic plan rules: amount, instalments and start date are entered in the row chosen.
/// </summary>
public class UserControls_SystematicGridUC : UserControl
{
    protected GridView gvSystematic;

    public string TransactionType { get; set; }
    public string TransactionMode { get; set; }
    public string Amount { get; set; }
    public string NoOfInstallment { get; set; }
    public string Frequency { get; set; }
    public string StartingDate { get; set; }

    public void BindGrid(DataTable dtRules)
    {
        gvSystematic.DataSource = dtRules;
        gvSystematic.DataBind();
    }
    public void PreservGridState()
    {
        if (Request.Form["rdoFrequency"] != null)
        {
            // The posted value is a row index, so the rows must be bound in the same order as when
            // rendered. A non-numeric value makes Convert.ToInt32 throw.
            gvSystematic.SelectedIndex = Convert.ToInt32(Request.Form["rdoFrequency"]);
        }
    }
    public void SetSelectedRowValues()
    {
        // SelectedRow is null while SelectedIndex is -1 or past the last row; the properties then
        // keep their earlier values.
        GridViewRow gvrSelected = gvSystematic.SelectedRow;
        if (gvrSelected != null)
        {
            Frequency = gvSystematic.SelectedDataKey.Value.ToString();
            Amount = ((TextBox)gvrSelected.FindControl("txtAmount")).Text;
            NoOfInstallment = ((TextBox)gvrSelected.FindControl("txtNoOfInstallment")).Text;
            StartingDate = ((TextBox)gvrSelected.FindControl("txtStartingDate")).Text;
        }
    }
    /// <summary>
    /// Chooses the row of Frequency and fills it with the properties.
    /// </summary>
    public void SetModifiedDetails()
    {
        foreach (GridViewRow gvrRule in gvSystematic.Rows)
        {
            // If no row's key equals Frequency, nothing is selected or filled. If several match,
            // the last one stays selected.
            if (gvSystematic.DataKeys[gvrRule.RowIndex].Value.ToString() == Frequency)
            {
                gvSystematic.SelectedIndex = gvrRule.RowIndex;
                ((TextBox)gvrRule.FindControl("txtAmount")).Text = Amount;
                ((TextBox)gvrRule.FindControl("txtNoOfInstallment")).Text = NoOfInstallment;
                ((TextBox)gvrRule.FindControl("txtStartingDate")).Text = StartingDate;
            }
        }
    }
    public void EnblDsblGrid(bool blnEnable)
    {
        // OnPreRender reads Enabled, so disabling also renders the radio buttons disabled.
        gvSystematic.Enabled = blnEnable;
    }
    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        // Runs after the page's events, so the buttons show the final SelectedIndex. The shared
        // name makes them one group, and each button's value is its row index: the third row posts
        // 2.
        foreach (GridViewRow gvrRule in gvSystematic.Rows)
        {
            ((Literal)gvrRule.FindControl("litSelect")).Text = string.Format("<input type=\"radio\" name=\"rdoFrequency\" value=\"{0}\"{1}{2} />", gvrRule.RowIndex,
                gvrRule.RowIndex == gvSystematic.SelectedIndex ? " checked=\"checked\"" : string.Empty, gvSystematic.Enabled ? string.Empty : " disabled=\"disabled\"");
        }
    }
}
