/*
 * Plain settable metadata for one column: title, description, field and logical table names, data
 * type, relation path, display order, and displayable and required flags.
 */
namespace BRIVOVEX.Core.MVPVM.Searches
{
    public class ColumnType
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string FieldName { get; set; }
        public string LogicalTableName  { get; set; }
        public string DataType { get; set; }
        public string RelationPath { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsDisplayable { get; set; }
        public bool IsRequired { get; set; }
    }
}
