// Stand-in for the platform's sign-in service: signs a new session in as Web.config's SignInUserId, read from Users.
using System.Configuration;
using System.Data;
using System.Web;
using FT.MutualFundBL;

namespace FT.GenericBL
{
    public static class SignInService
    {
        public static void SignIn()
        {
            string strConString = ConfigurationManager.ConnectionStrings["MFConString"].ConnectionString;
            DataRow drUser = MFCommonMethods.GetDataSet("SELECT * FROM Users WHERE UserId = @p0", strConString, ConfigurationManager.AppSettings["SignInUserId"]).Tables[0].Rows[0];
            HttpContext.Current.Session["LoggedinUser"] = new LoggedinUser { UserId = drUser["UserId"].ToString(), GroupId = drUser["GroupId"].ToString(),
                XPlazaGroupId = drUser["XPlazaGroupId"].ToString(), UserInfo = new UserInfo { MFConString = strConString } };
        }
    }
}
