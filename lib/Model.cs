using System;

namespace QuasaLia.WAModel
{
    /// <summary>
    /// 系统操作类型
    /// </summary>
    public enum OperationType { AdminOperation }
}

namespace QuasaLia.WAModel.Users
{
    /// <summary>
    /// 用户状态，按名称文本保存
    /// </summary>
    public enum UserStatus { Active, Disable }

    /// <summary>
    /// 消息类别
    /// </summary>
    public enum MessageCategory { SystemMessage }

    /// <summary>
    /// 消息阅读状态
    /// </summary>
    public enum MessageStatus { NoRead }

    /// <summary>
    /// 前台用户
    /// </summary>
    public class User
    {
        /// <summary>用户ID</summary>
        public int ID { get; set; }
        /// <summary>用户状态</summary>
        public string Status { get; set; }
        /// <summary>是否允许评论</summary>
        public bool CommentStatus { get; set; }
        /// <summary>是否允许发送消息</summary>
        public bool MessageStatus { get; set; }
    }

    /// <summary>
    /// 站内消息
    /// </summary>
    public class Message
    {
        /// <summary>消息内容</summary>
        public string Content { get; set; }
        /// <summary>创建人</summary>
        public string CreatedBy { get; set; }
        /// <summary>创建时间</summary>
        public DateTime CreatedTime { get; set; }
        /// <summary>发送者ID</summary>
        public int From { get; set; }
        /// <summary>消息类别</summary>
        public string MsgCategory { get; set; }
        /// <summary>阅读状态</summary>
        public string Status { get; set; }
        /// <summary>接收用户ID</summary>
        public int To { get; set; }
    }
}

namespace QuasaLia.WAModel.Management
{
    /// <summary>
    /// 管理员
    /// </summary>
    public class Administrators
    {
        /// <summary>管理员ID</summary>
        public int ID { get; set; }
    }

    /// <summary>
    /// 系统操作记录
    /// </summary>
    public class OperationalTransaction
    {
        /// <summary>创建人</summary>
        public string CreatedBy { get; set; }
        /// <summary>创建时间</summary>
        public DateTime CreateTime { get; set; }
        /// <summary>登录名</summary>
        public string LoginName { get; set; }
        /// <summary>操作描述</summary>
        public string OperationDescription { get; set; }
        /// <summary>操作结果</summary>
        public string OperationResult { get; set; }
        /// <summary>操作类型</summary>
        public string OperationType { get; set; }
    }
}
