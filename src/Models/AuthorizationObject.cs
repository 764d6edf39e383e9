/*
 * Serializable description of one authorization object of a system: its ID, name, type, full path
 * and full ID, as plain auto-properties.
 */
using System;
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Models
{
    /// <summary>
    /// 应用系统的授权对象
    /// </summary>
    [Serializable]
    public class AuthorizationObject : IEntity
    {
        public string SystemCode { get; set; }
        public string ObjectID { get; set; }
        public string ObjectName { get; set; }
        public string ObjectType { get; set; }
        public string FullPath { get; set; }
        public string FullID { get; set; }
    }
}
