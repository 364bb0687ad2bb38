using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

using BrariVan.Utility.Filter;

namespace BrariVan.Core.BOM
{
    /// <summary>
    /// List of business entities that can be filtered, paged, sorted and copied.
    /// Filter, GetPage and Clone return a new collection of the same runtime class.
    /// </summary>
    /// <typeparam name="T">Entity type.</typeparam>
    [Serializable]
    public class BOMCollection<T> : List<T>, IBOMCollection, ISortableCollection, IClonableCollection where T : BOMEntity
    {
        #region IBOMCollection Members
        /// <summary>
        /// Returns a new collection holding the entities whose named properties equal every parameter's value.
        /// </summary>
        /// <param name="searchParameters">Property names and the values they must equal.</param>
        /// <returns>The matching entities.</returns>
        public IBOMCollection Filter(FilterParameterCollection searchParameters)
        {
            BOMCollection<T> result = this.CreateEmpty();

            result.AddRange(this.Where(entity => searchParameters.TrueForAll(
                parameter => object.Equals(typeof(T).GetProperty(parameter.PropertyName).GetValue(entity), parameter.Value))));

            return result;
        }

        /// <summary>
        /// Returns a new collection holding one page of entities.
        /// </summary>
        /// <param name="pageSize">Number of entities per page.</param>
        /// <param name="pageNumber">Page number, starting at 1.</param>
        /// <returns>The entities of that page (empty past the end).</returns>
        public IBOMCollection GetPage(int pageSize, int pageNumber)
        {
            BOMCollection<T> page = this.CreateEmpty();

            page.AddRange(this.Skip((pageNumber - 1) * pageSize).Take(pageSize));

            return page;
        }
        #endregion IBOMCollection Members

        #region ISortableCollection Members
        /// <summary>
        /// Sorts the entities in place (stable sort) by the value of a property.
        /// </summary>
        /// <param name="propertyName">Name of the entity property to sort by.</param>
        /// <param name="direction">Sort direction.</param>
        public void ApplySort(string propertyName, ListSortDirection direction)
        {
            PropertyInfo property = typeof(T).GetProperty(propertyName);
            IComparer<object> comparer = Comparer<object>.Create(Comparer.Default.Compare);
            Func<T, object> key = entity => property.GetValue(entity);

            List<T> sorted = (direction == ListSortDirection.Ascending)
                ? this.OrderBy(key, comparer).ToList()
                : this.OrderByDescending(key, comparer).ToList();

            this.Clear();
            this.AddRange(sorted);
        }
        #endregion ISortableCollection Members

        #region IClonableCollection Members
        /// <summary>
        /// Returns a copy of the collection, of the same runtime class.
        /// </summary>
        /// <param name="deep">True to copy the entities as well, false to share them.</param>
        /// <returns>The copy.</returns>
        public object Clone(bool deep)
        {
            BOMCollection<T> copy = this.CreateEmpty();

            copy.AddRange(deep ? this.Select(entity => (T)entity.CloneEntity()) : this);

            return copy;
        }
        #endregion IClonableCollection Members

        #region Private Methods
        private BOMCollection<T> CreateEmpty()
        {
            return (BOMCollection<T>)Activator.CreateInstance(this.GetType());
        }
        #endregion Private Methods
    }
}
