/*
 * Applies localized display text to cached entity collections in place. The factory picks a
 * localizer subclass from the entity type. LocalizeCollection then gets the default localizer once
 * and passes each element to the subclass's LocalizeEntity. The asset type localizer sets
 * LocalizedName from a fixed mapping of entity id to label id.
 */
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Inventory;
using BrariVan.Core.Localization;

namespace BrariVan.Business.Cache.BasicCacheImpl
{
    internal abstract class CachedEntityLocalizer
    {
        /// <summary>
        /// Take a entity and localize it to the default language.
        /// </summary>
        /// <param name="localizer">Localizer instance used to obtain localized content.</param>
        /// <param name="entity">Entity object to localize.</param>
        protected abstract void LocalizeEntity(ILocalizer localizer, object entity);

        /// <summary>
        /// Localize all values within the collection.
        /// </summary>
        /// <param name="collection">The entity collection that should be localized.</param>
        /// <returns></returns>
        public virtual IBOMCollection LocalizeCollection(IBOMCollection collection)
        {
            // The localizer is fetched once per call, so every element in the collection is
            // localized to the same default culture.
            ILocalizer localizer = Localization.GetDefaultLocalizer();

            foreach (object obj in collection)
            {
                LocalizeEntity(localizer, obj);
            }

            // The same collection instance is returned, and its elements have been changed in
            // place rather than copied.
            return collection;
        }
    }

    internal static class CachedEntityLocalizerFactory
    {
        public static CachedEntityLocalizer GetCachedEntityLocalizer(CachedEntityType cachedEntityType)
        {
            // This stays null for any entity type not matched below, so callers must check the
            // result before using it.
            CachedEntityLocalizer cachedEntityLocalizer = null;

            if (cachedEntityType == CachedEntityType.AssetTypeEntityType)
            {
                cachedEntityLocalizer = new AssetTypeCachedEntityLocalizer();
            }
            else if (cachedEntityType == CachedEntityType.AssetTypeInfoEntityType)
            {
                cachedEntityLocalizer = new AssetTypeInfoCachedEntityLocalizer();
            }
            else if (cachedEntityType == CachedEntityType.WorkOrderStatusInfoEntityType)
            {
                cachedEntityLocalizer = new WorkOrderStatusInfoCachedEntityLocalizer();
            }
            else if (cachedEntityType == CachedEntityType.IssueDescriptionWorkOrderNoteCategoryEntityType
                     || cachedEntityType == CachedEntityType.TechnicianWorkOrderNoteCategoryEntityType
                     || cachedEntityType == CachedEntityType.ResolutionWorkOrderNoteCategoryEntityType)
            {
                cachedEntityLocalizer = new WorkOrderNoteCategoryCachedEntityLocalizer();
            }

            return cachedEntityLocalizer;
        }
    }

    internal class AssetTypeCachedEntityLocalizer : CachedEntityLocalizer
    {
        protected override void LocalizeEntity(ILocalizer localizer, object entity)
        {
            // Every element must be an AssetType, or this cast throws.
            AssetType assetType = (AssetType)entity;

            // Ids 1 through 6 map in order to label ids 5510 through 5515, so id 4 gets label
            // 5513. Any other id leaves LocalizedName unchanged.
            switch (assetType.Id)
            {
                case 1:
                    assetType.LocalizedName = localizer.GetLabelLocalized(5510);
                    break;

                case 2:
                    assetType.LocalizedName = localizer.GetLabelLocalized(5511);
                    break;

                case 3:
                    assetType.LocalizedName = localizer.GetLabelLocalized(5512);
                    break;

                case 4:
                    assetType.LocalizedName = localizer.GetLabelLocalized(5513);
                    break;

                case 5:
                    assetType.LocalizedName = localizer.GetLabelLocalized(5514);
                    break;

                case 6:
                    assetType.LocalizedName = localizer.GetLabelLocalized(5515);
                    break;

                default:
                    break;
            }
        }
    }
}
