// Stand-in for DevExpress.Data (DevExpress.Data.Filtering), written from this program's calls:
// ccUserPromptValues, DecisionStep, LoopStep and LoopStepUI walk, edit, print (ToString) and
// XML-serialize (XmlSerializer(typeof(CriteriaOperator))) filter trees. Not the vendor's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Serialization;

namespace DevExpress.Data.Filtering
{
    /// <summary>
    /// Base of every node of a filter tree. The XmlInclude list lets XmlSerializer write and read
    /// the concrete node types through the base type, as the callers do.
    /// </summary>
    [XmlInclude(typeof(GroupOperator))]
    [XmlInclude(typeof(BinaryOperator))]
    [XmlInclude(typeof(UnaryOperator))]
    [XmlInclude(typeof(BetweenOperator))]
    [XmlInclude(typeof(InOperator))]
    [XmlInclude(typeof(FunctionOperator))]
    [XmlInclude(typeof(OperandProperty))]
    [XmlInclude(typeof(OperandValue))]
    [XmlInclude(typeof(ConstantValue))]
    public abstract class CriteriaOperator
    {
        /// <summary>
        /// The criteria as readable text, e.g. <c>[Age] &gt;= 18 And Contains([Name], 'an')</c>.
        /// The callers search this text for a property name (the "__PROMPTUSER__" marker) and
        /// show it to the user.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Append(sb, this);
            return sb.ToString();
        }

        internal abstract void AppendText(StringBuilder sb);

        internal static void Append(StringBuilder sb, CriteriaOperator op)
        {
            if (op == null)
                sb.Append("?");
            else
                op.AppendText(sb);
        }

        /// <summary>Operands made of several parts are put in parentheses inside another node.</summary>
        internal static void AppendNested(StringBuilder sb, CriteriaOperator op)
        {
            bool wrap = op is GroupOperator || op is BinaryOperator || op is BetweenOperator || op is InOperator;
            if (wrap) sb.Append('(');
            Append(sb, op);
            if (wrap) sb.Append(')');
        }

        internal static void AppendList(StringBuilder sb, IEnumerable<CriteriaOperator> ops)
        {
            bool first = true;
            if (ops == null) return;
            foreach (CriteriaOperator op in ops)
            {
                if (!first) sb.Append(", ");
                Append(sb, op);
                first = false;
            }
        }

        internal static string FormatValue(object value)
        {
            if (value == null || value is DBNull)
                return "null";
            if (value is string)
                return "'" + ((string)value).Replace("'", "''") + "'";
            if (value is char)
                return "'" + value.ToString().Replace("'", "''") + "'";
            if (value is DateTime)
            {
                DateTime d = (DateTime)value;
                return d.TimeOfDay == TimeSpan.Zero
                    ? "#" + d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "#"
                    : "#" + d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "#";
            }
            if (value is bool)
                return (bool)value ? "True" : "False";
            IFormattable f = value as IFormattable;
            if (f != null)
                return f.ToString(null, CultureInfo.InvariantCulture);
            return value.ToString();
        }
    }

    /// <summary>
    /// The operand lists of groups, In lists and functions. Callers index it, set items, Remove,
    /// Insert, enumerate and count it.
    /// </summary>
    public class CriteriaOperatorCollection : List<CriteriaOperator>
    {
    }
}
