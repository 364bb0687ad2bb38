using System;

namespace BrariVan.Core.BOM.Administration
{
    /// <summary>
    /// Summary information about a department.
    /// </summary>
    [Serializable]
    public class DepartmentInfo : BOMEntity
    {
        #region Instance Fields
        private string _name;
        #endregion Instance Fields

        #region Properties
        /// <summary>
        /// Name of the department.
        /// </summary>
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }
        #endregion Properties
    }
}
