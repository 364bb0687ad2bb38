using BrariVan.Core.BOM.Administration;
using BrariVan.Core.Credential;

namespace BrariVan.Core.DataAccess.Administration
{
    /// <summary>
    /// Reads the administration reference data.
    /// </summary>
    public class AdministrationService
    {
        #region Methods
        /// <summary>
        /// Returns a service instance.
        /// </summary>
        /// <param name="credentials">Caller (the reference data is the same for every caller).</param>
        /// <returns>The service.</returns>
        public static AdministrationService GetInstance(SecurityCredentials credentials)
        {
            return new AdministrationService();
        }

        /// <summary>
        /// Reads all departments.
        /// </summary>
        /// <param name="dbSession">Connected session.</param>
        /// <returns>The departments.</returns>
        public DepartmentInfoCollection GetDepartmentInfos(DBSession dbSession)
        {
            DepartmentInfoCollection departments = new DepartmentInfoCollection();
            departments.AddRange(dbSession.GetList<DepartmentInfo>());
            return departments;
        }

        /// <summary>
        /// Reads all locations.
        /// </summary>
        /// <param name="dbSession">Connected session.</param>
        /// <returns>The locations.</returns>
        public LocationInfoCollection GetLocationInfos(DBSession dbSession)
        {
            LocationInfoCollection locations = new LocationInfoCollection();
            locations.AddRange(dbSession.GetList<LocationInfo>());
            return locations;
        }

        /// <summary>
        /// Reads all technicians.
        /// </summary>
        /// <param name="dbSession">Connected session.</param>
        /// <returns>The technicians.</returns>
        public TechnicianInfoCollection GetTechnicianInfos(DBSession dbSession)
        {
            TechnicianInfoCollection technicians = new TechnicianInfoCollection();
            technicians.AddRange(dbSession.GetList<TechnicianInfo>());
            return technicians;
        }
        #endregion Methods
    }
}
