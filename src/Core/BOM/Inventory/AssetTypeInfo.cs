using System;

namespace BrariVan.Core.BOM.Inventory
{
    /// <summary>
    /// Summary information about an asset type of the inventory.
    /// </summary>
    [Serializable]
    public class AssetTypeInfo : BOMEntity
    {
        #region Instance Fields
        private string _name;
        private string _localizedName;
        #endregion Instance Fields

        #region Properties
        /// <summary>
        /// Name of the asset type.
        /// </summary>
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        /// <summary>
        /// Name in the default culture (set by the cache's localizer, not stored in the database).
        /// </summary>
        public string LocalizedName
        {
            get { return this._localizedName; }
            set { this._localizedName = value; }
        }
        #endregion Properties
    }
}
