/*
 * Shows a dialog that asks the user for the values of a report filter's placeholder operands and
 * writes the filled-in filter back to the template. On load it takes the template's first filter
 * row whose XML contains the __PROMPTUSER__ marker, deserializes that XML into a DevExpress
 * CriteriaOperator tree, fetches the report details and walks the tree, adding one grid row of
 * labels and input controls for each condition that prompts. Each input control carries a
 * UserPromptData in its Tag that points at the tree node and slot holding the placeholder. Its
 * change handler puts the entered value into that slot, or puts the placeholder back when the
 * input is cleared. ClosePart accepts only when no placeholder is left in the tree, and then
 * serializes the tree back into the filter row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using DevExpress.Data.Filtering;

using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility;
using System.Data;
using System.Windows.Input;
using System.Globalization;
using Label = Telerik.Windows.Controls.Label;

namespace BRIVOVEX.Core.AdhocReport.Report
{
    /// <summary>
    /// Interaction logic for ccUserPromptValues.xaml
    /// </summary>
    public partial class ccUserPromptValues : Window, IPart
    {
        /// <summary>
        /// Binds one input control to the place in the criteria tree it fills. The change handlers
        /// read it back from the control's Tag, so it must be set before any handler runs.
        /// </summary>
        private class UserPromptData
        {
            /// <summary>
            /// The tree node whose operand slot is replaced. It is a node inside _op, because
            /// CreateOperatorPrompts walks the tree it was given, so writing to it changes the
            /// filter that ClosePart serializes.
            /// </summary>
            public CriteriaOperator Parent { get; set; }
            public CriteriaOperator Operand { get; set; }
            /// <summary>
            /// The operand that held the placeholder when the prompt was built. The handlers put it
            /// back into the slot when the user clears the input, which makes
            /// ValidateOperatorPrompts fail again until a value is given.
            /// </summary>
            public CriteriaOperator OriginalOperand { get; set; }
            /// <summary>
            /// Names the slot in Parent: "LeftOperand", "RightOperand", "TestExpression",
            /// "BeginExpression" or "EndExpression", or, for an InOperator list item, its
            /// zero-based index as a decimal string that the handlers parse with Convert.ToInt32.
            /// </summary>
            public string Indicator { get; set; }
            /// <summary>
            /// A lower-case type key that chooses the input control in CreatePromptField and the
            /// conversion in OperandValue_LostFocus. It is either a dictionary field data type from
            /// FindDataType or a .NET type name such as "int32", and it is empty when no type could
            /// be found.
            /// </summary>
            public string DataType { get; set; }
        }

        private ReportManager _manager = null;
        private String _title = "Specify User Values";
        /// <summary>
        /// The template passed to the constructor; its filter rows are searched on load and one of
        /// them is overwritten by ClosePart.
        /// </summary>
        private dsdAdhocReportTemplate _template = null;
        /// <summary>
        /// The filter row being edited. It is set on load, and both its FilterData XML and its
        /// DisplayFilterData text are replaced when the dialog is accepted.
        /// </summary>
        private dsdAdhocReportTemplate.AdhocReportTemplateFilterRow _filterRow = null;
        /// <summary>
        /// Report column and dictionary metadata, fetched on load and used by FindDataType and
        /// FindFieldTitle to turn field names into data types and titles.
        /// </summary>
        private dsdAdhocReportDetails _rptDetails = null;
        /// <summary>
        /// Root of the deserialized criteria tree. The prompt handlers change its nodes in place,
        /// and ClosePart validates and serializes it.
        /// </summary>
        private CriteriaOperator _op = null;

        public event EventHandler PartTitleChanged
        {
            // Subscribing to this event throws NotSupportedException, and removing a handler does
            // nothing, so no title change is ever raised.
            add { throw new System.NotSupportedException(); }
            remove { }
        }

        public String PartTitle
        {
            get { return _title; }
            // The window's Title is copied from this value only in the Loaded handler, so setting
            // it after the window has loaded does not change the caption.
            set { _title = value; }
        }

        public ManagerBase Manager
        {
            get { return _manager; }
            // The cast throws InvalidCastException for any ManagerBase that is not a
            // ReportManager; null passes through.
            set { _manager = (ReportManager)value; }
        }

        public Boolean IsNewRow 
        { 
            // Always reports false, and the setter ignores its value.
            get { return false; }
            set { }
        }

        public ccUserPromptValues(dsdAdhocReportTemplate Template)
        {
            // The template is stored before InitializeComponent, although nothing reads it until
            // Loaded.
            _template = Template;
            
            InitializeComponent();

            // All of the prompt building waits for Loaded, so the grid named UserPrompts from the
            // XAML exists when rows are added to it.
            Loaded += new RoutedEventHandler(ccUserPromptValues_Loaded);
        }

        private void ccUserPromptValues_Loaded(object sender, RoutedEventArgs e)
        {
            //make sure were no longer busy
            Mouse.OverrideCursor = null;

            //sets the parts title
            this.Title = _title;
            
            //get the template filter part for the logical field name
            _filterRow = _template.AdhocReportTemplateFilter.Where(f => f.FilterData.Contains("__PROMPTUSER__")).FirstOrDefault();

            //get the report details so we can format the user prompt values
            IAdhocReport Service = WCF.Create<IAdhocReport>();
            // The report ID comes from the template row that owns the filter row, and the details
            // must be in place before CreateOperatorPrompts runs, because FindDataType and
            // FindFieldTitle read _rptDetails.
            _rptDetails = Service.GetReportDetails(Cache.SessionToken, _filterRow.AdhocReportTemplateRow.AdhocReportID);

            //deserialize the CriteriaOperator from the XML field
            MemoryStream ms = new MemoryStream();
            // The XmlSerializer reads a Stream, so the filter XML string is first written into a
            // MemoryStream through this writer.
            StreamWriter sw = new StreamWriter(ms);
            System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(CriteriaOperator));
            sw.Write(_filterRow.FilterData);
            // Flushing the writer pushes its buffered characters into the MemoryStream. Without it
            // the stream could still be empty when it is deserialized.
            sw.Flush();
            ms.Flush();
            // Rewinding to the start is needed because writing left the position at the end, where
            // Deserialize would find no XML.
            ms.Position = 0;
            // The resulting tree becomes _op, and every prompt control built below points into
            // this same object graph.
            _op = (CriteriaOperator)x.Deserialize(ms);
            ms.Close();
            
            //recursively enumerate the criteria operators, adding labels and elements to get user input
            CreateOperatorPrompts(_op, false);

            //only build the prompts the first time the window is loaded
            this.Loaded -= ccUserPromptValues_Loaded;
        }

        /// <summary>
        /// Walks the criteria tree depth first and builds a grid row for each Binary, Between, In
        /// or Function node whose text contains the placeholder. IsNegated carries whether the
        /// nearest unary operator above a node is Not; it is passed unchanged through groups, and
        /// each unary node sets it afresh from its own type, so it is not toggled. For example, in
        /// Not(A Or B) both A and B are shown negated, and under Not(Not(A)) A is also shown
        /// negated.
        /// </summary>
        private void CreateOperatorPrompts(CriteriaOperator Operator, bool IsNegated)
        {
            if (Operator is GroupOperator)
            {
                // Each operand of an And/Or group is visited in order, so the grid rows appear in
                // the order the conditions occur in the group.
                foreach (CriteriaOperator g in ((GroupOperator)Operator).Operands)
                    CreateOperatorPrompts(g, IsNegated);
            }
            else if (Operator is BinaryOperator)
            {
                //some binary operators have unary operators as left or right operands
                if (Operator.ToString().Contains("__PROMPTUSER__"))
                {
                    // The check runs on the node's whole text, so a placeholder nested inside an
                    // operand, such as inside a function on the right side, still produces a row.
                    CreateBinaryPrompt((BinaryOperator)Operator, IsNegated);
                }
            }
            else if (Operator is BetweenOperator)
            {
                //some between operators have unary operators as test, begin, and end operands
                if (Operator.ToString().Contains("__PROMPTUSER__"))
                {
                    CreateBetweenPrompt((BetweenOperator)Operator, IsNegated);
                }
                    
            }
            else if (Operator is InOperator)
            {
                if (Operator.ToString().Contains("__PROMPTUSER__"))
                {
                    CreateInPrompt((InOperator)Operator, IsNegated);
                }
            }
            else if (Operator is UnaryOperator)
            {
                // Only a Not operator marks its operand as negated; any other unary type passes
                // false, so negation from a Not further up is lost below it.
                CreateOperatorPrompts(((UnaryOperator)Operator).Operand, ((UnaryOperator)Operator).OperatorType == UnaryOperatorType.Not);
            }
            else if (Operator is FunctionOperator)
            {
                if (Operator.ToString().Contains("__PROMPTUSER__"))
                {
                    // CreateFunctionPrompt supports only Contains, StartsWith and EndsWith and
                    // throws for any other function type that holds a placeholder.
                    CreateFunctionPrompt((FunctionOperator)Operator, IsNegated);
                }
            }
        }
        

        /// <summary>
        /// Returns true only when no prompting node in the tree still holds the placeholder text,
        /// which is true once every handler has written a value into its slot. Groups require all
        /// operands to pass, unary nodes defer to their operand, and node types not listed return
        /// true.
        /// </summary>
        private Boolean ValidateOperatorPrompts(CriteriaOperator Operator)
        {
            Boolean result = true;

            if (Operator is GroupOperator)
            {
                foreach (CriteriaOperator g in ((GroupOperator)Operator).Operands)
                    result = result && ValidateOperatorPrompts(g);
            }
            else if (Operator is BinaryOperator)
            {
                // A binary node fails when the placeholder appears anywhere in its text, including
                // inside a nested function operand.
                if (Operator.ToString().Contains("__PROMPTUSER__")) result = false;
            }
            else if (Operator is BetweenOperator)
            {
                if (Operator.ToString().Contains("__PROMPTUSER__")) result = false;
            }
            else if (Operator is InOperator)
            {
                if (Operator.ToString().Contains("__PROMPTUSER__")) result = false;
            }
            else if (Operator is UnaryOperator)
            {
                result = result && ValidateOperatorPrompts(((UnaryOperator)Operator).Operand);
            }
            else if (Operator is FunctionOperator)
            {
                // For a function node each operand's text is checked, and the first operand that
                // still holds the placeholder fails the node.
                foreach (CriteriaOperator op in ((FunctionOperator)Operator).Operands)
                {
                    if (op.ToString().Contains("__PROMPTUSER__"))
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true only if one of the given operands is itself the placeholder property;
        /// placeholders nested deeper inside an operand are not found.
        /// </summary>
        private Boolean OperatorsHaveUserPrompt(CriteriaOperatorCollection Operators)
        {
            foreach (CriteriaOperator op in Operators)
            {
                if (op is OperandProperty && ((OperandProperty)op).PropertyName == "__PROMPTUSER__")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds one grid row for a Contains, StartsWith or EndsWith function: operand 0 in column
        /// 0, the operator wording in column 1 and operand 1 in column 2. A placeholder operand
        /// becomes an input control, a field becomes a label with its title, and a constant becomes
        /// a label with its value.
        /// </summary>
        private void CreateFunctionPrompt(FunctionOperator Operator, Boolean IsNegated)
        {
            //add a grid row definition
            int GridRow = UserPrompts.RowDefinitions.Count();
            // Stays empty when both operands contain the placeholder or neither is a plain
            // property or value. CreatePromptField then falls back to a TextBox.
            String DataType = "";
            // The new row index equals the old row count, so with 3 existing rows this prompt goes
            // into row 3, and the Auto height sizes it to its controls.
            UserPrompts.RowDefinitions.Add(new RowDefinition());
            UserPrompts.RowDefinitions[GridRow].Height = System.Windows.GridLength.Auto;

            //go ahead and find the data type for this binary operand
            switch (Operator.OperatorType)
            {
                // The data type is taken from the first operand that is not a placeholder, since
                // that is the field or value the user's input is compared against.
                case FunctionOperatorType.Contains:
                case FunctionOperatorType.StartsWith:
                case FunctionOperatorType.EndsWith:
                    {
                        //most of the time, the user will be testing their input agains a database field
                        if (!Operator.Operands[0].ToString().Contains("__PROMPTUSER__"))
                        {
                            // A property's type comes from the report dictionary, while a
                            // constant's type is its .NET type name in lower case, so a value of
                            // 42 gives "int32" and selects a numeric spinner.
                            if (Operator.Operands[0] is OperandProperty)
                                DataType = FindDataType(((OperandProperty)Operator.Operands[0]).PropertyName);
                            else if (Operator.Operands[0] is OperandValue)
                                DataType = ((OperandValue)Operator.Operands[0]).Value.GetType().Name.ToLower();
                        }
                        else if (!Operator.Operands[1].ToString().Contains("__PROMPTUSER__"))
                        {
                            if (Operator.Operands[1] is OperandProperty)
                                DataType = FindDataType(((OperandProperty)Operator.Operands[1]).PropertyName);
                            else if (Operator.Operands[1] is OperandValue)
                                DataType = ((OperandValue)Operator.Operands[1]).Value.GetType().Name.ToLower();
                        }
                    }
                    break;

                default:
                    // Any other function type throws, and the exception leaves the Loaded handler
                    // before the remaining rows are built.
                    throw new NotImplementedException(Operator.OperatorType.ToString() + " is not implemented as a user prompt operator.");
            }

            //figure out what the left operand is and display it
            if (Operator.Operands[0] is OperandProperty)
            {
                // Only the placeholder property itself gets an input control; any other property
                // is shown by its dictionary title.
                if (((OperandProperty)Operator.Operands[0]).PropertyName == "__PROMPTUSER__")
                {
                    UserPromptData data = new UserPromptData();
                    data.Parent = Operator;
                    data.Operand = Operator.Operands[0];
                    data.OriginalOperand = Operator.Operands[0];
                    // "LeftOperand" tells the handlers to write into Operands[0] of this function.
                    data.Indicator = "LeftOperand";
                    data.DataType = DataType;
                    UserPrompts.Children.Add(CreatePromptField(data, GridRow, 0));
                }
                else
                    UserPrompts.Children.Add(
                        CreateLabel(FindFieldTitle(((OperandProperty)Operator.Operands[0]).PropertyName),
                        GridRow, 0)
                    );
            }
            else if (Operator.Operands[0] is OperandValue)
            {
                UserPrompts.Children.Add(CreateLabel(((OperandValue)Operator.Operands[0]).Value, GridRow, 0));
            }

            // The label wording comes from the function type and the negation flag, for example
            // "Does Not Start With" under a Not.
            UserPrompts.Children.Add(CreateOperatorLabel(Operator.OperatorType, IsNegated, GridRow, 1));

            //figure out what the right operand is
            if (Operator.Operands[1] is OperandProperty)
            {
                if (((OperandProperty)Operator.Operands[1]).PropertyName == "__PROMPTUSER__")
                {
                    UserPromptData data = new UserPromptData();
                    data.Parent = Operator;
                    data.Operand = Operator.Operands[1];
                    data.OriginalOperand = Operator.Operands[1];
                    data.Indicator = "RightOperand";
                    data.DataType = DataType;
                    UserPrompts.Children.Add(CreatePromptField(data, GridRow, 2));
                }
                else
                    UserPrompts.Children.Add(
                        CreateLabel(FindFieldTitle(((OperandProperty)Operator.Operands[1]).PropertyName),
                        GridRow, 2)
                    );
            }
            else if (Operator.Operands[1] is OperandValue)
            {
                UserPrompts.Children.Add(CreateLabel(((OperandValue)Operator.Operands[1]).Value, GridRow, 2));
            }
            else if (Operator.Operands[1] is FunctionOperator)
            {
                // When operand 1 is a nested function, its direct operands are searched, and only
                // the first one that is the placeholder adds a control, so a nested function shows
                // at most one input.
                foreach (CriteriaOperator cop in ((FunctionOperator)Operator.Operands[1]).Operands)
                {
                    if (cop is OperandProperty && ((OperandProperty)cop).PropertyName == "__PROMPTUSER__")
                    {
                        //add a control to work with the user prompt
                        UserPromptData data = new UserPromptData();
                        data.Parent = Operator;
                        // The slot recorded is the whole nested function, not the placeholder
                        // inside it. OperandValue_LostFocus rebuilds that function around the
                        // typed value, while the other handlers replace the whole operand with the
                        // value.
                        data.Operand = Operator.Operands[1];
                        data.OriginalOperand = Operator.Operands[1];
                        data.Indicator = "RightOperand";
                        data.DataType = DataType;
                        UserPrompts.Children.Add(CreatePromptField(data, GridRow, 2));
                        break;
                    }
                }
            }


        }

        /// <summary>
        /// Builds one grid row for a binary comparison: left operand in column 0, operator wording
        /// in column 1 and right operand in column 2. Like comparisons whose right side is a
        /// function are reworded by the position of the % wildcards. The data type for the input
        /// control comes from whichever side is not the placeholder, checked left side first.
        /// </summary>
        private void CreateBinaryPrompt(BinaryOperator Operator, Boolean IsNegated)
        {
            //add a grid row definition
            int GridRow = UserPrompts.RowDefinitions.Count();
            String DataType = "";
            UserPrompts.RowDefinitions.Add(new RowDefinition());
            UserPrompts.RowDefinitions[GridRow].Height = System.Windows.GridLength.Auto;

            //go ahead and find the data type for this binary operand
            //most of the time, the user will be testing their input agains a database field
            if (!Operator.LeftOperand.ToString().Contains("__PROMPTUSER__"))
            {
                // Like CreateFunctionPrompt, a property's type comes from the report dictionary
                // and a constant's from its .NET type name. A side that is neither a property nor
                // a value leaves the type empty.
                if (Operator.LeftOperand is OperandProperty)
                    DataType = FindDataType(((OperandProperty)Operator.LeftOperand).PropertyName);
                else if (Operator.LeftOperand is OperandValue)
                    DataType = ((OperandValue)Operator.LeftOperand).Value.GetType().Name.ToLower();
            }
                
            else if (!Operator.RightOperand.ToString().Contains("__PROMPTUSER__"))
            {
                if (Operator.RightOperand is OperandProperty)
                    DataType = FindDataType(((OperandProperty)Operator.RightOperand).PropertyName);
                else if (Operator.RightOperand is OperandValue)
                    DataType = ((OperandValue)Operator.RightOperand).Value.GetType().Name.ToLower();
            }


            //figure out what the left operand is and display it
            if (Operator.LeftOperand is OperandProperty)
            {
                //create an element in the first grid column for the left operand 
                if (((OperandProperty)Operator.LeftOperand).PropertyName == "__PROMPTUSER__")
                {
                    // The left side is the placeholder, so the control writes into LeftOperand of
                    // this binary node.
                    UserPromptData data = new UserPromptData();
                    data.Parent = Operator;
                    data.Operand = Operator.LeftOperand;
                    data.OriginalOperand = Operator.LeftOperand;
                    data.Indicator = "LeftOperand";
                    data.DataType = DataType;
                    UserPrompts.Children.Add(CreatePromptField(data, GridRow, 0));
                }
                else
                    UserPrompts.Children.Add(
                        CreateLabel(FindFieldTitle(((OperandProperty)Operator.LeftOperand).PropertyName),
                        GridRow, 0)
                    );
            }
            else if (Operator.LeftOperand is OperandValue)
            {
                // A constant on the left is shown as its value; CreateLabel formats DateTime
                // values as dates.
                UserPrompts.Children.Add(CreateLabel(((OperandValue)Operator.LeftOperand).Value, GridRow, 0));
            }

            //figure out the form of the operator
            if (Operator.OperatorType == BinaryOperatorType.Like && Operator.RightOperand is FunctionOperator)
            {
                //figure out what the right hand function operator is function operator is so we can alter the display
                if (((FunctionOperator)Operator.RightOperand).Operands.Count() > 2)
                {
                    // A Like whose right side is a function with more than two operands, such as a
                    // concatenation with % on both ends, is shown as Contains, or Does Not Contain
                    // when negated.
                    if (IsNegated)
                        UserPrompts.Children.Add(CreateLabel("Does Not Contain", GridRow, 1));
                    else
                        UserPrompts.Children.Add(CreateLabel("Contains", GridRow, 1));
                }
                else if (((FunctionOperator)Operator.RightOperand).Operands.Count() > 1 && 
                    ((FunctionOperator)Operator.RightOperand).Operands[0] is ConstantValue && 
                    ((ConstantValue)((FunctionOperator)Operator.RightOperand).Operands[0]).Value.ToString() == "%" )
                {
                    // With at least two operands and a leading "%" constant, the pattern matches
                    // the end of the text, so it is shown as Ends With.
                    if (IsNegated)
                        UserPrompts.Children.Add(CreateLabel("Does Not End With", GridRow, 1));
                    else
                        UserPrompts.Children.Add(CreateLabel("Ends With", GridRow, 1));
                }
                else if (((FunctionOperator)Operator.RightOperand).Operands.Count() > 1 &&
                    ((FunctionOperator)Operator.RightOperand).Operands[1] is ConstantValue &&
                    ((ConstantValue)((FunctionOperator)Operator.RightOperand).Operands[1]).Value.ToString() == "%")
                {
                    // With at least two operands and "%" as the second operand, the pattern
                    // matches the start of the text, so it is shown as Begins With.
                    if (IsNegated)
                        UserPrompts.Children.Add(CreateLabel("Does Not Begin With", GridRow, 1));
                    else
                        UserPrompts.Children.Add(CreateLabel("Begins With", GridRow, 1));
                }
                else if (((FunctionOperator)Operator.RightOperand).Operands.Count() == 1 &&
                    ((FunctionOperator)Operator.RightOperand).Operands[0] is OperandValue)
                {
                    // A single constant operand is judged by its own wildcards: "%x%" gives
                    // Contains, "%x" gives Ends With and "x%" gives Begins With.
                    String val = ((OperandValue)((FunctionOperator)Operator.RightOperand).Operands[0]).Value.ToString();
                    String inner = "";
                    if (val.StartsWith("%") && val.EndsWith("%"))
                        inner = IsNegated ? "Does Not Contain" : "Contains";
                    else if (val.StartsWith("%"))
                        inner = IsNegated ? "Does Not End With" : "Ends With";
                    else if (val.EndsWith("%"))
                        inner = IsNegated ? "Does Not Begin With" : "Begins With";
                    // A literal with no % at either end leaves the wording empty, and a function
                    // that matches none of the cases above adds no label to column 1. All non-Like
                    // operators, and Like with a non-function right side, take their label from
                    // CreateOperatorLabel.
                    UserPrompts.Children.Add(CreateLabel(inner, GridRow, 1));
                }

            }
            else
                UserPrompts.Children.Add(CreateOperatorLabel(Operator.OperatorType, IsNegated, GridRow, 1));

            //figure out what the right operand is
            if (Operator.RightOperand is OperandProperty)
            {
                //create an element in the third grid column for the right operand
                if (((OperandProperty)Operator.RightOperand).PropertyName == "__PROMPTUSER__")
                {
                    // The right side is the placeholder itself, so the control replaces
                    // RightOperand directly.
                    UserPromptData data = new UserPromptData();
                    data.Parent = Operator;
                    data.Operand = Operator.RightOperand;
                    data.OriginalOperand = Operator.RightOperand;
                    data.Indicator = "RightOperand";
                    data.DataType = DataType;
                    UserPrompts.Children.Add(CreatePromptField(data, GridRow, 2));
                }
                else
                    UserPrompts.Children.Add(
                        CreateLabel(FindFieldTitle(((OperandProperty)Operator.RightOperand).PropertyName),
                        GridRow, 2)
                    );
            }
            else if (Operator.RightOperand is OperandValue)
            {
                UserPrompts.Children.Add(CreateLabel(((OperandValue)Operator.RightOperand).Value, GridRow, 2));
            }
            else if (Operator.RightOperand is FunctionOperator)
            {
                foreach (CriteriaOperator cop in ((FunctionOperator)Operator.RightOperand).Operands)
                {
                    if (cop is OperandProperty && ((OperandProperty)cop).PropertyName == "__PROMPTUSER__")
                    {
                        //add a control to work with the user prompt
                        UserPromptData data = new UserPromptData();
                        data.Parent = Operator;
                        // The whole function on the right is recorded as the slot. When text is
                        // entered, OperandValue_LostFocus builds a function around it in place of
                        // this operand.
                        data.Operand = Operator.RightOperand;
                        data.OriginalOperand = Operator.RightOperand;
                        data.Indicator = "RightOperand";
                        data.DataType = DataType;
                        UserPrompts.Children.Add(CreatePromptField(data, GridRow, 2));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one grid row for a between test, using five columns: test expression in column 0,
        /// the "Is Between" wording in column 1, begin in column 2, "And" in column 3 and end in
        /// column 4. Each placeholder among the three expressions gets its own input control, and
        /// all of them share one data type.
        /// </summary>
        private void CreateBetweenPrompt(BetweenOperator Operator, Boolean IsNegated)
        {
            //add a grid row definition
            int GridRow = UserPrompts.RowDefinitions.Count();
            String DataType = "";
            UserPrompts.RowDefinitions.Add(new RowDefinition());
            UserPrompts.RowDefinitions[GridRow].Height = System.Windows.GridLength.Auto;

            //find the data type of the between operand
            if (!Operator.TestExpression.ToString().Contains("__PROMPTUSER__"))
            {
                // The type is taken from the first expression without the placeholder, checked in
                // the order test, begin, end. For example, a field test with placeholder bounds
                // takes the field's dictionary type for both bound controls.
                if (Operator.TestExpression is OperandProperty)
                    DataType = FindDataType(((OperandProperty)Operator.TestExpression).PropertyName);
                else if (Operator.TestExpression is OperandValue)
                    DataType = ((OperandValue)Operator.TestExpression).Value.GetType().Name.ToLower();
            }
            else if (!Operator.BeginExpression.ToString().Contains("__PROMPTUSER__"))
            {
                if (Operator.BeginExpression is OperandProperty)
                    DataType = FindDataType(((OperandProperty)Operator.BeginExpression).PropertyName);
                else if (Operator.BeginExpression is OperandValue)
                    DataType = ((OperandValue)Operator.BeginExpression).Value.GetType().Name.ToLower();
            }
            else if (!Operator.EndExpression.ToString().Contains("__PROMPTUSER__"))
            {
                if (Operator.EndExpression is OperandProperty)
                    DataType = FindDataType(((OperandProperty)Operator.EndExpression).PropertyName);
                else if (Operator.EndExpression is OperandValue)
                    DataType = ((OperandValue)Operator.EndExpression).Value.GetType().Name.ToLower();
            }
                

            //figure out what the left operand is and display it
            if (Operator.TestExpression is OperandProperty)
            {
                //create an element in the first grid column for the test expression that we are comparing against
                if (((OperandProperty)Operator.TestExpression).PropertyName == "__PROMPTUSER__")
                {
                    // "TestExpression" makes the handlers write into the between node's
                    // TestExpression slot.
                    UserPromptData data = new UserPromptData();
                    data.Parent = Operator;
                    data.Operand = Operator.TestExpression;
                    data.OriginalOperand = Operator.TestExpression;
                    data.Indicator = "TestExpression";
                    data.DataType = DataType;
                    UserPrompts.Children.Add(CreatePromptField(data, GridRow, 0));
                }
                else
                    UserPrompts.Children.Add(
                        CreateLabel(FindFieldTitle(((OperandProperty)Operator.TestExpression).PropertyName), 
                        GridRow, 0)
                    );
            }
            else if (Operator.TestExpression is OperandValue)
                UserPrompts.Children.Add(CreateLabel(((OperandValue)Operator.TestExpression).Value, GridRow, 0));

            //we know this is a between condition, so add a between label
            if (IsNegated)
                UserPrompts.Children.Add(CreateLabel("Is Not Between", GridRow, 1));
            else
                UserPrompts.Children.Add(CreateLabel("Is Between", GridRow, 1));

            //check what type of begin expression we are working with and react accordingly
            if (Operator.BeginExpression is OperandProperty)
            {
                //create an element in the third grid column for the test expression that we are comparing against
                if (((OperandProperty)Operator.BeginExpression).PropertyName == "__PROMPTUSER__")
                {
                    // The begin bound goes into column 2, the same column the binary and function
                    // rows use for their right operand.
                    UserPromptData data = new UserPromptData();
                    data.Parent = Operator;
                    data.Operand = Operator.BeginExpression;
                    data.OriginalOperand = Operator.BeginExpression;
                    data.Indicator = "BeginExpression";
                    data.DataType = DataType;
                    UserPrompts.Children.Add(CreatePromptField(data, GridRow, 2));
                }
                else
                    UserPrompts.Children.Add(
                        CreateLabel(FindFieldTitle(((OperandProperty)Operator.BeginExpression).PropertyName),
                        GridRow, 2)
                    );
            }
            else if (Operator.BeginExpression is OperandValue)
                UserPrompts.Children.Add(CreateLabel(((OperandValue)Operator.BeginExpression).Value, GridRow, 2));

            //add the label for the 'and' part of the between operation
            UserPrompts.Children.Add(CreateLabel("And", GridRow, 3));

            //check what type of end expression we are working with
            if (Operator.EndExpression is OperandProperty)
            {
                //create an element in the third grid column for the test expression that we are comparing against
                if (((OperandProperty)Operator.EndExpression).PropertyName == "__PROMPTUSER__")
                {
                    // The end bound sits in column 4, after the "And" label in column 3.
                    UserPromptData data = new UserPromptData();
                    data.Parent = Operator;
                    data.Operand = Operator.EndExpression;
                    data.OriginalOperand = Operator.EndExpression;
                    data.Indicator = "EndExpression";
                    data.DataType = DataType;
                    UserPrompts.Children.Add(CreatePromptField(data, GridRow, 4));
                }
                else
                    UserPrompts.Children.Add(
                        CreateLabel(FindFieldTitle(((OperandProperty)Operator.EndExpression).PropertyName),
                        GridRow, 4)
                    );
            }
            else if (Operator.EndExpression is OperandValue)
                UserPrompts.Children.Add(CreateLabel(((OperandValue)Operator.EndExpression).Value, GridRow, 4));
        }

        /// <summary>
        /// Builds the rows for an In test: the left operand in column 0, "In" or "Is Not In" in
        /// column 1, and one list item per row in column 2. The first item shares the header row
        /// and each later item adds a row, so a three-item list starting at row 4 fills rows 4, 5
        /// and 6.
        /// </summary>
        private void CreateInPrompt(InOperator Operator, Boolean IsNegated)
        {
            //add a grid row definition
            int GridRow = UserPrompts.RowDefinitions.Count();
            // The data type is never looked up here, so every placeholder in an In list gets a
            // TextBox, and its value is stored as a string.
            String DataType = "";
            UserPrompts.RowDefinitions.Add(new RowDefinition());
            UserPrompts.RowDefinitions[GridRow].Height = System.Windows.GridLength.Auto;

            //figure out what the left operand is and display it
            if (Operator.LeftOperand is OperandProperty)
            {
                //create an element in the first grid column for the left operand 
                if (((OperandProperty)Operator.LeftOperand).PropertyName == "__PROMPTUSER__")
                {
                    UserPromptData data = new UserPromptData();
                    data.Parent = Operator;
                    data.Operand = Operator.LeftOperand;
                    data.OriginalOperand = Operator.LeftOperand;
                    data.Indicator = "LeftOperand";
                    data.DataType = DataType;
                    UserPrompts.Children.Add(CreatePromptField(data, GridRow, 0));
                }
                else
                    UserPrompts.Children.Add(
                        CreateLabel(FindFieldTitle(((OperandProperty)Operator.LeftOperand).PropertyName),
                        GridRow, 0)
                    );
            }
            else if (Operator.LeftOperand is OperandValue)
            {
                UserPrompts.Children.Add(CreateLabel(((OperandValue)Operator.LeftOperand).Value, GridRow, 0));
            }

            //create a label for the 'In' operator
            if (IsNegated)
                UserPrompts.Children.Add(CreateLabel("Is Not In", GridRow, 1));
            else
                UserPrompts.Children.Add(CreateLabel("In", GridRow, 1));

            //if the operands are variables, then we will need to add entry controls for each of the variable array items
            int gRow = 0;
            // gRow counts the items handled so far and is used only to tell the first item, which
            // reuses the header row, from the rest.
            for ( int i=0; i<Operator.Operands.Count(); i++)
            {
                CriteriaOperator op = Operator.Operands[i];
                //add a new row if we need to
                if (gRow > 0)
                {
                    // Before the add, the grid has GridRow + 1 rows, so index GridRow + 1 is the
                    // row just added, and GridRow then moves to it.
                    UserPrompts.RowDefinitions.Add(new RowDefinition());
                    UserPrompts.RowDefinitions[GridRow + 1].Height = System.Windows.GridLength.Auto;
                    GridRow++;
                }

                if (op is OperandProperty)
                {
                    if (((OperandProperty)op).PropertyName == "__PROMPTUSER__")
                    {
                        UserPromptData data = new UserPromptData();
                        data.Parent = Operator;
                        data.Operand = op;
                        data.OriginalOperand = op;
                        // The item's position in Operands becomes the indicator, so the handlers
                        // can replace exactly that list entry.
                        data.Indicator = i.ToString();
                        data.DataType = DataType;
                        UserPrompts.Children.Add(CreatePromptField(data, GridRow, 2));
                    }
                    else
                        UserPrompts.Children.Add(
                            CreateLabel(FindFieldTitle(((OperandProperty)op).PropertyName),
                            GridRow, 2)
                        );
                }
                else if (op is OperandValue)
                    UserPrompts.Children.Add(CreateLabel(((OperandValue)op).Value, GridRow, 2));


                //increment the grid row
                gRow++;
            }
        }


        /// <summary>
        /// Finds a field's dictionary data type from a name written as
        /// "LogicalTableName.FieldName". The name is matched against the report columns, and the
        /// column's field is then looked up in the first dictionary table linked to that column.
        /// Returns an empty string when no column or no field matches; an empty result makes
        /// CreatePromptField fall back to a TextBox.
        /// </summary>
        private String FindDataType(String FieldName)
        {
            String DataType = "";
            dsdAdhocReportDetails.AdhocReportColumnRow rptCol =
                _rptDetails.AdhocReportColumn.Where(x => ((dsdAdhocReportDetails.AdhocReportColumnRow)x).LogicalTableName + "." +
                    ((dsdAdhocReportDetails.AdhocReportColumnRow)x).FieldName == FieldName).FirstOrDefault();
            
            if (rptCol != null)
            {
                // Only the first dictionary table related to the column is searched, and the first
                // field with the same field name supplies the type.
                dsdAdhocReportDetails.DictionaryTableFieldRow dField =
                    rptCol.GetDictionaryTableRows().FirstOrDefault().GetDictionaryTableFieldRows().Where(
                    x => x.FieldName == rptCol.FieldName).FirstOrDefault();

                if (dField != null)
                {
                    DataType = dField.DataType;
                }
            }

            return DataType;
        }

        /// <summary>
        /// Returns a field's display title for labels. The name must contain a dot, because the
        /// part after the first dot is used, so "Sales.Total" is looked up as "Total" and "A.B.C"
        /// as "B". The watch-list pseudo field gets the fixed title "Watch", and an unknown field
        /// gives an empty string.
        /// </summary>
        private String FindFieldTitle(String FieldName)
        {
            String result = "";
            // Only the second dot-separated part is used; the table part of the name is not
            // compared in the query below.
            String fName = FieldName.Split('.')[1];

            // This pseudo field has no dictionary entry, so its title is fixed.
            if (fName == "__AdhocWatchList__")
                return "Watch";

            // Report columns are joined to dictionary fields by field name and kept only when both
            // belong to the same logical table and the field name equals fName. If several report
            // columns from different tables share that field name, the first match wins.
            IEnumerable<dsdAdhocReportDetails.DictionaryTableFieldRow> fields = (from adhocCol in _rptDetails.AdhocReportColumn
                    join dicTblField in _rptDetails.DictionaryTableField on adhocCol.FieldName equals dicTblField.FieldName
                    select new
                    {
                        adhocCol,
                        dicTblField
                    }).Where(a => a.adhocCol.LogicalTableName == a.dicTblField.DictionaryTableRow.LogicalTableName && a.adhocCol.FieldName == fName)
                .Select(a => a.dicTblField);

            // An empty sequence gives an empty label rather than an exception.
            result = fields.FirstOrDefault() != null ? fields.FirstOrDefault().Title : "";

            return result;
        }


        /// <summary>
        /// Creates the input control for one placeholder and places it in the given grid cell. The
        /// data type key selects it: integer, decimal, money and byte types get an integer-only
        /// numeric spinner, datetime a date picker, bit and boolean a check box, and anything else,
        /// including an empty type, a TextBox. Each control keeps Data in its Tag and is wired to
        /// the handler that writes into Data's slot.
        /// </summary>
        private FrameworkElement CreatePromptField(UserPromptData Data, int GridRow, int GridColumn)
        {
            FrameworkElement element = null;

            //generate the proper input field based on the SQL data type
            switch (Data.DataType)
            {
                // The keys cover both dictionary type names such as "bigint" and lower-case .NET
                // type names such as "int32" that come from constant operands.
                case "bigint":
                case "int":
                case "smallint":
                case "int64":
                case "int32":
                case "tinyint":
                case "decimal":
                case "money":
                case "byte":
                    // Value is cleared before ValueChanged is wired, so the placeholder stays in
                    // the tree and validation fails until the user picks a number.
                    element = new RadNumericUpDown();
                    element.SetCurrentValue(Grid.RowProperty, GridRow);
                    element.SetCurrentValue(Grid.ColumnProperty, GridColumn);
                    element.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    ((RadNumericUpDown)element).IsInteger = true;
                    ((RadNumericUpDown)element).Value = null;
                    // Fixed sizes keep the controls left-aligned and compact in the grid cell.
                    element.Width = 75;
                    element.Height = 24;
                    element.Margin = new Thickness(5, 2, 2, 2);
                    ((RadNumericUpDown)element).ValueChanged += new EventHandler<RadRangeBaseValueChangedEventArgs>(OperandValue_ValueChanged);
                    // The handler reads this Tag, so it must be set before the control can raise
                    // any event.
                    element.Tag = Data;
                    break;

                case "datetime":
                    // SelectedDate is cleared before SelectionChanged is wired, so the placeholder
                    // stays until a date is chosen.
                    element = new RadDatePicker();
                    element.SetCurrentValue(Grid.RowProperty, GridRow);
                    element.SetCurrentValue(Grid.ColumnProperty, GridColumn);
                    element.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    ((RadDatePicker)element).SelectedDate = null;
                    element.Width = 100;
                    element.Height = 24;
                    element.Margin = new Thickness(5, 2, 2, 2);
                    ((RadDatePicker)element).SelectionChanged += new SelectionChangedEventHandler(OperandValue_SelectionChanged);
                    element.Tag = Data;
                    break;

                case "bit":
                case "boolean":
                    // Checked and Unchecked share one handler, so both states write their value
                    // into the tree.
                    element = new CheckBox();
                    element.SetCurrentValue(Grid.RowProperty, GridRow);
                    element.SetCurrentValue(Grid.ColumnProperty, GridColumn);
                    element.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    ((CheckBox)element).Content = "Check for True / Uncheck for false";
                    element.Margin = new Thickness(5, 2, 2, 2);
                    ((CheckBox)element).Checked += new RoutedEventHandler(OperandValue_Checked);
                    ((CheckBox)element).Unchecked += new RoutedEventHandler(OperandValue_Checked);
                    ((CheckBox)element).IsChecked = false;
                    // Tag is set before the direct call below, which reads it.
                    element.Tag = Data;
                    // A check box starts unchecked and raises no event, so the handler is called
                    // by hand to write false into the tree at once. A boolean prompt therefore
                    // never blocks validation.
                    OperandValue_Checked(element, null);
                    
                    break;

                default:
                    // The TextBox waits for focus to leave before converting and writing its
                    // value, so partial typing does not change the tree.
                    element = new TextBox();
                    // A local style sets character casing to Normal so the typed text keeps its
                    // case.
                    Style s = new Style(typeof(TextBox));
                    s.Setters.Add(new Setter(TextBox.CharacterCasingProperty, "Normal"));
                    ((TextBox)element).Style = s;
                    element.SetCurrentValue(Grid.RowProperty, GridRow);
                    element.SetCurrentValue(Grid.ColumnProperty, GridColumn);
                    element.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    element.Width = 175;
                    element.Height = 24;
                    element.Margin = new Thickness(5, 2, 2, 2);
                    ((TextBox)element).LostFocus += new RoutedEventHandler(OperandValue_LostFocus);
                    ((TextBox)element).Text = "";
                    // The handler below reads the Tag, so it is set first.
                    element.Tag = Data;
                    // Calling the handler with empty text puts the original operand back into the
                    // slot and clears any error, so the new field starts in the unanswered state.
                    OperandValue_LostFocus(element, null);
                    break;
            }

            return element;
        }

        /// <summary>
        /// Writes the check box's state into the slot named by the Tag's indicator. A checked or
        /// unchecked box stores true or false as a constant, and a null state puts the original
        /// placeholder back. An indicator that does not match the parent's kind changes nothing.
        /// </summary>
        private void OperandValue_Checked(object sender, RoutedEventArgs e)
        {
            //we need the parent that owns this operand so we can update it's value - it could be the left or right operand, just get the parent's name
            UserPromptData Data = (UserPromptData)((CheckBox)sender).Tag;
            // IsChecked is null only for a three-state box in its indeterminate state, which is
            // treated as a cleared answer.
            if (((CheckBox)sender).IsChecked != null)
            {
                // A new constant is created for each change, replacing whatever the slot held
                // before.
                OperandValue Op = new OperandValue(((CheckBox)sender).IsChecked.Value);
                // The parent's type decides which slot names apply. For a binary node the
                // RightOperand case replaces the whole right side, even when it was a nested
                // function.
                if (Data.Parent is BinaryOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((BinaryOperator)Data.Parent).LeftOperand = Op;
                            break;

                        case "RightOperand":
                            ((BinaryOperator)Data.Parent).RightOperand = Op;
                            break;
                    }
                }
                else if (Data.Parent is FunctionOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((FunctionOperator)Data.Parent).Operands[0] = Op;
                            break;

                        case "RightOperand":
                            ((FunctionOperator)Data.Parent).Operands[1] = Op;
                            break;
                    }
                }
                else if (Data.Parent is BetweenOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "TestExpression":
                            ((BetweenOperator)Data.Parent).TestExpression = Op;
                            break;

                        case "BeginExpression":
                            ((BetweenOperator)Data.Parent).BeginExpression = Op;
                            break;

                        case "EndExpression":
                            ((BetweenOperator)Data.Parent).EndExpression = Op;
                            break;
                    }
                }
                else if (Data.Parent is InOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((InOperator)Data.Parent).LeftOperand = Op;
                            break;

                        // Any indicator other than "LeftOperand" on an In node is a list index, so
                        // "2" replaces Operands[2].
                        default:
                            ((InOperator)Data.Parent).Operands[Convert.ToInt32(Data.Indicator)] = Op;
                            break;
                    }
                }
            }
            else
            {
                //the user has cleared the value, so we need to set it's parent operand back to it's original operand
                if (Data.Parent is BinaryOperator)
                {
                    // This branch puts the recorded original operand back, which brings the
                    // placeholder back so ClosePart refuses until a value is given again.
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((BinaryOperator)Data.Parent).LeftOperand = Data.OriginalOperand;
                            break;

                        case "RightOperand":
                            ((BinaryOperator)Data.Parent).RightOperand = Data.OriginalOperand;
                            break;
                    }
                }
                else if (Data.Parent is FunctionOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((FunctionOperator)Data.Parent).Operands[0] = Data.OriginalOperand;
                            break;

                        case "RightOperand":
                            ((FunctionOperator)Data.Parent).Operands[1] = Data.OriginalOperand;
                            break;
                    }
                }
                else if (Data.Parent is BetweenOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "TestExpression":
                            ((BetweenOperator)Data.Parent).TestExpression = Data.OriginalOperand;
                            break;

                        case "BeginExpression":
                            ((BetweenOperator)Data.Parent).BeginExpression = Data.OriginalOperand;
                            break;

                        case "EndExpression":
                            ((BetweenOperator)Data.Parent).EndExpression = Data.OriginalOperand;
                            break;
                    }
                }
                else if (Data.Parent is InOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((InOperator)Data.Parent).LeftOperand = Data.OriginalOperand;
                            break;

                        default:
                            ((InOperator)Data.Parent).Operands[Convert.ToInt32(Data.Indicator)] = Data.OriginalOperand;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the spinner's number into the slot named by the Tag, using the same slot rules as
        /// the check box handler. A null value puts the original operand back.
        /// </summary>
        private void OperandValue_ValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            //we need the parent that owns this operand so we can update it's value - it could be the left or right operand, just get the parent's name
            UserPromptData Data = (UserPromptData)((RadNumericUpDown)sender).Tag;
            if (((RadNumericUpDown)sender).Value != null)
            {
                // The spinner's value is cast to int, so the constant stored in the tree is an
                // Int32 whatever the field's declared type.
                OperandValue Op = new OperandValue((int)((RadNumericUpDown)sender).Value.Value);
                if (Data.Parent is BinaryOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((BinaryOperator)Data.Parent).LeftOperand = Op;
                            break;

                        case "RightOperand":
                            ((BinaryOperator)Data.Parent).RightOperand = Op;
                            break;
                    }
                }
                else if (Data.Parent is FunctionOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((FunctionOperator)Data.Parent).Operands[0] = Op;
                            break;

                        case "RightOperand":
                            ((FunctionOperator)Data.Parent).Operands[1] = Op;
                            break;
                    }
                }
                else if (Data.Parent is BetweenOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "TestExpression":
                            ((BetweenOperator)Data.Parent).TestExpression = Op;
                            break;

                        case "BeginExpression":
                            ((BetweenOperator)Data.Parent).BeginExpression = Op;
                            break;

                        case "EndExpression":
                            ((BetweenOperator)Data.Parent).EndExpression = Op;
                            break;
                    }
                }
                else if (Data.Parent is InOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((InOperator)Data.Parent).LeftOperand = Op;
                            break;

                        default:
                            ((InOperator)Data.Parent).Operands[Convert.ToInt32(Data.Indicator)] = Op;
                            break;
                    }
                }
            }
            else
            {
                //the user has cleared the value, so we need to set it's parent operand back to it's original operand
                if (Data.Parent is BinaryOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((BinaryOperator)Data.Parent).LeftOperand = Data.OriginalOperand;
                            break;

                        case "RightOperand":
                            ((BinaryOperator)Data.Parent).RightOperand = Data.OriginalOperand;
                            break;
                    }
                }
                else if (Data.Parent is FunctionOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((FunctionOperator)Data.Parent).Operands[0] = Data.OriginalOperand;
                            break;

                        case "RightOperand":
                            ((FunctionOperator)Data.Parent).Operands[1] = Data.OriginalOperand;
                            break;
                    }
                }
                else if (Data.Parent is BetweenOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "TestExpression":
                            ((BetweenOperator)Data.Parent).TestExpression = Data.OriginalOperand;
                            break;

                        case "BeginExpression":
                            ((BetweenOperator)Data.Parent).BeginExpression = Data.OriginalOperand;
                            break;

                        case "EndExpression":
                            ((BetweenOperator)Data.Parent).EndExpression = Data.OriginalOperand;
                            break;
                    }
                }
                else if (Data.Parent is InOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((InOperator)Data.Parent).LeftOperand = Data.OriginalOperand;
                            break;

                        default:
                            ((InOperator)Data.Parent).Operands[Convert.ToInt32(Data.Indicator)] = Data.OriginalOperand;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the chosen date into the slot named by the Tag as a DateTime constant; clearing
        /// the date puts the original placeholder back. The slot rules match the other handlers.
        /// </summary>
        private void OperandValue_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //we need the parent that owns this operand so we can update it's value - it could be the left or right operand, just get the parent's name
            UserPromptData Data = (UserPromptData)((RadDatePicker)sender).Tag;
            if (((RadDatePicker)sender).SelectedDate != null)
            {
                // The full DateTime from the picker is stored as is.
                OperandValue Op = new OperandValue(((RadDatePicker)sender).SelectedDate.Value);
                if (Data.Parent is BinaryOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((BinaryOperator)Data.Parent).LeftOperand = Op;
                            break;

                        case "RightOperand":
                            ((BinaryOperator)Data.Parent).RightOperand = Op;
                            break;
                    }
                }
                else if (Data.Parent is FunctionOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((FunctionOperator)Data.Parent).Operands[0] = Op;
                            break;

                        case "RightOperand":
                            ((FunctionOperator)Data.Parent).Operands[1] = Op;
                            break;
                    }
                }
                else if (Data.Parent is BetweenOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "TestExpression":
                            ((BetweenOperator)Data.Parent).TestExpression = Op;
                            break;

                        case "BeginExpression":
                            ((BetweenOperator)Data.Parent).BeginExpression = Op;
                            break;

                        case "EndExpression":
                            ((BetweenOperator)Data.Parent).EndExpression = Op;
                            break;
                    }
                }
                else if (Data.Parent is InOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((InOperator)Data.Parent).LeftOperand = Op;
                            break;

                        default:
                            ((InOperator)Data.Parent).Operands[Convert.ToInt32(Data.Indicator)] = Op;
                            break;
                    }
                }
            }
            else
            {
                //the user has cleared the value, so we need to set it's parent operand back to it's original operand
                if (Data.Parent is BinaryOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((BinaryOperator)Data.Parent).LeftOperand = Data.OriginalOperand;
                            break;

                        case "RightOperand":
                            ((BinaryOperator)Data.Parent).RightOperand = Data.OriginalOperand;
                            break;
                    }
                }
                else if (Data.Parent is FunctionOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((FunctionOperator)Data.Parent).Operands[0] = Data.OriginalOperand;
                            break;

                        case "RightOperand":
                            ((FunctionOperator)Data.Parent).Operands[1] = Data.OriginalOperand;
                            break;
                    }
                }
                else if (Data.Parent is BetweenOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "TestExpression":
                            ((BetweenOperator)Data.Parent).TestExpression = Data.OriginalOperand;
                            break;

                        case "BeginExpression":
                            ((BetweenOperator)Data.Parent).BeginExpression = Data.OriginalOperand;
                            break;

                        case "EndExpression":
                            ((BetweenOperator)Data.Parent).EndExpression = Data.OriginalOperand;
                            break;
                    }
                }
                else if (Data.Parent is InOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((InOperator)Data.Parent).LeftOperand = Data.OriginalOperand;
                            break;

                        default:
                            ((InOperator)Data.Parent).Operands[Convert.ToInt32(Data.Indicator)] = Data.OriginalOperand;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Converts the TextBox text on losing focus and writes it into the slot named by the Tag.
        /// Empty text puts the original operand back. Text that fails its integer conversion marks
        /// the box invalid and leaves the tree unchanged. For a right-hand nested function the
        /// typed value is placed inside a rebuilt function rather than replacing the whole operand.
        /// </summary>
        private void OperandValue_LostFocus(object sender, RoutedEventArgs e)
        {
            //we need the parent that owns this operand so we can update it's value - it could be the left or right operand, just get the parent's name
            UserPromptData Data = (UserPromptData)((TextBox)sender).Tag;
            // The text is read before ClearTextBoxError, which removes and restores the binding on
            // Text.
            String txt = ((TextBox)sender).Text;
            // Any earlier error is cleared on every call, so only the current text can mark the
            // box invalid.
            ClearTextBoxError((TextBox)sender);

            if (!String.IsNullOrEmpty(txt))
            {
                //cast the value to the appropriate data type
                OperandValue Op;

                // Only "bigint" and "int" are converted; every other type key stores the raw text
                // as a string constant.
                switch (Data.DataType.ToLower())
                {
                    case "bigint":
                        try
                        {
                            // Convert throws for text that is not a whole number, or for one
                            // outside the Int64 range; the catch turns either into a field error.
                            Op = new OperandValue(Convert.ToInt64(txt));
                        }
                        catch
                        {
                            // Returning here skips the assignment, so the slot keeps whatever it
                            // held before this edit.
                            SetTextBoxError((TextBox)sender, "The supplied value is not an Integer. Please provide an Integer value.");
                            return;
                        }
                        break;
                    case "int":
                        try
                        {
                            Op = new OperandValue(Convert.ToInt32(txt));
                        }
                        catch
                        {
                            SetTextBoxError((TextBox)sender, "The supplied value is not an Integer. Please provide an Integer value.");
                            return;
                        }
                        break;
                    default:
                        // Dates, booleans and any other types reaching a TextBox are passed
                        // through as text.
                        Op = new OperandValue(txt);
                        break;
                }
 
                if (Data.Parent is BinaryOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((BinaryOperator)Data.Parent).LeftOperand = Op;
                            break;

                        case "RightOperand":
                            // The right side is tested in its current form. After a first edit it
                            // is the rebuilt function, so later edits take this branch again.
                            if (((BinaryOperator)Data.Parent).RightOperand is FunctionOperator)
                            {
                                // A function is built with the original operand's operator type
                                // and operands. The first operand whose text shows the placeholder
                                // is then set to the typed value, and the result replaces the
                                // right side.
                                FunctionOperator fop = new FunctionOperator(((FunctionOperator)Data.OriginalOperand).OperatorType, ((FunctionOperator)Data.OriginalOperand).Operands);
                                for (int i = 0; i < fop.Operands.Count(); i++)
                                {
                                    CriteriaOperator cop = fop.Operands[i];
                                    // If no operand contains the placeholder, the loop ends
                                    // without assigning, and the right side is left as it was.
                                    if (cop.ToString().Contains("__PROMPTUSER__"))
                                    {
                                        fop.Operands[i] = Op;
                                        ((BinaryOperator)Data.Parent).RightOperand = fop;
                                        break;
                                    }
                                }
                            }
                            else
                                ((BinaryOperator)Data.Parent).RightOperand = Op;
                            break;
                    }
                }
                else if (Data.Parent is FunctionOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((FunctionOperator)Data.Parent).Operands[0] = Op;
                            break;

                        case "RightOperand":
                            // The same rebuild is done for a function nested as operand 1 of a
                            // Contains, StartsWith or EndsWith node.
                            if (((FunctionOperator)Data.Parent).Operands[1] is FunctionOperator)
                            {
                                FunctionOperator fop = new FunctionOperator(((FunctionOperator)Data.OriginalOperand).OperatorType, ((FunctionOperator)Data.OriginalOperand).Operands);
                                for (int i = 0; i < fop.Operands.Count(); i++)
                                {
                                    CriteriaOperator cop = fop.Operands[i];
                                    if (cop.ToString().Contains("__PROMPTUSER__"))
                                    {
                                        fop.Operands[i] = Op;
                                        ((FunctionOperator)Data.Parent).Operands[1] = fop;
                                        break;
                                    }
                                }
                            }
                            else
                                ((FunctionOperator)Data.Parent).Operands[1] = Op;
                            break;
                    }
                }
                else if (Data.Parent is BetweenOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "TestExpression":
                            ((BetweenOperator)Data.Parent).TestExpression = Op;
                            break;

                        case "BeginExpression":
                            ((BetweenOperator)Data.Parent).BeginExpression = Op;
                            break;

                        case "EndExpression":
                            ((BetweenOperator)Data.Parent).EndExpression = Op;
                            break;
                    }
                }
                else if (Data.Parent is InOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((InOperator)Data.Parent).LeftOperand = Op;
                            break;

                        // For an In node the index string selects the list entry to replace.
                        default:
                            ((InOperator)Data.Parent).Operands[Convert.ToInt32(Data.Indicator)] = Op;
                            break;
                    }
                }
            }
            else
            {
                //the user has cleared the value, so we need to set it's parent operand back to it's original operand
                if (Data.Parent is BinaryOperator)
                {
                    // Clearing the text puts the recorded original operand back; for a nested
                    // function that is the whole original function.
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((BinaryOperator)Data.Parent).LeftOperand = Data.OriginalOperand;
                            break;

                        case "RightOperand":
                            ((BinaryOperator)Data.Parent).RightOperand = Data.OriginalOperand;
                            break;
                    }
                }
                else if (Data.Parent is FunctionOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((FunctionOperator)Data.Parent).Operands[0] = Data.OriginalOperand;
                            break;

                        case "RightOperand":
                            ((FunctionOperator)Data.Parent).Operands[1] = Data.OriginalOperand;
                            break;
                    }
                }
                else if (Data.Parent is BetweenOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "TestExpression":
                            ((BetweenOperator)Data.Parent).TestExpression = Data.OriginalOperand;
                            break;

                        case "BeginExpression":
                            ((BetweenOperator)Data.Parent).BeginExpression = Data.OriginalOperand;
                            break;

                        case "EndExpression":
                            ((BetweenOperator)Data.Parent).EndExpression = Data.OriginalOperand;
                            break;
                    }
                }
                else if (Data.Parent is InOperator)
                {
                    switch (Data.Indicator)
                    {
                        case "LeftOperand":
                            ((InOperator)Data.Parent).LeftOperand = Data.OriginalOperand;
                            break;

                        default:
                            ((InOperator)Data.Parent).Operands[Convert.ToInt32(Data.Indicator)] = Data.OriginalOperand;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the column-1 wording for a function prompt, for example "Contains" or "Does Not
        /// Start With". Any other function type is shown as "Is " or "Is Not " followed by its enum
        /// name.
        /// </summary>
        private Label CreateOperatorLabel(FunctionOperatorType OperatorType, Boolean IsNegated, int GridRow, int GridColumn)
        {
            Label l;
            switch (OperatorType)
            {
                case FunctionOperatorType.Contains:
                    if (IsNegated)
                        l = CreateLabel("Does Not Contain", GridRow, GridColumn);
                    else
                        l = CreateLabel("Contains", GridRow, GridColumn);
                    break;
                case FunctionOperatorType.StartsWith:
                    if (IsNegated)
                        l = CreateLabel("Does Not Start With", GridRow, GridColumn);
                    else
                        l = CreateLabel("Starts With", GridRow, GridColumn);
                    break;
                case FunctionOperatorType.EndsWith:
                    if (IsNegated)
                        l = CreateLabel("Does Not End With", GridRow, GridColumn);
                    else
                        l = CreateLabel("Ends With", GridRow, GridColumn);
                    break;
                // Falls back on the enum name, so Upper would read "Is Upper" or "Is Not Upper".
                default:
                    if (IsNegated)
                        l = CreateLabel("Is Not " + OperatorType.ToString(), GridRow, GridColumn);
                    else
                        l = CreateLabel("Is " + OperatorType.ToString(), GridRow, GridColumn);
                    break;
            }

            return l;

        }

        /// <summary>
        /// Returns the column-1 wording for a binary comparison from its operator type and
        /// negation. Types without an entry, such as the arithmetic and bitwise ones, read as "Is "
        /// or "Is Not " plus the enum name, for example "Is BitwiseAnd".
        /// </summary>
        private Label CreateOperatorLabel(BinaryOperatorType OperatorType, Boolean IsNegated, int GridRow, int GridColumn)
        {
            /*
            Equal, NotEqual, Greater, Less, GreaterOrEqual, LessOrEqual, Like, BitwiseAnd, BitwiseOr, BitwiseXor, Divide, Minus, Modulo, Multiply, Plus
            */
            Label l;
            switch (OperatorType)
            {
                case BinaryOperatorType.Equal:
                    if (IsNegated)
                        l = CreateLabel("Does Not Equal", GridRow, GridColumn);
                    else
                        l = CreateLabel("Equals", GridRow, GridColumn);
                    break;
                case BinaryOperatorType.Greater:
                    if (IsNegated)
                        l = CreateLabel("Is Not Greater Than", GridRow, GridColumn);
                    else
                        l = CreateLabel("Is Greater Than", GridRow, GridColumn);
                    break;
                case BinaryOperatorType.GreaterOrEqual:
                    if (IsNegated)
                        l = CreateLabel("Is Not Greater Than or Equal To", GridRow, GridColumn);
                    else
                        l = CreateLabel("Is Greater Than or Equal To", GridRow, GridColumn);
                    break;
                case BinaryOperatorType.Less:
                    if (IsNegated)
                        l = CreateLabel("Is Not Less Than", GridRow, GridColumn);
                    else
                        l = CreateLabel("Is Less Than", GridRow, GridColumn);
                    break;
                case BinaryOperatorType.LessOrEqual:
                    if (IsNegated)
                        l = CreateLabel("Is Not Less Than or Equal To", GridRow, GridColumn);
                    else
                        l = CreateLabel("Is Less Than or Equal To", GridRow, GridColumn);
                    break;
                case BinaryOperatorType.Like:
                    if (IsNegated)
                        l = CreateLabel("Is Not Like", GridRow, GridColumn);
                    else
                        l = CreateLabel("Is Like", GridRow, GridColumn);
                    break;
                // NotEqual has its meaning flipped under negation, so Not(a <> b) reads "Equals".
                case BinaryOperatorType.NotEqual:
                    if (IsNegated)
                        l = CreateLabel("Equals", GridRow, GridColumn);
                    else
                        l = CreateLabel("Does Not Equal", GridRow, GridColumn);
                    break;
                // Like never reaches here, since it has its own case above.
                default:
                    if (IsNegated)
                        l = CreateLabel("Is Not " + OperatorType.ToString(), GridRow, GridColumn);
                    else
                        l = CreateLabel("Is " + OperatorType.ToString(), GridRow, GridColumn);
                    break;
            }

            return l;

        }

        /// <summary>
        /// Creates a label placed in the given grid cell and centred vertically. DateTime values
        /// are shown as month/day/year, and any other value is shown through ToString.
        /// </summary>
        private Label CreateLabel(object Value, int GridRow, int GridColumn)
        {
            Label lbl = new Label();
            lbl.SetCurrentValue(Grid.RowProperty, GridRow);
            lbl.SetCurrentValue(Grid.ColumnProperty, GridColumn);
            lbl.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            if (Value is DateTime)
            {
                DateTime val = (DateTime)Value;
                // In a custom format, "/" becomes the current culture's date separator, so the
                // output can differ by culture.
                lbl.Content = val.ToString("MM/dd/yyyy");
            }
            else
            {
                lbl.Content = Value.ToString();
            }

            return lbl;
        }


        /// <summary>
        /// Shows a validation error on a TextBox that has no real binding. If Text is not bound, it
        /// binds Text to a property that always throws, with the current text as fallback, and then
        /// marks that binding invalid with the message. This lets the standard WPF error template
        /// and Validation.Errors show a message raised from code.
        /// </summary>
        public static void SetTextBoxError(TextBox TextBox, string ErrorString)
        {
            DependencyProperty textProperty = System.Windows.Controls.TextBox.TextProperty;
            BindingExpression be;

            // An existing binding is reused, so calling this twice does not stack bindings.
            if (!System.Windows.Data.BindingOperations.IsDataBound(TextBox, textProperty))
            {
                // A binding needs a source. Only a TextBox without a data context is given the
                // dummy one, which ClearTextBoxError later removes.
                if (TextBox.DataContext == null)
                {
                    TextBox.DataContext = new EmptyDataContext();
                }

                // The fallback keeps the shown text when the source property cannot be read, so
                // the entered value stays visible while marked invalid.
                Binding binding = new Binding("CodeBehind") { FallbackValue = TextBox.Text, ValidatesOnExceptions = true };
                System.Windows.Data.BindingOperations.SetBinding(TextBox, textProperty, binding);
            }

            be = TextBox.GetBindingExpression(TextBox.TextProperty);
            // ValidationError needs a rule object and the binding expression; the rule itself is
            // never run here.
            ValidationError error = new ValidationError(new EmptyValidationRule(), be, ErrorString, new Exception(ErrorString));
            Validation.MarkInvalid(be, error);
        }

        /// <summary>
        /// Undoes SetTextBoxError: if Text is bound, it clears the error, removes the binding and
        /// keeps the typed text. A TextBox without a binding is left alone.
        /// </summary>
        public static void ClearTextBoxError(TextBox TextBox)
        {
            DependencyProperty textProperty = System.Windows.Controls.TextBox.TextProperty;

            if (System.Windows.Data.BindingOperations.IsDataBound(TextBox, textProperty))
            {
                // The text is saved first because clearing the binding resets Text to its default
                // value.
                string Value = TextBox.Text;
                Validation.ClearInvalid(TextBox.GetBindingExpression(TextBox.TextProperty));
                System.Windows.Data.BindingOperations.ClearBinding(TextBox, textProperty);
                // Writing the saved text back as a local value keeps what the user typed once the
                // binding is gone.
                TextBox.Text = Value;

                // Only the dummy context added by SetTextBoxError is removed, so a real data
                // context is kept.
                if (TextBox.DataContext is EmptyDataContext)
                {
                    TextBox.DataContext = null;
                }
            }
        }


        /// <summary>
        /// Dummy binding source for SetTextBoxError. Its only property throws on every read and
        /// write, so the binding can never move a value between the TextBox and this object.
        /// </summary>
        private sealed class EmptyDataContext : INotifyPropertyChanged
        {
            #region INotifyPropertyChanged Members

            public event PropertyChangedEventHandler PropertyChanged
            {
                // Subscribing throws NotSupportedException and removing does nothing; the object
                // never raises change notifications.
                add { throw new NotSupportedException(); }
                remove { }
            }

            public object CodeBehind
            {
                // Both accessors throw FormatException. Reads fall back to the binding's
                // FallbackValue, and ValidatesOnExceptions lets a write failure show as a
                // validation error.
                get { throw new FormatException(); }
                set { throw new FormatException(); }
            }
            #endregion
        }

        /// <summary>
        /// Rule object required by the ValidationError constructor in SetTextBoxError. It rejects
        /// every value with an empty message.
        /// </summary>
        private sealed class EmptyValidationRule : ValidationRule
        {
            #region Method Overrides

            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                // Always returns an invalid result, whatever value is given.
                return new ValidationResult(false, string.Empty);
            }
            #endregion
        }
        
        #region Window Events / Methods

        /// <summary>
        /// Accepts the dialog only when every placeholder in the tree has been filled. Otherwise it
        /// shows a message, keeps the window open and returns false. On success it writes the
        /// serialized tree and its text form into the filter row, closes the window with a true
        /// result and sets the wait cursor.
        /// </summary>
        public Boolean ClosePart()
        {
            // The check runs on the tree itself, which holds every value the handlers have written
            // so far.
            if (!ValidateOperatorPrompts(_op))
            {
                MessageBox.Show("Not all values were provided. Please provide values for all fields.", "Missing Data",
                                MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            //place the adjusted filter operator in the xml filter field to return in the command 
            MemoryStream ms = new MemoryStream();
            // The serializer is built for the base CriteriaOperator type, matching the one used to
            // read the filter on load.
            System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(CriteriaOperator));
            // The reader is created over the same MemoryStream before serializing, so it can read
            // the XML back after the rewind.
            StreamReader sr = new StreamReader(ms);
            // Serialize writes straight into the stream, leaving the position at the end of the
            // XML.
            x.Serialize(ms, _op);
            ms.Flush();
            ms.Position = 0;
            // The rewind above lets the reader return the whole XML document, which replaces the
            // filter's stored XML.
            _filterRow.FilterData = sr.ReadToEnd();
            // The criteria text is kept alongside the XML as a readable form of the filter.
            _filterRow.DisplayFilterData = _op.ToString();
            ms.Close();

            // A true DialogResult ends a window shown with ShowDialog and tells the caller to use
            // the updated filter row.
            this.DialogResult = true;
            this.Close();

            //show the busy cursor while the report runs
            Mouse.OverrideCursor = Cursors.Wait;
            // The wait cursor set just before this stays until cleared elsewhere; the Loaded
            // handler clears it the next time this window loads.
            return true;
        }

        /// <summary>
        /// Closes a dialog with a false result. The filter row's XML is not rewritten, so values
        /// entered into the tree are not saved to the template.
        /// </summary>
        public void CancelPart()
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Validation failure inside ClosePart keeps the dialog open, so its result is not needed
        /// here.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            ClosePart();
        }

        /// <summary>
        /// Cancel always ends the dialog without checking the prompts.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CancelPart();
        }

        #endregion
    }
}
