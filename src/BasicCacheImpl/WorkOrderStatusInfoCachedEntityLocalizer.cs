/*
 * Sets the LocalizedName of cached WorkOrderStatusInfo entities by Id. The localized collection is
 * returned sorted ascending by that name.
 */
using System;
using System.ComponentModel;

using BrariVan.Core.BOM;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.Localization;

namespace BrariVan.Business.Cache.BasicCacheImpl
{
    internal class WorkOrderStatusInfoCachedEntityLocalizer : CachedEntityLocalizer
    {
        #region Overrides

        public override IBOMCollection LocalizeCollection(IBOMCollection collection)
        {
            // The collection returned by the base call must implement ISortableCollection for the
            // sort below.
            collection = base.LocalizeCollection(collection);

            //Apply sorting
            ((ISortableCollection)collection).ApplySort("LocalizedName", ListSortDirection.Ascending);

            return collection;
        }

        protected override void LocalizeEntity(ILocalizer localizer, Object entity)
        {
            WorkOrderStatusInfo wosi = (WorkOrderStatusInfo)entity;

            // Ids form two groups, 0 to 2 and 101 to 103, reading labels 5822 to 5827 in that
            // order: for example, Id 101 reads 5825. Any other Id keeps its name.
            switch (wosi.Id)
            {
                case 0:
                    wosi.LocalizedName = localizer.GetLabelLocalized(5822);
                    break;

                case 1:
                    wosi.LocalizedName = localizer.GetLabelLocalized(5823);
                    break;

                case 2:
                    wosi.LocalizedName = localizer.GetLabelLocalized(5824);
                    break;

                case 101:
                    wosi.LocalizedName = localizer.GetLabelLocalized(5825);
                    break;

                case 102:
                    wosi.LocalizedName = localizer.GetLabelLocalized(5826);
                    break;

                case 103:
                    wosi.LocalizedName = localizer.GetLabelLocalized(5827);
                    break;
            }
        }
        #endregion //Overrides
    }
}
