// Stand-in for DevExpress.Xpf.Core, written from this program's calls: turns a CriteriaOperator
// tree into the expression language of System.Data.DataView.RowFilter, which then does the
// filtering (FilterControl.ApplyFilter on a DataView source, as DecisionStep and LoopStep use it).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpf.Editors.Filtering
{
    internal static class CriteriaToRowFilter
    {
        /// <summary>Null criteria gives "" (no filter).</summary>
        public static string Convert(CriteriaOperator criteria)
        {
            if (criteria == null)
                return "";
            StringBuilder sb = new StringBuilder();
            Write(sb, criteria);
            return sb.ToString();
        }

        private static void Write(StringBuilder sb, CriteriaOperator op)
        {
            if (op == null)
            {
                sb.Append("NULL");
                return;
            }

            GroupOperator group = op as GroupOperator;
            if (group != null)
            {
                if (group.Operands.Count == 0)
                {
                    // An empty And holds for every row, an empty Or for none.
                    sb.Append(group.OperatorType == GroupOperatorType.And ? "(1 = 1)" : "(1 = 0)");
                    return;
                }
                string joiner = group.OperatorType == GroupOperatorType.And ? " AND " : " OR ";
                sb.Append('(');
                for (int i = 0; i < group.Operands.Count; i++)
                {
                    if (i > 0) sb.Append(joiner);
                    Wrapped(sb, group.Operands[i]);
                }
                sb.Append(')');
                return;
            }

            BinaryOperator binary = op as BinaryOperator;
            if (binary != null)
            {
                if (binary.OperatorType == BinaryOperatorType.Like)
                {
                    sb.Append('(');
                    Wrapped(sb, binary.LeftOperand);
                    sb.Append(" LIKE ");
                    sb.Append(Literal(Fold(binary.RightOperand)));
                    sb.Append(')');
                    return;
                }
                string symbol;
                switch (binary.OperatorType)
                {
                    case BinaryOperatorType.Equal: symbol = "="; break;
                    case BinaryOperatorType.NotEqual: symbol = "<>"; break;
                    case BinaryOperatorType.Greater: symbol = ">"; break;
                    case BinaryOperatorType.Less: symbol = "<"; break;
                    case BinaryOperatorType.GreaterOrEqual: symbol = ">="; break;
                    case BinaryOperatorType.LessOrEqual: symbol = "<="; break;
                    default:
                        throw Unsupported("the " + binary.OperatorType + " operator");
                }
                sb.Append('(');
                Wrapped(sb, binary.LeftOperand);
                sb.Append(' ').Append(symbol).Append(' ');
                Wrapped(sb, binary.RightOperand);
                sb.Append(')');
                return;
            }

            UnaryOperator unary = op as UnaryOperator;
            if (unary != null)
            {
                sb.Append("(NOT ");
                Wrapped(sb, unary.Operand);
                sb.Append(')');
                return;
            }

            BetweenOperator between = op as BetweenOperator;
            if (between != null)
            {
                sb.Append('(');
                Wrapped(sb, between.TestExpression);
                sb.Append(" >= ");
                Wrapped(sb, between.BeginExpression);
                sb.Append(" AND ");
                Wrapped(sb, between.TestExpression);
                sb.Append(" <= ");
                Wrapped(sb, between.EndExpression);
                sb.Append(')');
                return;
            }

            InOperator inOp = op as InOperator;
            if (inOp != null)
            {
                if (inOp.Operands.Count == 0)
                {
                    sb.Append("(1 = 0)");
                    return;
                }
                sb.Append('(');
                Wrapped(sb, inOp.LeftOperand);
                sb.Append(" IN (");
                for (int i = 0; i < inOp.Operands.Count; i++)
                {
                    if (i > 0) sb.Append(", ");
                    Write(sb, inOp.Operands[i]);
                }
                sb.Append("))");
                return;
            }

            FunctionOperator function = op as FunctionOperator;
            if (function != null)
            {
                WriteFunction(sb, function);
                return;
            }

            OperandProperty property = op as OperandProperty;
            if (property != null)
            {
                sb.Append(Column(property.PropertyName));
                return;
            }

            OperandValue value = op as OperandValue;
            if (value != null)
            {
                sb.Append(Literal(value.Value));
                return;
            }

            throw Unsupported(op.GetType().Name);
        }

        private static void WriteFunction(StringBuilder sb, FunctionOperator f)
        {
            CriteriaOperatorCollection a = f.Operands;
            switch (f.OperatorType)
            {
                case FunctionOperatorType.Contains:
                case FunctionOperatorType.StartsWith:
                case FunctionOperatorType.EndsWith:
                    {
                        Need(f, 2);
                        object v = Fold(a[1]);
                        string text = v == null ? "" : System.Convert.ToString(v, CultureInfo.InvariantCulture);
                        string pattern = EscapeLike(text);
                        if (f.OperatorType != FunctionOperatorType.StartsWith) pattern = "%" + pattern;
                        if (f.OperatorType != FunctionOperatorType.EndsWith) pattern = pattern + "%";
                        sb.Append('(');
                        Wrapped(sb, a[0]);
                        sb.Append(" LIKE ").Append(Literal(pattern)).Append(')');
                        return;
                    }
                // Other functions throw NotSupportedException in this stub; the DevExpress
                // criteria language also defines functions such as Upper and Len.
                default:
                    throw Unsupported("the function " + f.OperatorType);
            }
        }

        private static void Wrapped(StringBuilder sb, CriteriaOperator op)
        {
            Write(sb, op);
        }

        private static void Need(FunctionOperator f, int count)
        {
            if (f.Operands.Count < count)
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                    "The function {0} needs {1} operands; the criteria gives {2}.", f.OperatorType, count, f.Operands.Count));
        }

        /// <summary>
        /// RowFilter takes a Like pattern only as a literal, so anything but a value is refused.
        /// </summary>
        private static object Fold(CriteriaOperator op)
        {
            OperandValue value = op as OperandValue;
            if (value != null)
                return value.Value;
            throw Unsupported("a pattern or search text that is not a value (" + (op == null ? "null" : op.ToString()) + ")");
        }

        /// <summary>Wildcard and bracket characters inside searched text are matched literally.</summary>
        private static string EscapeLike(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (c == '*' || c == '%' || c == '[' || c == ']')
                    sb.Append('[').Append(c).Append(']');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        private static string Column(string name)
        {
            if (name == null)
                throw new ArgumentException("A property operand has no PropertyName.");
            return "[" + name.Replace("\\", "\\\\").Replace("]", "\\]") + "]";
        }

        private static string Literal(object value)
        {
            if (value == null || value is DBNull)
                return "NULL";
            if (value is string || value is char || value is Guid)
                return "'" + value.ToString().Replace("'", "''") + "'";
            if (value is DateTime)
                return "#" + ((DateTime)value).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";
            if (value is bool)
                return (bool)value ? "true" : "false";
            if (value is TimeSpan)
                return "'" + value.ToString() + "'";
            IFormattable f = value as IFormattable;
            if (f != null)
                return f.ToString(null, CultureInfo.InvariantCulture);
            return "'" + value.ToString().Replace("'", "''") + "'";
        }

        private static NotSupportedException Unsupported(string what)
        {
            return new NotSupportedException("The FilterControl stand-in cannot apply " + what + " to a DataView RowFilter.");
        }
    }
}
