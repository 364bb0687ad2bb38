using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Inventory;
using BrariVan.Core.Credential;

namespace BrariVan.Core.DataAccess.Inventory
{
    /// <summary>
    /// Reads the inventory reference data.
    /// </summary>
    public class InventoryService
    {
        #region Methods
        /// <summary>
        /// Returns a service instance.
        /// </summary>
        /// <param name="credentials">Caller (the reference data is the same for every caller).</param>
        /// <returns>The service.</returns>
        public static InventoryService GetInstance(SecurityCredentials credentials)
        {
            return new InventoryService();
        }

        /// <summary>
        /// Reads all asset types.
        /// </summary>
        /// <param name="dbSession">Connected session.</param>
        /// <returns>The asset types.</returns>
        public BOMCollection<AssetType> GetAssetTypes(DBSession dbSession)
        {
            BOMCollection<AssetType> assetTypes = new BOMCollection<AssetType>();
            assetTypes.AddRange(dbSession.GetList<AssetType>());
            return assetTypes;
        }

        /// <summary>
        /// Reads all asset type summaries.
        /// </summary>
        /// <param name="dbSession">Connected session.</param>
        /// <returns>The asset type summaries.</returns>
        public BOMCollection<AssetTypeInfo> GetAssetTypeInfos(DBSession dbSession)
        {
            BOMCollection<AssetTypeInfo> assetTypeInfos = new BOMCollection<AssetTypeInfo>();
            assetTypeInfos.AddRange(dbSession.GetList<AssetTypeInfo>());
            return assetTypeInfos;
        }
        #endregion Methods
    }
}
