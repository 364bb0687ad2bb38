using System;
using System.Collections;
using System.Collections.Generic;

using NHibernate;
using NHibernate.Cfg;
using NHibernate.Dialect;
using NHibernate.Driver;

using BrariVan.Core.Credential;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// A unit of work on the product database over an NHibernate session.
    /// </summary>
    public sealed class DBSession : IDisposable
    {
        #region Constants
        private const string MappingXml =
            "<hibernate-mapping xmlns='urn:nhibernate-mapping-2.2' schema='dbo' assembly='BrariVan.Business.Cache' default-lazy='false'>" +
            "<class name='BrariVan.Core.BOM.Inventory.AssetType' table='AssetType'><id name='Id'><generator class='assigned'/></id><property name='Name'/></class>" +
            "<class name='BrariVan.Core.BOM.Inventory.AssetTypeInfo' table='AssetType'><id name='Id'><generator class='assigned'/></id><property name='Name'/></class>" +
            "<class name='BrariVan.Core.BOM.HelpDesk.WorkOrderStatusInfo' table='WorkOrderStatus'><id name='Id'><generator class='assigned'/></id><property name='Name'/></class>" +
            "<class name='BrariVan.Core.BOM.HelpDesk.WorkOrderNoteCategory' table='WorkOrderNoteCategory'><id name='Id'><generator class='assigned'/></id><property name='Description'/><property name='Kind'/></class>" +
            "<class name='BrariVan.Core.BOM.Administration.DepartmentInfo' table='Department'><id name='Id'><generator class='assigned'/></id><property name='Name'/></class>" +
            "<class name='BrariVan.Core.BOM.Administration.LocationInfo' table='Location'><id name='Id'><generator class='assigned'/></id><property name='Name'/></class>" +
            "<class name='BrariVan.Core.BOM.Administration.TechnicianInfo' table='Technician'><id name='Id'><generator class='assigned'/></id><property name='Name'/></class>" +
            "</hibernate-mapping>";
        #endregion Constants

        #region Class Data
        private static readonly object SessionFactoryLock = new object();
        private static ISessionFactory _sessionFactory;

        private ISession _session;
        #endregion Class Data

        #region Constructors
        private DBSession()
        {
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// The process-wide session factory, built on first use.
        /// </summary>
        private static ISessionFactory SessionFactory
        {
            get
            {
                lock (DBSession.SessionFactoryLock)
                {
                    if (_sessionFactory == null)
                    {
                        NHibernate.Cfg.Configuration configuration = new NHibernate.Cfg.Configuration();
                        configuration.DataBaseIntegration(db =>
                        {
                            db.Dialect<PostgreSQL83Dialect>();
                            db.Driver<NpgsqlDriver>();
                            db.ConnectionString = DataAccess.ConfigurationManager.ConnectionInformationConfiguration.Search.ConnectionString;
                        });
                        configuration.AddXmlString(DBSession.MappingXml);
                        _sessionFactory = configuration.BuildSessionFactory();
                    }

                    return _sessionFactory;
                }
            }
        }

        private ISession Session
        {
            get { return this._session; }
            set { this._session = value; }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Creates a new, unconnected session.
        /// </summary>
        /// <param name="credentials">Caller on whose behalf the session reads (the cached reference data is the same for every caller).</param>
        /// <returns>The session; call <see cref="Connect"/> before use.</returns>
        public static DBSession OpenNew(SecurityCredentials credentials)
        {
            return new DBSession();
        }

        /// <summary>
        /// Evicts the entities of a type from the second-level cache.
        /// </summary>
        /// <param name="entityType">Mapped entity type.</param>
        public static void EvictFromProviderCache(Type entityType)
        {
            DBSession.SessionFactory.Evict(entityType);
        }

        /// <summary>
        /// Opens the underlying NHibernate session.
        /// </summary>
        /// <returns>This session.</returns>
        public DBSession Connect()
        {
            this.Session = DBSession.SessionFactory.OpenSession();
            return this;
        }

        /// <summary>
        /// Closes the underlying session when it is open; later calls do nothing.
        /// </summary>
        public void Close()
        {
            if (this.Session != null)
            {
                this.Session.Dispose();
                this.Session = null;
            }
        }

        /// <summary>
        /// Closes the session.
        /// </summary>
        public void Dispose()
        {
            this.Close();
        }

        /// <summary>
        /// Stops tracking the given entities.
        /// </summary>
        /// <param name="entities">Entities read through this session.</param>
        public void Detach(IEnumerable entities)
        {
            foreach (object entity in entities)
            {
                this.Session.Evict(entity);
            }
        }

        /// <summary>
        /// Reads all rows of an entity type.
        /// </summary>
        /// <typeparam name="T">Mapped entity type.</typeparam>
        /// <returns>The entities.</returns>
        public IList<T> GetList<T>()
        {
            return this.Session.CreateCriteria(typeof(T)).List<T>();
        }

        /// <summary>
        /// Reads one entity by primary key.
        /// </summary>
        /// <param name="entityType">Mapped entity type.</param>
        /// <param name="id">Primary key value.</param>
        /// <returns>The entity, or null when no row has that key.</returns>
        public object Get(Type entityType, object id)
        {
            return this.Session.Get(entityType, id);
        }
        #endregion Methods
    }
}
