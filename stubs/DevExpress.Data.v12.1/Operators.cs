// Stand-in for DevExpress.Data (DevExpress.Data.Filtering), written from this program's calls.
// Node types and enums of a filter tree; every node has a parameterless constructor and
// read/write properties so that XmlSerializer can store it (FilterData, FilterCriteriaXml).
using System.Collections.Generic;
using System.Text;

namespace DevExpress.Data.Filtering
{
    public enum GroupOperatorType
    {
        And,
        Or
    }

    /// <summary>The names listed in ccUserPromptValues.CreateOperatorLabel.</summary>
    public enum BinaryOperatorType
    {
        Equal,
        NotEqual,
        Greater,
        Less,
        GreaterOrEqual,
        LessOrEqual,
        Like
    }

    /// <summary>Not is the one the callers name.</summary>
    public enum UnaryOperatorType
    {
        Not
    }

    /// <summary>Contains, StartsWith and EndsWith are named by the callers; None is a new operator's.</summary>
    public enum FunctionOperatorType
    {
        None,
        Contains,
        StartsWith,
        EndsWith
    }

    /// <summary>Several conditions joined with And or Or.</summary>
    public class GroupOperator : CriteriaOperator
    {
        private CriteriaOperatorCollection _operands = new CriteriaOperatorCollection();

        public GroupOperator()
        {
        }

        public GroupOperatorType OperatorType { get; set; }

        public CriteriaOperatorCollection Operands
        {
            get { return _operands; }
            set { _operands = value ?? new CriteriaOperatorCollection(); }
        }

        internal override void AppendText(StringBuilder sb)
        {
            string joiner = OperatorType == GroupOperatorType.And ? " And " : " Or ";
            for (int i = 0; i < _operands.Count; i++)
            {
                if (i > 0) sb.Append(joiner);
                AppendNested(sb, _operands[i]);
            }
        }
    }

    /// <summary>Two operands and a comparison operator.</summary>
    public class BinaryOperator : CriteriaOperator
    {
        public BinaryOperator()
        {
        }

        public CriteriaOperator LeftOperand { get; set; }
        public CriteriaOperator RightOperand { get; set; }
        public BinaryOperatorType OperatorType { get; set; }

        internal static string Symbol(BinaryOperatorType type)
        {
            switch (type)
            {
                case BinaryOperatorType.Equal: return "=";
                case BinaryOperatorType.NotEqual: return "<>";
                case BinaryOperatorType.Greater: return ">";
                case BinaryOperatorType.Less: return "<";
                case BinaryOperatorType.GreaterOrEqual: return ">=";
                case BinaryOperatorType.LessOrEqual: return "<=";
                default: return "Like";
            }
        }

        internal override void AppendText(StringBuilder sb)
        {
            AppendNested(sb, LeftOperand);
            sb.Append(' ').Append(Symbol(OperatorType)).Append(' ');
            AppendNested(sb, RightOperand);
        }
    }

    /// <summary>One operand and the Not operator.</summary>
    public class UnaryOperator : CriteriaOperator
    {
        public UnaryOperator()
        {
        }

        public CriteriaOperator Operand { get; set; }
        public UnaryOperatorType OperatorType { get; set; }

        internal override void AppendText(StringBuilder sb)
        {
            sb.Append("Not ");
            AppendNested(sb, Operand);
        }
    }

    /// <summary>TestExpression between BeginExpression and EndExpression, both ends included.</summary>
    public class BetweenOperator : CriteriaOperator
    {
        public BetweenOperator()
        {
        }

        public CriteriaOperator TestExpression { get; set; }
        public CriteriaOperator BeginExpression { get; set; }
        public CriteriaOperator EndExpression { get; set; }

        internal override void AppendText(StringBuilder sb)
        {
            AppendNested(sb, TestExpression);
            sb.Append(" Between(");
            Append(sb, BeginExpression);
            sb.Append(", ");
            Append(sb, EndExpression);
            sb.Append(')');
        }
    }

    /// <summary>LeftOperand equal to one of Operands.</summary>
    public class InOperator : CriteriaOperator
    {
        private CriteriaOperatorCollection _operands = new CriteriaOperatorCollection();

        public InOperator()
        {
        }

        public CriteriaOperator LeftOperand { get; set; }

        public CriteriaOperatorCollection Operands
        {
            get { return _operands; }
            set { _operands = value ?? new CriteriaOperatorCollection(); }
        }

        internal override void AppendText(StringBuilder sb)
        {
            AppendNested(sb, LeftOperand);
            sb.Append(" In (");
            AppendList(sb, _operands);
            sb.Append(')');
        }
    }

    /// <summary>A function such as Contains(operand0, operand1).</summary>
    public class FunctionOperator : CriteriaOperator
    {
        private CriteriaOperatorCollection _operands = new CriteriaOperatorCollection();

        public FunctionOperator()
        {
        }

        public FunctionOperator(FunctionOperatorType operatorType, IEnumerable<CriteriaOperator> operands)
        {
            OperatorType = operatorType;
            _operands.AddRange(operands);
        }

        public FunctionOperatorType OperatorType { get; set; }

        public CriteriaOperatorCollection Operands
        {
            get { return _operands; }
            set { _operands = value ?? new CriteriaOperatorCollection(); }
        }

        internal override void AppendText(StringBuilder sb)
        {
            sb.Append(OperatorType.ToString()).Append('(');
            AppendList(sb, _operands);
            sb.Append(')');
        }
    }

    /// <summary>A reference to a field (column) by name.</summary>
    public class OperandProperty : CriteriaOperator
    {
        public OperandProperty()
        {
        }

        public string PropertyName { get; set; }

        internal override void AppendText(StringBuilder sb)
        {
            sb.Append('[').Append(PropertyName).Append(']');
        }
    }

    /// <summary>A literal value; the callers create it with new OperandValue(value).</summary>
    public class OperandValue : CriteriaOperator
    {
        public OperandValue()
        {
        }

        public OperandValue(object value)
        {
            Value = value;
        }

        public object Value { get; set; }

        internal override void AppendText(StringBuilder sb)
        {
            sb.Append(FormatValue(Value));
        }
    }

    /// <summary>A fixed literal, such as the '%' parts of a Like pattern.</summary>
    public class ConstantValue : OperandValue
    {
        public ConstantValue()
        {
        }
    }
}
