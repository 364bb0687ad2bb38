/*
 * Fills the LocalizedDescription of cached WorkOrderNoteCategory entities from the localizer by
 * Id. It returns the collection sorted ascending by that description text.
 */
using System;
using System.ComponentModel;

using BrariVan.Core.BOM;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.Localization;

namespace BrariVan.Business.Cache.BasicCacheImpl
{
    internal class WorkOrderNoteCategoryCachedEntityLocalizer : CachedEntityLocalizer
    {

        #region Overrides

        public override IBOMCollection LocalizeCollection(IBOMCollection collection)
        {
            // Sorting runs on the collection the base call returns. That object must implement
            // ISortableCollection, or the cast below throws InvalidCastException.
            collection = base.LocalizeCollection(collection);

            //Apply sorting
            ((ISortableCollection)collection).ApplySort("LocalizedDescription", ListSortDirection.Ascending);


            return collection;
        }

        protected override void LocalizeEntity(ILocalizer localizer, Object entity)
        {
            WorkOrderNoteCategory wonc = (WorkOrderNoteCategory)entity;

            // Ids 1 to 11 each read one label, in step with the Id: Id 5 reads 5773, Id 11 reads
            // 5779. Any other Id keeps its current LocalizedDescription and is sorted by that
            // value.
            switch (wonc.Id)
            {
                case 1:
                    wonc.LocalizedDescription = localizer.GetLabelLocalized(5769);
                    break;

                case 2:
                    wonc.LocalizedDescription = localizer.GetLabelLocalized(5770);
                    break;

                case 3:
                    wonc.LocalizedDescription = localizer.GetLabelLocalized(5771);
                    break;

                case 4:
                    wonc.LocalizedDescription = localizer.GetLabelLocalized(5772);
                    break;

                case 5:
                    wonc.LocalizedDescription = localizer.GetLabelLocalized(5773);
                    break;

                case 6:
                    wonc.LocalizedDescription = localizer.GetLabelLocalized(5774);
                    break;

                case 7:
                    wonc.LocalizedDescription = localizer.GetLabelLocalized(5775);
                    break;

                case 8:
                    wonc.LocalizedDescription = localizer.GetLabelLocalized(5776);
                    break;

                case 9:
                    wonc.LocalizedDescription = localizer.GetLabelLocalized(5777);
                    break;

                case 10:
                    wonc.LocalizedDescription = localizer.GetLabelLocalized(5778);
                    break;

                case 11:
                    wonc.LocalizedDescription = localizer.GetLabelLocalized(5779);
                    break;
            }
        }
        #endregion //Overrides

    }
}
