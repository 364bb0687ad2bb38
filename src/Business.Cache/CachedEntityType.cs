using System;
using System.Collections.Generic;
using System.ComponentModel;

using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Inventory;
using BrariVan.Core.DataAccess.Administration;
using BrariVan.Core.DataAccess.HelpDesk;
using BrariVan.Core.DataAccess.Inventory;

namespace BrariVan.Business.Cache
{
    /// <summary>
    /// A type of entity held by the cache: its key, its table, the service method that loads it and its sort order.
    /// </summary>
    public sealed class CachedEntityType
    {
        #region Cached Entity Types

        /// <summary>Asset types.</summary>
        public static readonly CachedEntityType AssetTypeEntityType = new CachedEntityType("AssetType", typeof(AssetType), "ASSETTYPE", typeof(InventoryService), "GetAssetTypes", "Name", true);

        /// <summary>Asset type infos.</summary>
        public static readonly CachedEntityType AssetTypeInfoEntityType = new CachedEntityType("AssetTypeInfo", typeof(AssetTypeInfo), "ASSETTYPE", typeof(InventoryService), "GetAssetTypeInfos", "Name", true);

        /// <summary>Work order statuses.</summary>
        public static readonly CachedEntityType WorkOrderStatusInfoEntityType = new CachedEntityType("WorkOrderStatusInfo", typeof(WorkOrderStatusInfo), "WORKORDERSTATUS", typeof(HelpDeskService), "GetWorkOrderStatusInfos", "Name", false);

        /// <summary>Issue description work order note categories.</summary>
        public static readonly CachedEntityType IssueDescriptionWorkOrderNoteCategoryEntityType = new CachedEntityType("IssueDescriptionWorkOrderNoteCategory", typeof(WorkOrderNoteCategory), "WORKORDERNOTECATEGORY", typeof(HelpDeskService), "GetIssueDescriptionWorkOrderNoteCategories", "Description", false);

        /// <summary>Technician work order note categories.</summary>
        public static readonly CachedEntityType TechnicianWorkOrderNoteCategoryEntityType = new CachedEntityType("TechnicianWorkOrderNoteCategory", typeof(WorkOrderNoteCategory), "WORKORDERNOTECATEGORY", typeof(HelpDeskService), "GetTechnicianWorkOrderNoteCategories", "Description", false);

        /// <summary>Resolution work order note categories.</summary>
        public static readonly CachedEntityType ResolutionWorkOrderNoteCategoryEntityType = new CachedEntityType("ResolutionWorkOrderNoteCategory", typeof(WorkOrderNoteCategory), "WORKORDERNOTECATEGORY", typeof(HelpDeskService), "GetResolutionWorkOrderNoteCategories", "Description", false);

        /// <summary>Departments (secured).</summary>
        public static readonly CachedEntityType DepartmentInfoEntityType = new CachedEntityType("DepartmentInfo", typeof(DepartmentInfo), "DEPARTMENT", typeof(AdministrationService), "GetDepartmentInfos", "Name", true);

        /// <summary>Locations (secured).</summary>
        public static readonly CachedEntityType LocationInfoEntityType = new CachedEntityType("LocationInfo", typeof(LocationInfo), "LOCATION", typeof(AdministrationService), "GetLocationInfos", "Name", true);

        /// <summary>Technicians (secured).</summary>
        public static readonly CachedEntityType TechnicianInfoEntityType = new CachedEntityType("TechnicianInfo", typeof(TechnicianInfo), "TECHNICIAN", typeof(AdministrationService), "GetTechnicianInfos", "Name", true);

        /// <summary>
        /// All the cached entity types.
        /// </summary>
        public static List<CachedEntityType> AllCachedEntityTypes
        {
            get
            {
                return new List<CachedEntityType>
                {
                    AssetTypeEntityType, AssetTypeInfoEntityType, WorkOrderStatusInfoEntityType,
                    IssueDescriptionWorkOrderNoteCategoryEntityType, TechnicianWorkOrderNoteCategoryEntityType, ResolutionWorkOrderNoteCategoryEntityType,
                    DepartmentInfoEntityType, LocationInfoEntityType, TechnicianInfoEntityType
                };
            }
        }

        #endregion Cached Entity Types

        #region Fields

        private string _cacheKey;
        private Type _entityType;
        private string _primaryTableName;
        private Type _serviceFactoryType;
        private string _serviceMethodName;
        private string _sortPropertyName;
        private ListSortDirection _sortDirection = ListSortDirection.Ascending;
        private bool _isSynchronizable;

        #endregion Fields

        #region Construction

        private CachedEntityType(string cacheKey, Type entityType, string primaryTableName, Type serviceFactoryType, string serviceMethodName, string sortPropertyName, bool isSynchronizable)
        {
            this._cacheKey = cacheKey;
            this._entityType = entityType;
            this._primaryTableName = primaryTableName;
            this._serviceFactoryType = serviceFactoryType;
            this._serviceMethodName = serviceMethodName;
            this._sortPropertyName = sortPropertyName;
            this._isSynchronizable = isSynchronizable;
        }

        #endregion Construction

        #region Properties

        /// <summary>
        /// Key of the type in the cache and name of its data files.
        /// </summary>
        public string CacheKey
        {
            get { return this._cacheKey; }
        }

        /// <summary>
        /// Class of the cached entities.
        /// </summary>
        public Type EntityType
        {
            get { return this._entityType; }
        }

        /// <summary>
        /// Upper-case name of the table the entities come from (as the change log names it).
        /// </summary>
        public string PrimaryTableName
        {
            get { return this._primaryTableName; }
        }

        /// <summary>
        /// Service class whose static GetInstance(SecurityCredentials) gives the loading service.
        /// </summary>
        public Type ServiceFactoryType
        {
            get { return this._serviceFactoryType; }
        }

        /// <summary>
        /// Service method (taking a DBSession) that loads the entities.
        /// </summary>
        public string ServiceMethodName
        {
            get { return this._serviceMethodName; }
        }

        /// <summary>
        /// Property the cached collection is sorted by.
        /// </summary>
        public string SortPropertyName
        {
            get { return this._sortPropertyName; }
        }

        /// <summary>
        /// Direction of the sort.
        /// </summary>
        public ListSortDirection SortDirection
        {
            get { return this._sortDirection; }
        }

        /// <summary>
        /// Whether the type is kept on disk and synchronized with the database change log.
        /// </summary>
        public bool IsSynchronizable
        {
            get { return this._isSynchronizable; }
            set { this._isSynchronizable = value; }
        }

        #endregion Properties

        /// <summary>
        /// Returns the cache key.
        /// </summary>
        public override string ToString()
        {
            return this.CacheKey;
        }
    }
}
