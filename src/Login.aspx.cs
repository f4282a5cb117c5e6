using System.Web.Security;
using System.Web.UI.WebControls;

public partial class SystemAdmin_Login : System.Web.UI.Page
{
    /// <summary>
    /// 按 Web.config 中的管理员凭据验证登录
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void loginAdmin_Authenticate(object sender, AuthenticateEventArgs e)
    {
        e.Authenticated = FormsAuthentication.Authenticate(loginAdmin.UserName, loginAdmin.Password);
    }
}
