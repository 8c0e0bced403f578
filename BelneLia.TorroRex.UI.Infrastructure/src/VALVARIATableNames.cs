/*
 * Shared string constants naming the bulk property, distillation data and distillation type
 * tables.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIATableNames
    {
        // Common table names
        public const string BulkPropertyTable = "BulkPropertyTable";
        public const string DistillationDataTable = "DistillationDataTable";
        public const string DistillationTypeTable = "DistillationTypeTable";
    }
}
