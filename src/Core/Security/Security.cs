using System;
using System.Data;
using System.Security.Authentication;

using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Utility.Encryption;

using SearchConfiguration = BrariVan.Core.DataAccess.DataAccess.ConfigurationManager.ConnectionInformationConfiguration.Search;

namespace BrariVan.Core.Security
{
    /// <summary>
    /// Authenticates components and reads the security roles of principals from the database.
    /// </summary>
    public class Security : IDisposable
    {
        #region Constants

        /// <summary>
        /// The left join keeps roles that have no data permissions; their rows carry null Field,
        /// DataName and Permission. There is one row per permission, so a role's name repeats.
        /// </summary>
        private const string RolesQuery =
            "select r.Name, p.Field, p.DataName, p.Permission from dbo.SecurityRole r " +
            "join dbo.SecurityRoleMember m on m.RoleId = r.RoleId " +
            "left join dbo.SecurityRoleDataPermission p on p.RoleId = r.RoleId " +
            "where m.PrincipalName = @principalName";

        #endregion Constants

        #region Class Data

        private IDbConnection _connection;

        #endregion Class Data

        #region Properties

        /// <summary>
        /// The open database connection, opened on first use.
        /// </summary>
        private IDbConnection Connection
        {
            get
            {
                // Opened on first use and reused by every later query until Dispose closes it.
                if (this._connection == null)
                {
                    IDbConnection connection = DataAccessFactory.GetInstance().GetConnection(SearchConfiguration.ConnectionString);
                    connection.Open();
                    this._connection = connection;
                }

                return this._connection;
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Authenticates a component by its name and password.
        /// </summary>
        /// <param name="name">Name and password of the component.</param>
        /// <returns>The credentials of the component.</returns>
        /// <exception cref="AuthenticationException">The password is wrong.</exception>
        public ComponentCredentials Authenticate(ComponentName name)
        {
            // The password must equal the keyed hash of the name under this installation's key, so
            // changing the key rejects every password made with the old one.
            if (name.Password != ComponentEncryption.CreateComponentPassword(name.Name))
            {
                throw new AuthenticationException("Authentication failed for component " + name.Name);
            }

            return new ComponentCredentials(name.Name);
        }

        /// <summary>
        /// Returns the roles the principal of the credentials is a member of, each with its data permissions.
        /// </summary>
        /// <param name="credentials">Credentials whose principal's roles are wanted.</param>
        /// <returns>The roles keyed by role name.</returns>
        public SecurityRoleDictionary GetRolesForCredentials(SecurityCredentials credentials)
        {
            SecurityRoleDictionary roles = new SecurityRoleDictionary();

            using (IDbCommand command = this.Connection.CreateCommand())
            {
                command.CommandText = RolesQuery;

                IDbDataParameter parameter = command.CreateParameter();
                parameter.ParameterName = "principalName";
                parameter.Value = credentials.PrincipalName;
                command.Parameters.Add(parameter);

                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string roleName = reader.GetString(0);
                        SecurityRole role;

                        // A role spans several rows, so it is added once and reused; a second Add
                        // of the same name would throw.
                        if (!roles.TryGetValue(roleName, out role))
                        {
                            role = new SecurityRole(roleName);
                            roles.Add(roleName, role);
                        }

                        // A null Field marks a role without permissions; the role is still
                        // returned, with no data permissions.
                        if (!reader.IsDBNull(1))
                        {
                            SecurableData data = new SecurableData(Enum.Parse<SecureDataField>(reader.GetString(1)), reader.GetString(2));
                            // Enum.Parse throws on a name outside the enum, and Add throws when an
                            // equal key is already present for this role.
                            role.DataPermissions.Add(data, Enum.Parse<SecurableDataPermission>(reader.GetString(3)));
                        }
                    }
                }
            }

            return roles;
        }

        /// <summary>
        /// Closes the database connection when one was opened.
        /// </summary>
        public void Dispose()
        {
            if (this._connection != null)
            {
                this._connection.Dispose();
                // Cleared so a later use of Connection opens a new connection instead of returning
                // the disposed one.
                this._connection = null;
            }
        }

        #endregion Public Methods
    }
}
