/*
 * Records a password-rule exception for one account: the login name it applies to and an integer
 * exception type code.
 */
namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// PwdRuleException:实体类(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    public class PwdRuleException
    {
        public PwdRuleException() { }

        private string _userid = null;
        /// <summary>
        /// 负责账户登陆名
        /// </summary> 
        public string UserID
        {
            get { return _userid; }
            set { _userid = value; }
        }

        /// <summary>
        /// Starts at 0, the default named on ExceptionType, which is none of the listed codes 1 to
        /// 3; the setter accepts any other integer as well.
        /// </summary>
        private int _exceptiontype = 0;
        /// <summary>
        /// 例外类型默认为0
        /// 1：永久免修改密码期限。 2：默认初始密码用户可继续使用。 3：整体跳过密码过期检查
        /// </summary>
        public int ExceptionType
        {
            get { return _exceptiontype; }
            set { _exceptiontype = value; }
        }
    }
}
