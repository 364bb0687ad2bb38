using System.Collections.Generic;
using System.Data;
using System.Globalization;

using BrariVan.Core.DataAccess;

using SearchConfiguration = BrariVan.Core.DataAccess.DataAccess.ConfigurationManager.ConnectionInformationConfiguration.Search;

namespace BrariVan.Core.Localization
{
    /// <summary>
    /// Localizer reading all labels of its culture from dbo.Label when it is made.
    /// </summary>
    internal sealed class DatabaseLocalizer : ILocalizer
    {
        #region Constants

        private const string LabelsQuery = "select LabelId, Text from dbo.Label where CultureName = @cultureName and Text is not null";

        #endregion Constants

        #region Class Data

        private readonly CultureInfo _cultureInfo;
        private readonly Dictionary<int, string> _labels = new Dictionary<int, string>();

        #endregion Class Data

        #region Constructors

        /// <summary>
        /// Creates the localizer and reads the culture's labels.
        /// </summary>
        /// <param name="cultureName">Name of the culture, e.g. en-US.</param>
        internal DatabaseLocalizer(string cultureName)
        {
            this._cultureInfo = CultureInfo.GetCultureInfo(cultureName);

            using (IDbConnection connection = DataAccessFactory.GetInstance().GetConnection(SearchConfiguration.ConnectionString))
            {
                connection.Open();

                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = LabelsQuery;

                    IDbDataParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "cultureName";
                    parameter.Value = cultureName;
                    command.Parameters.Add(parameter);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            this._labels[reader.GetInt32(0)] = reader.GetString(1);
                        }
                    }
                }
            }
        }

        #endregion Constructors

        #region ILocalizer Members

        /// <summary>
        /// The culture of the labels.
        /// </summary>
        public CultureInfo CultureInfo
        {
            get { return this._cultureInfo; }
        }

        /// <summary>
        /// Returns the text of a label in this culture.
        /// </summary>
        /// <param name="labelId">Id of the label.</param>
        /// <returns>The text, or null when the label has none in this culture.</returns>
        public string GetLabelLocalized(int labelId)
        {
            string text;
            this._labels.TryGetValue(labelId, out text);

            return text;
        }

        #endregion ILocalizer Members
    }
}
