using System;

namespace BrariVan.Core.BOM
{
    /// <summary>
    /// Base class of the business entities, identified by their primary key.
    /// </summary>
    [Serializable]
    public abstract class BOMEntity
    {
        #region Instance Fields
        private int _id;
        #endregion Instance Fields

        #region Properties
        /// <summary>
        /// Primary key of the entity.
        /// </summary>
        public int Id
        {
            get { return this._id; }
            set { this._id = value; }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Returns a member-wise copy of the entity.
        /// </summary>
        /// <returns>The copy.</returns>
        internal BOMEntity CloneEntity()
        {
            return (BOMEntity)this.MemberwiseClone();
        }
        #endregion Methods
    }
}
