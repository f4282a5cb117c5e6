/*
 * Shows an admin grid of front-end users where each row offers three toggle links: account status,
 * commenting and messaging. On the first request BindUserList fills the grid, and RowDataBound
 * loads each row's user to set every link's label and CommandName from that user's current state.
 * Clicking a link posts back to RowCommand, which reads the user ID from CommandArgument, loads
 * the user, changes one field and saves it, then writes an operation log entry under the current
 * login name. Comment toggles also send the user an unread system message. The grid is then
 * rebound so the links show the new state.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using QuasaLia.WAModel;
using QuasaLia.WAModel.Management;
using QuasaLia.WAModel.Users;

public partial class SystemAdmin_FrontendUserManagement : System.Web.UI.Page
{
    /// <summary>
    /// Shared by the list query, the per-row lookups in RowDataBound and the load-and-update steps
    /// in RowCommand.
    /// </summary>
    private QuasaLia.WADAL.Users.User dalUser = new QuasaLia.WADAL.Users.User();

    /// <summary>
    /// 系统操作记录数据操作
    /// </summary>
    private QuasaLia.WADAL.Management.OperationalTransaction otDAL = new QuasaLia.WADAL.Management.OperationalTransaction();

    /// <summary>
    /// 管理员数据操作
    /// </summary>
    private QuasaLia.WADAL.Management.Administrators adminDAL = new QuasaLia.WADAL.Management.Administrators();

    /// <summary>
    /// 站内消息数据操作
    /// </summary>
    private QuasaLia.WADAL.Users.Message msgDAL = new QuasaLia.WADAL.Users.Message();

    /// <summary>
    /// 页面重载
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // The grid is bound only on the first request; after a command, RowCommand rebinds it
        // itself.
        if (!IsPostBack)
        {
            BindUserList();
        }
    }

    /// <summary>
    /// 绑定列表数据
    /// </summary>
    private void BindUserList()
    {
        // Whatever GetList returns becomes the grid's rows; each one passes through
        // gvFrontendUserList_RowDataBound during DataBind.
        gvFrontendUserList.DataSource = dalUser.GetList(string.Empty);
        gvFrontendUserList.DataBind();
    }

    /// <summary>
    /// Runs once per grid row while DataBind executes, so it sets the toggle links before the row
    /// is rendered.
    /// </summary>
    protected void gvFrontendUserList_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Header, footer and pager rows have no data key or link buttons, so only data rows are
        // handled.
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // Needs DataKeyNames set on the grid, and the key must parse as an int; otherwise
            // int.Parse throws.
            int userID = int.Parse(this.gvFrontendUserList.DataKeys[e.Row.RowIndex].Value.ToString());

            // Makes one extra GetModel call per row, so N rows cost N lookups on top of the list
            // query.
            User user = dalUser.GetModel(userID);

            // 禁用或激用激活用户
            if (user.Status == UserStatus.Disable.ToString())
            {
                // The row template must contain a LinkButton with this ID; if it does not, the
                // cast yields null and setting Text throws.
                LinkButton lbtnUserStatus = e.Row.FindControl("lbtnDisableUser") as LinkButton;
                lbtnUserStatus.Text = "激活用户";
                // These CommandName values are the exact, case-sensitive strings that
                // gvFrontendUserList_RowCommand matches.
                lbtnUserStatus.CommandName = "ENABLEUSER";
            }
            else
            {
                LinkButton lbtnUserStatus = e.Row.FindControl("lbtnDisableUser") as LinkButton;
                lbtnUserStatus.Text = "禁用用户";
                lbtnUserStatus.CommandName = "DISABLEUSER";
            }

            // 禁用或激活用户评论
            if (user.CommentStatus == true)
            {
                // CommentStatus true means commenting is allowed, so the link offers to disable
                // it.
                LinkButton lbtnUserCommentStatus = e.Row.FindControl("lbtnDisableComment") as LinkButton;
                lbtnUserCommentStatus.Text = "禁用评论";
                lbtnUserCommentStatus.CommandName = "DISABLECOMMENT";
            }
            else
            {
                LinkButton lbtnUserCommentStatus = e.Row.FindControl("lbtnDisableComment") as LinkButton;
                lbtnUserCommentStatus.Text = "激活评论";
                lbtnUserCommentStatus.CommandName = "ENABLECOMMENT";
            }

            // 禁用或激活用户消息发送
            if (user.MessageStatus == true)
            {
                // MessageStatus works like CommentStatus: true means sending is allowed, so the
                // link offers to disable it.
                LinkButton lbtnUserMessageStatus = e.Row.FindControl("lbtnDisableMessage") as LinkButton;
                lbtnUserMessageStatus.Text = "禁用消息";
                lbtnUserMessageStatus.CommandName = "DISABLEMESSAGE";
            }
            else
            {
                LinkButton lbtnUserMessageStatus = e.Row.FindControl("lbtnDisableMessage") as LinkButton;
                lbtnUserMessageStatus.Text = "激活消息";
                lbtnUserMessageStatus.CommandName = "ENABLEMESSAGE";
            }
        }
    }

    /// <summary>
    /// Handles every row command the grid raises. Each block below matches one CommandName. A name
    /// that matches none only rebinds.
    /// </summary>
    protected void gvFrontendUserList_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        // 禁用和激活用户
        if (e.CommandName == "DISABLEUSER")
        {
            #region 禁用用户

            // CommandArgument must carry the user's ID as an integer string, because it is parsed
            // the same way as the data key.
            int userID = int.Parse(e.CommandArgument.ToString());

            User user = dalUser.GetModel(userID);

            // Status is stored as the enum member's name, which RowDataBound compares against
            // UserStatus.Disable.ToString().
            user.Status = UserStatus.Disable.ToString();

            // The log entry is written only after Update returns, so an Update that throws leaves
            // no log record.
            dalUser.Update(user);

            OperationalTransaction transaction = new OperationalTransaction();
            // The login name of the acting admin fills both CreatedBy and LoginName. The
            // description does not record which user was changed.
            transaction.CreatedBy = HttpContext.Current.User.Identity.Name;
            transaction.CreateTime = DateTime.Now;
            transaction.LoginName = HttpContext.Current.User.Identity.Name;
            transaction.OperationDescription = "禁用用户, 状态：禁用。";
            transaction.OperationResult = "禁用";
            transaction.OperationType = OperationType.AdminOperation.ToString();
            otDAL.Add(transaction);

            #endregion 禁用用户
        }
        // The blocks are separate ifs rather than else-ifs, but a single CommandName can match
        // only one of them.
        if (e.CommandName == "ENABLEUSER")
        {
            #region 激活用户

            int userID = int.Parse(e.CommandArgument.ToString());

            User user = dalUser.GetModel(userID);

            user.Status = UserStatus.Active.ToString();

            dalUser.Update(user);

            OperationalTransaction transaction = new OperationalTransaction();
            transaction.CreatedBy = HttpContext.Current.User.Identity.Name;
            transaction.CreateTime = DateTime.Now;
            transaction.LoginName = HttpContext.Current.User.Identity.Name;
            transaction.OperationDescription = "激活用户, 状态：激活。";
            transaction.OperationResult = "激活";
            transaction.OperationType = OperationType.AdminOperation.ToString();
            otDAL.Add(transaction);

            #endregion 激活用户
        }

        // 禁用和激活用户评论
        if (e.CommandName == "DISABLECOMMENT")
        {
            #region 禁用评论

            // Every branch reloads the user from the data layer instead of using grid data, so it
            // starts from the values currently stored.
            int userID = int.Parse(e.CommandArgument.ToString());

            User user = dalUser.GetModel(userID);

            // Only CommentStatus changes. Status and MessageStatus keep the values loaded by
            // GetModel.
            user.CommentStatus = false;

            dalUser.Update(user);

            OperationalTransaction transaction = new OperationalTransaction();
            transaction.CreatedBy = HttpContext.Current.User.Identity.Name;
            transaction.CreateTime = DateTime.Now;
            transaction.LoginName = HttpContext.Current.User.Identity.Name;
            transaction.OperationDescription = "禁用用户评论功能, 状态：禁用。";
            transaction.OperationResult = "禁用";
            transaction.OperationType = OperationType.AdminOperation.ToString();
            otDAL.Add(transaction);

            // Only the two comment toggles notify the user. Status and messaging changes write the
            // log entry alone.
            Message msg = new Message();
            msg.Content = "您的评论功能已经被后台管理员禁用！";
            msg.CreatedBy = HttpContext.Current.User.Identity.Name;
            msg.CreatedTime = DateTime.Now;
            // The sender ID comes from the administrator record found by the current login name,
            // so that login must have such a record before the message is built.
            msg.From = adminDAL.GetModel(HttpContext.Current.User.Identity.Name).ID;
            msg.MsgCategory = MessageCategory.SystemMessage.ToString();
            msg.Status = MessageStatus.NoRead.ToString();
            // The recipient is the user whose commenting was just changed, identified by the same
            // ID parsed from CommandArgument.
            msg.To = userID;
            msgDAL.Add(msg);

            #endregion 禁用评论
        }
        if (e.CommandName == "ENABLECOMMENT")
        {
            #region 激活评论

            int userID = int.Parse(e.CommandArgument.ToString());

            User user = dalUser.GetModel(userID);

            // Sets commenting back on, which makes RowDataBound show the disable-comment link
            // after the rebind.
            user.CommentStatus = true;

            dalUser.Update(user);

            OperationalTransaction transaction = new OperationalTransaction();
            transaction.CreatedBy = HttpContext.Current.User.Identity.Name;
            transaction.CreateTime = DateTime.Now;
            transaction.LoginName = HttpContext.Current.User.Identity.Name;
            transaction.OperationDescription = "激活用户评论功能, 状态：激活。";
            transaction.OperationResult = "激活";
            transaction.OperationType = OperationType.AdminOperation.ToString();
            otDAL.Add(transaction);

            Message msg = new Message();
            msg.Content = "您的评论功能已经被后台管理员激活！";
            msg.CreatedBy = HttpContext.Current.User.Identity.Name;
            msg.CreatedTime = DateTime.Now;
            // Looks up the sender the same way as the disable branch, once per command.
            msg.From = adminDAL.GetModel(HttpContext.Current.User.Identity.Name).ID;
            msg.MsgCategory = MessageCategory.SystemMessage.ToString();
            msg.Status = MessageStatus.NoRead.ToString();
            msg.To = userID;
            msgDAL.Add(msg);

            #endregion 激活评论
        }
        // 禁用和激活消息发送
        if (e.CommandName == "DISABLEMESSAGE")
        {
            #region 禁用消息发送

            int userID = int.Parse(e.CommandArgument.ToString());

            User user = dalUser.GetModel(userID);

            // Only MessageStatus changes. Status and CommentStatus keep the values loaded by
            // GetModel.
            user.MessageStatus = false;

            dalUser.Update(user);

            OperationalTransaction transaction = new OperationalTransaction();
            transaction.CreatedBy = HttpContext.Current.User.Identity.Name;
            transaction.CreateTime = DateTime.Now;
            transaction.LoginName = HttpContext.Current.User.Identity.Name;
            transaction.OperationDescription = "禁用用户信息功能, 状态：禁用。";
            transaction.OperationResult = "禁用";
            transaction.OperationType = OperationType.AdminOperation.ToString();
            otDAL.Add(transaction);

            #endregion 禁用消息发送
        }
        if (e.CommandName == "ENABLEMESSAGE")
        {
            #region 激活消息发送

            int userID = int.Parse(e.CommandArgument.ToString());

            User user = dalUser.GetModel(userID);

            // Sets messaging back on. As with disabling messages, no notification is sent.
            user.MessageStatus = true;

            dalUser.Update(user);

            OperationalTransaction transaction = new OperationalTransaction();
            transaction.CreatedBy = HttpContext.Current.User.Identity.Name;
            transaction.CreateTime = DateTime.Now;
            transaction.LoginName = HttpContext.Current.User.Identity.Name;
            transaction.OperationDescription = "激活用户信息功能, 状态：激活。";
            transaction.OperationResult = "激活";
            transaction.OperationType = OperationType.AdminOperation.ToString();
            otDAL.Add(transaction);

            #endregion 激活消息发送
        }
        // Rebinding runs RowDataBound again, so each link's label and CommandName reflect the
        // stored flags. This also happens for commands that matched no branch.
        BindUserList();
    }
}
