using BrariVan.Core.BOM;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.Credential;

namespace BrariVan.Core.DataAccess.HelpDesk
{
    /// <summary>
    /// Reads the help-desk reference data.
    /// </summary>
    public class HelpDeskService
    {
        #region Methods
        /// <summary>
        /// Returns a service instance.
        /// </summary>
        /// <param name="credentials">Caller (the reference data is the same for every caller).</param>
        /// <returns>The service.</returns>
        public static HelpDeskService GetInstance(SecurityCredentials credentials)
        {
            return new HelpDeskService();
        }

        /// <summary>
        /// Reads all work-order statuses.
        /// </summary>
        /// <param name="dbSession">Connected session.</param>
        /// <returns>The statuses.</returns>
        public BOMCollection<WorkOrderStatusInfo> GetWorkOrderStatusInfos(DBSession dbSession)
        {
            BOMCollection<WorkOrderStatusInfo> statuses = new BOMCollection<WorkOrderStatusInfo>();
            statuses.AddRange(dbSession.GetList<WorkOrderStatusInfo>());
            return statuses;
        }

        /// <summary>
        /// Reads the issue-description note categories.
        /// </summary>
        /// <param name="dbSession">Connected session.</param>
        /// <returns>The categories.</returns>
        public BOMCollection<WorkOrderNoteCategory> GetIssueDescriptionWorkOrderNoteCategories(DBSession dbSession)
        {
            return this.GetWorkOrderNoteCategories(dbSession, WorkOrderNoteCategoryKind.IssueDescription);
        }

        /// <summary>
        /// Reads the technician note categories.
        /// </summary>
        /// <param name="dbSession">Connected session.</param>
        /// <returns>The categories.</returns>
        public BOMCollection<WorkOrderNoteCategory> GetTechnicianWorkOrderNoteCategories(DBSession dbSession)
        {
            return this.GetWorkOrderNoteCategories(dbSession, WorkOrderNoteCategoryKind.Technician);
        }

        /// <summary>
        /// Reads the resolution note categories.
        /// </summary>
        /// <param name="dbSession">Connected session.</param>
        /// <returns>The categories.</returns>
        public BOMCollection<WorkOrderNoteCategory> GetResolutionWorkOrderNoteCategories(DBSession dbSession)
        {
            return this.GetWorkOrderNoteCategories(dbSession, WorkOrderNoteCategoryKind.Resolution);
        }

        private BOMCollection<WorkOrderNoteCategory> GetWorkOrderNoteCategories(DBSession dbSession, WorkOrderNoteCategoryKind kind)
        {
            BOMCollection<WorkOrderNoteCategory> categories = new BOMCollection<WorkOrderNoteCategory>();

            foreach (WorkOrderNoteCategory category in dbSession.GetList<WorkOrderNoteCategory>())
            {
                if (category.Kind == kind)
                {
                    categories.Add(category);
                }
            }

            return categories;
        }
        #endregion Methods
    }
}
