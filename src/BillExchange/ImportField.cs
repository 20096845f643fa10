/*
 * Describes one column expected in an import sheet; BillBatchImportForm lists these by OrderIndex
 * with their remark and AllowEmpty flag.
 */
namespace Torvoza.Eip.BillExchange
{
    /// <summary>
    /// 导入字段
    /// </summary>
    public class ImportField
    {
        public string FieldName { get; set; }
        public string Remark { get; set; }
        public int OrderIndex { get; set; }
        public bool AllowEmpty { get; set; }
        public bool Select { get; set; }
    }
}
