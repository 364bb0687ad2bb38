/*
 * Sets the display name of a cached AssetTypeInfo entity from the localizer, picking a label by
 * the entity's Id, as the LocalizeEntity override of CachedEntityLocalizer.
 */
using System;

using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Inventory;
using BrariVan.Core.Localization;

namespace BrariVan.Business.Cache.BasicCacheImpl
{
    internal class AssetTypeInfoCachedEntityLocalizer : CachedEntityLocalizer
    {

        #region Overrides

        protected override void LocalizeEntity(ILocalizer localizer, Object entity)
        {
            AssetTypeInfo ati = (AssetTypeInfo)entity;

            // Only Ids 1 to 6 get a label, and each reads the next label number in turn: for
            // example, Id 3 reads label 5512. Any other Id leaves LocalizedName as it was.
            switch (ati.Id)
            {
                case 1:
                    ati.LocalizedName = localizer.GetLabelLocalized(5510);
                    break;

                case 2:
                    ati.LocalizedName = localizer.GetLabelLocalized(5511);
                    break;

                case 3:
                    ati.LocalizedName = localizer.GetLabelLocalized(5512);
                    break;

                case 4:
                    ati.LocalizedName = localizer.GetLabelLocalized(5513);
                    break;

                case 5:
                    ati.LocalizedName = localizer.GetLabelLocalized(5514);
                    break;

                case 6:
                    ati.LocalizedName = localizer.GetLabelLocalized(5515);
                    break;
            }
        }

        #endregion //Overrides

    }
}
