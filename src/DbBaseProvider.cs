/*
 * Generic base for entity providers that get DbConnectionHelper instances from CreateConnection.
 * Subclasses override only the CRUD members they support, since every virtual member here throws
 * NotSupportedException. Each call makes a new helper that the caller owns and must dispose.
 */
using System;
using System.Collections.Generic;
using ZALNERA.SSO.Management.Common;
using ZALNERA.SSO.Utility;

namespace ZALNERA.SSO.Management.DAL
{
    /// <summary>
    /// 数据访问基类：创建连接，并定义各提供程序可重写的基本方法。
    /// A member that a provider does not override throws NotSupportedException.
    /// </summary>
    public abstract class DbBaseProvider<T>
    {
        protected DbBaseProvider()
        {
        }

        /// <summary>
        /// 使用 SSOConnectionString 设置创建连接
        /// </summary>
        protected DbConnectionHelper CreateConnection()
        {
            return CreateConnection(ConfigSettings.GetAppSetting("SSOConnectionString"));
        }

        protected DbConnectionHelper CreateConnection(string connectionString)
        {
            return new DbConnectionHelper(connectionString);
        }

        public virtual void Add(T entity)
        {
            throw new NotSupportedException();
        }

        public virtual void Update(T entity)
        {
            throw new NotSupportedException();
        }

        public virtual void Delete(T entity)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Overloads for numeric and string keys: a provider overrides whichever fits its key, and
        /// calling the other one still throws.
        /// </summary>
        public virtual T GetById(long Id)
        {
            throw new NotSupportedException();
        }

        public virtual T GetById(string Id)
        {
            throw new NotSupportedException();
        }

        public virtual List<T> GetAll()
        {
            throw new NotSupportedException();
        }
    }
}
