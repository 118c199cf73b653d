/*
 * Picks an editor template for a filter value from a type-name string: numeric names get
 * NumberTemplate, text names TextTemplate, "datetime" DateTemplate and bit or boolean names
 * BoolTemplate. The four templates are plain settable properties that must be assigned before
 * selection happens.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.MVPVM.Searches.TemplateSelectors
{
    public class SmartFilterValueTemplateSelector : DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            // Non-string items and unlisted names return null, so this selector supplies no
            // template for them.
            if (item is string)
            {
                // Matching is exact and case-sensitive, so "DateTime" or "Int" falls through to
                // null.
                switch (((string)item))
                {
                    case "int64":
                    case "int32":
                    case "bigint":
                    case "smallint":
                    case "int":
                    case "tinyint":
                    case "decimal":
                    case "money":
                    case "byte":
                        return NumberTemplate;
                    case "varchar":
                    case "text":
                    case "char":
                    case "string":
                        return TextTemplate;
                    case "datetime":
                        return DateTemplate;
                    case "bit":
                    case "bool":
                    case "boolean":
                        return BoolTemplate;
                }
            }
            return null;
        }


        public DataTemplate DateTemplate { get; set; }
        public DataTemplate NumberTemplate { get; set; }
        public DataTemplate TextTemplate { get; set; }
        public DataTemplate BoolTemplate { get; set; }
    }
}
