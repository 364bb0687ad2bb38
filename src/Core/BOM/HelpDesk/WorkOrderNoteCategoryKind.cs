namespace BrariVan.Core.BOM.HelpDesk
{
    /// <summary>
    /// Kind of work-order note a category applies to.
    /// </summary>
    public enum WorkOrderNoteCategoryKind
    {
        /// <summary>Describes the issue.</summary>
        IssueDescription = 1,

        /// <summary>Written by the technician.</summary>
        Technician = 2,

        /// <summary>Describes the resolution.</summary>
        Resolution = 3
    }
}
