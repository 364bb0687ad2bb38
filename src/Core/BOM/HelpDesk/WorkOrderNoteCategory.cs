using System;

namespace BrariVan.Core.BOM.HelpDesk
{
    /// <summary>
    /// A category of work-order notes.
    /// </summary>
    [Serializable]
    public class WorkOrderNoteCategory : BOMEntity
    {
        #region Instance Fields
        private string _description;
        private string _localizedDescription;
        private WorkOrderNoteCategoryKind _kind;
        #endregion Instance Fields

        #region Properties
        /// <summary>
        /// Description of the category.
        /// </summary>
        public string Description
        {
            get { return this._description; }
            set { this._description = value; }
        }

        /// <summary>
        /// Description in the default culture (set by the cache's localizer, not stored in the database).
        /// </summary>
        public string LocalizedDescription
        {
            get { return this._localizedDescription; }
            set { this._localizedDescription = value; }
        }

        /// <summary>
        /// Kind of note the category applies to.
        /// </summary>
        public WorkOrderNoteCategoryKind Kind
        {
            get { return this._kind; }
            set { this._kind = value; }
        }
        #endregion Properties
    }
}
