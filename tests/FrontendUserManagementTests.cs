/*
 * Exercises the running user-management pages end to end. Each test seeds users straight into
 * MySQL, signs in through the login form, then clicks row links by posting the page's WebForms
 * hidden fields with __EVENTTARGET set. Open records the current page, Submit posts from it and
 * Link scrapes it, so every step reads the page left by the step before. Results are checked in
 * the rendered link texts and in the Users, OperationalTransaction and Message tables.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using MySqlConnector;
using Xunit;

/// <summary>
/// 像浏览器一样通过运行中的站点（bash run.sh test 启动）测试前台用户管理页面
/// </summary>
public class FrontendUserManagementTests
{
    private const string connectionString = "Server=127.0.0.1;Database=quasalia;User ID=quasalia;Password=quasalia;CharSet=utf8mb4";

    /// <summary>
    /// The cookie container carries the sign-in cookie to later requests; xUnit builds a new class
    /// instance for each test, so every test starts signed out.
    /// </summary>
    private HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri("http://127.0.0.1:8080/") };

    /// <summary>
    /// 当前页面的地址与内容
    /// </summary>
    private Uri pageUri;
    private string page;

    /// <summary>
    /// 执行 SQL，值依次作为参数 @p0、@p1…，返回第一行第一列的文本
    /// </summary>
    private static string Scalar(string sql, params object[] values)
    {
        using (MySqlConnection conn = new MySqlConnection(connectionString))
        using (MySqlCommand cmd = new MySqlCommand(sql, conn))
        {
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            }
            conn.Open();
            // ExecuteScalar returns the first column of the first row of the first result set;
            // Convert.ToString turns null or DBNull into an empty string.
            return Convert.ToString(cmd.ExecuteScalar());
        }
    }

    /// <summary>
    /// 添加一个前台用户，返回其ID；登录名为 "user" 加ID
    /// </summary>
    private static int AddUser(string status, int comment, int message)
    {
        // The INSERT yields no result set, so the scalar is the new ID. LoginName takes a second
        // statement because the ID is known only after the insert; for example, ID 42 becomes
        // user42.
        int userID = int.Parse(Scalar("INSERT INTO Users (LoginName, Status, CommentStatus, MessageStatus) VALUES ('', @p0, @p1, @p2); SELECT LAST_INSERT_ID()", status, comment, message));
        Scalar("UPDATE Users SET LoginName = CONCAT('user', ID) WHERE ID = @p0", userID);
        return userID;
    }

    private void Open(HttpResponseMessage response)
    {
        // HttpClient follows redirects, so this is the final address, for example Login.aspx after
        // a signed-out request.
        pageUri = response.RequestMessage.RequestUri;
        page = response.Content.ReadAsStringAsync().Result;
    }

    /// <summary>
    /// 提交当前页面的表单：页面的隐藏字段加上所给的字段（名、值成对）
    /// </summary>
    private void Submit(params string[] fields)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        // Collects hidden fields whose names start with two underscores, such as __VIEWSTATE, in
        // the attribute order the page renders. Values are HTML-decoded so the post carries the
        // raw text.
        foreach (Match m in Regex.Matches(page, "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
        {
            form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
        }
        for (int i = 0; i < fields.Length; i += 2)
        {
            // Given fields overwrite scraped ones, so passing __EVENTTARGET replaces the page's
            // empty value; an odd field count makes the last lookup throw.
            form[fields[i]] = fields[i + 1];
        }
        Open(client.PostAsync(pageUri, new FormUrlEncodedContent(form)).Result);
    }

    private void SignIn(string password)
    {
        // When signed out, this GET is redirected to Login.aspx, so the form is posted there, and
        // a successful sign-in redirects back to this page.
        Open(client.GetAsync("FrontendUserManagement.aspx").Result);
        Submit("loginAdmin$UserName", "admin", "loginAdmin$Password", password, "loginAdmin$LoginButton", "Log In");
    }

    /// <summary>
    /// 用户所在行中某个 LinkButton 的回发名（Groups[1]）与文字（Groups[2]）
    /// </summary>
    private Match Link(int userID, string link)
    {
        // Singleline lets .*? cross line breaks and stop at the first </tr>. The closing </td>
        // keeps user4 from matching the row of user42. A missing row gives an empty string, so the
        // match fails with empty groups.
        string row = Regex.Match(page, "<td>user" + userID + "</td>.*?</tr>", RegexOptions.Singleline).Value;
        // Matches the __doPostBack call in the link's href, where quotes appear as &#39;, and
        // captures the full control name that is used as __EVENTTARGET.
        return Regex.Match(row, "(gvFrontendUserList\\$\\w+\\$" + link + ")&#39;,&#39;&#39;\\)\">([^<]*)<");
    }

    [Fact]
    public void ListShowsTheLinksEachUserStatusCallsFor()
    {
        // Each link shows the action that flips the stored value; for example, CommentStatus 0
        // gives 激活评论 and MessageStatus 1 gives 禁用消息.
        int active = AddUser("Active", 0, 1);
        int disabled = AddUser("Disable", 1, 0);
        SignIn("admin123");

        Assert.Equal("禁用用户", Link(active, "lbtnDisableUser").Groups[2].Value);
        Assert.Equal("激活评论", Link(active, "lbtnDisableComment").Groups[2].Value);
        Assert.Equal("禁用消息", Link(active, "lbtnDisableMessage").Groups[2].Value);
        Assert.Equal("激活用户", Link(disabled, "lbtnDisableUser").Groups[2].Value);
        Assert.Equal("禁用评论", Link(disabled, "lbtnDisableComment").Groups[2].Value);
        Assert.Equal("激活消息", Link(disabled, "lbtnDisableMessage").Groups[2].Value);
    }

    [Fact]
    public void SignInRefusesWrongPasswordAndAcceptsTheRightOne()
    {
        SignIn("wrong");
        Assert.Contains("Login.aspx", pageUri.AbsolutePath);
        Assert.Contains("用户名或密码错误。", page);

        Submit("loginAdmin$UserName", "admin", "loginAdmin$Password", "admin123", "loginAdmin$LoginButton", "Log In");
        Assert.Equal("/FrontendUserManagement.aspx", pageUri.AbsolutePath);
        Assert.Contains("gvFrontendUserList", page);
    }

    /// <summary>
    /// 点击一行的开关关掉再打开，核对保存的字段、链接文字与操作记录，返回用户ID
    /// </summary>
    private int Switch(string link, string disableText, string disabledFields, string enableText)
    {
        int userID = AddUser("Active", 1, 1);
        SignIn("admin123");
        int records = int.Parse(Scalar("SELECT COUNT(*) FROM OperationalTransaction"));
        // Each step lists the link text before the click, the expected
        // Status,CommentStatus,MessageStatus after it, the link text after it, and the logged
        // OperationResult. The second step restores Active,1,1.
        string[][] steps = { new[] { disableText, disabledFields, enableText, "禁用" }, new[] { enableText, "Active,1,1", disableText, "激活" } };
        foreach (string[] step in steps)
        {
            Assert.Equal(step[0], Link(userID, link).Groups[2].Value);
            Submit("__EVENTTARGET", Link(userID, link).Groups[1].Value);

            Assert.Equal(step[1], Scalar("SELECT CONCAT_WS(',', Status, CommentStatus, MessageStatus) FROM Users WHERE ID = @p0", userID));
            Assert.Equal(step[2], Link(userID, link).Groups[2].Value);
            // Each click must add exactly one operation record, counted from the total read before
            // the first click.
            Assert.Equal((++records).ToString(), Scalar("SELECT COUNT(*) FROM OperationalTransaction"));
            Assert.Equal("admin,admin," + step[3] + ",AdminOperation", Scalar("SELECT CONCAT_WS(',', CreatedBy, LoginName, OperationResult, OperationType) FROM OperationalTransaction ORDER BY ID DESC LIMIT 1"));
        }
        return userID;
    }

    [Fact]
    public void AccountSwitchDisablesAndEnablesTheUser()
    {
        Switch("lbtnDisableUser", "禁用用户", "Disable,1,1", "激活用户");
    }

    [Fact]
    public void CommentSwitchTogglesCommentingAndNotifiesTheUser()
    {
        int userID = Switch("lbtnDisableComment", "禁用评论", "Active,0,1", "激活评论");
        // Both clicks notify the user, so two unread system messages from the admin's ID are
        // expected.
        Assert.Equal("2", Scalar("SELECT COUNT(*) FROM Message WHERE `To` = @p0 AND `From` = (SELECT ID FROM Administrators WHERE LoginName = 'admin') AND MsgCategory = 'SystemMessage' AND Status = 'NoRead'", userID));
    }

    [Fact]
    public void MessageSwitchTogglesMessaging()
    {
        Switch("lbtnDisableMessage", "禁用消息", "Active,1,0", "激活消息");
    }
}
