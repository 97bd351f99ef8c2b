// Stand-in for the maker's FTWebControl library: plain subclasses of the ASP.NET controls.
namespace FTWebControl
{
    public class FTWebButton : System.Web.UI.WebControls.Button
    {
    }

    public class FTWebLiteral : System.Web.UI.WebControls.Literal
    {
    }
}
