/*
 * Wraps MySQL access for the site: DbHelper opens a fresh connection for each call, binds the
 * given parameters, and either runs a statement for its affected-row count or fills a DataTable.
 * The classes in the Users and Management namespaces each build SQL for one table, call DbHelper,
 * and map rows to or from the WAModel classes. Where a method returns a bool, it turns a positive
 * row count into true. The calls share no connection or other state except the connection string,
 * which is read once.
 */
using System.Configuration;
using System.Data;
using MySqlConnector;

namespace QuasaLia.WADAL
{
    /// <summary>
    /// 数据库操作帮助类，连接字符串取自站点 Web.config
    /// </summary>
    public static class DbHelper
    {
        /// <summary>
        /// Read when DbHelper is first used; if Web.config has no QuasaLia entry, the lookup yields
        /// null and that first use fails with a type initialization error.
        /// </summary>
        private static string connectionString = ConfigurationManager.ConnectionStrings["QuasaLia"].ConnectionString;

        /// <summary>
        /// 执行带参数的 SQL 语句，返回受影响的行数
        /// </summary>
        public static int ExecuteSql(string sql, params MySqlParameter[] parameters)
        {
            using (MySqlConnection conn = new MySqlConnection(connectionString))
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                // An empty params array adds nothing, so callers such as GetList may pass no
                // parameters.
                cmd.Parameters.AddRange(parameters);
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 执行带参数的查询，返回数据表
        /// </summary>
        public static DataTable Query(string sql, params MySqlParameter[] parameters)
        {
            DataTable table = new DataTable();
            using (MySqlConnection conn = new MySqlConnection(connectionString))
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parameters);
                // The connection is never opened here: the data adapter opens the closed
                // connection for the fill and closes it again, and the table keeps its rows after
                // the using blocks dispose the connection.
                new MySqlDataAdapter(cmd).Fill(table);
            }
            return table;
        }
    }
}

namespace QuasaLia.WADAL.Users
{
    /// <summary>
    /// 前台用户数据操作
    /// </summary>
    public class User
    {
        /// <summary>
        /// 取用户列表，strWhere 为空时取全部
        /// </summary>
        public DataTable GetList(string strWhere)
        {
            string sql = "SELECT ID, LoginName, Status, CommentStatus, MessageStatus FROM Users";
            // strWhere must not be null, since Trim is called on it; a blank or whitespace-only
            // value leaves the query unfiltered.
            if (strWhere.Trim() != "")
            {
                // The text is inserted verbatim, so it must be a complete condition, for example
                // "Status = 'Active'", because ORDER BY is appended right after it.
                sql += " WHERE " + strWhere;
            }
            return DbHelper.Query(sql + " ORDER BY ID");
        }

        /// <summary>
        /// 按ID取用户，不存在时返回 null
        /// </summary>
        public QuasaLia.WAModel.Users.User GetModel(int ID)
        {
            // Only the three switch columns are read; the model's ID is taken from the argument,
            // not from the row.
            DataTable table = DbHelper.Query("SELECT Status, CommentStatus, MessageStatus FROM Users WHERE ID = @ID", new MySqlParameter("@ID", ID));
            if (table.Rows.Count == 0)
            {
                return null;
            }
            DataRow row = table.Rows[0];
            QuasaLia.WAModel.Users.User model = new QuasaLia.WAModel.Users.User();
            model.ID = ID;
            model.Status = row["Status"].ToString();
            // Convert.ToBoolean maps a numeric column value to true when it is nonzero, and passes
            // a boolean value through unchanged.
            model.CommentStatus = System.Convert.ToBoolean(row["CommentStatus"]);
            model.MessageStatus = System.Convert.ToBoolean(row["MessageStatus"]);
            return model;
        }

        /// <summary>
        /// 按ID保存用户状态、评论与消息开关
        /// </summary>
        public bool Update(QuasaLia.WAModel.Users.User model)
        {
            // All three fields are written together, so a caller changing one switch must pass the
            // other values, such as those loaded by GetModel. The result is false when no row has
            // the ID.
            return DbHelper.ExecuteSql("UPDATE Users SET Status = @Status, CommentStatus = @CommentStatus, MessageStatus = @MessageStatus WHERE ID = @ID",
                new MySqlParameter("@Status", model.Status),
                new MySqlParameter("@CommentStatus", model.CommentStatus),
                new MySqlParameter("@MessageStatus", model.MessageStatus),
                new MySqlParameter("@ID", model.ID)) > 0;
        }
    }

    /// <summary>
    /// 站内消息数据操作
    /// </summary>
    public class Message
    {
        /// <summary>
        /// 添加一条消息
        /// </summary>
        public bool Add(QuasaLia.WAModel.Users.Message model)
        {
            // From and To are quoted with backticks because both are reserved words in MySQL.
            return DbHelper.ExecuteSql("INSERT INTO Message (Content, CreatedBy, CreatedTime, `From`, MsgCategory, Status, `To`) VALUES (@Content, @CreatedBy, @CreatedTime, @From, @MsgCategory, @Status, @To)",
                new MySqlParameter("@Content", model.Content),
                new MySqlParameter("@CreatedBy", model.CreatedBy),
                new MySqlParameter("@CreatedTime", model.CreatedTime),
                new MySqlParameter("@From", model.From),
                new MySqlParameter("@MsgCategory", model.MsgCategory),
                new MySqlParameter("@Status", model.Status),
                new MySqlParameter("@To", model.To)) > 0;
        }
    }
}

namespace QuasaLia.WADAL.Management
{
    /// <summary>
    /// 管理员数据操作
    /// </summary>
    public class Administrators
    {
        /// <summary>
        /// 按登录名取管理员，不存在时返回 null
        /// </summary>
        public QuasaLia.WAModel.Management.Administrators GetModel(string loginName)
        {
            DataTable table = DbHelper.Query("SELECT ID FROM Administrators WHERE LoginName = @LoginName", new MySqlParameter("@LoginName", loginName));
            if (table.Rows.Count == 0)
            {
                return null;
            }
            QuasaLia.WAModel.Management.Administrators model = new QuasaLia.WAModel.Management.Administrators();
            // If several rows share the login name, the first row returned supplies the ID; ID is
            // the only field filled in.
            model.ID = System.Convert.ToInt32(table.Rows[0]["ID"]);
            return model;
        }
    }

    /// <summary>
    /// 系统操作记录数据操作
    /// </summary>
    public class OperationalTransaction
    {
        /// <summary>
        /// 添加一条操作记录
        /// </summary>
        public bool Add(QuasaLia.WAModel.Management.OperationalTransaction model)
        {
            return DbHelper.ExecuteSql("INSERT INTO OperationalTransaction (CreatedBy, CreateTime, LoginName, OperationDescription, OperationResult, OperationType) VALUES (@CreatedBy, @CreateTime, @LoginName, @OperationDescription, @OperationResult, @OperationType)",
                new MySqlParameter("@CreatedBy", model.CreatedBy),
                new MySqlParameter("@CreateTime", model.CreateTime),
                new MySqlParameter("@LoginName", model.LoginName),
                new MySqlParameter("@OperationDescription", model.OperationDescription),
                new MySqlParameter("@OperationResult", model.OperationResult),
                new MySqlParameter("@OperationType", model.OperationType)) > 0;
        }
    }
}
