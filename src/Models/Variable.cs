/*
 * Names one system variable and the XPath string that locates its value. The class only stores the
 * text and does not evaluate the expression.
 */
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 系统变量类
    /// </summary>
    public class Variable : IEntity
    {
        /// <summary>
        /// 变量ID
        /// </summary>
        private string _VariableID;
        public string VariableID
        {
            get { return _VariableID; }
            set { _VariableID = value; }
        }

        /// <summary>
        /// 变量名称
        /// </summary>
        private string _VariableName;
        public string VariableName
        {
            get { return _VariableName; }
            set { _VariableName = value; }
        }

        /// <summary>
        /// 变量地址
        /// </summary>
        private string _XPath;
        /// <summary>
        /// The setter takes any string without checking its syntax.
        /// </summary>
        public string XPath
        {
            get { return _XPath; }
            set { _XPath = value; }
        }
    }
}
