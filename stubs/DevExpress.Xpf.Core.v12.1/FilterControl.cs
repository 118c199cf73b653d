// Stand-in for DevExpress.Xpf.Core (DevExpress.Xpf.Editors.Filtering.FilterControl), written from
// this program's calls: LoopStepUI.xaml places it; DecisionStep, LoopStep, LoopStepShape,
// LoopStepUI and EditSearch set SourceControl (a DataView or a DataTable) and FilterCriteria, read
// ActualFilterCriteria and call ApplyFilter(), after which DecisionStep counts the rows left in the
// DataView and LoopStep reads DataView.RowFilter. This stand-in has no criteria editor: it shows
// the criteria as text, and ApplyFilter writes the criteria into the source's RowFilter.
using System;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpf.Editors.Filtering
{
    public class FilterControl : Control
    {
        public static readonly DependencyProperty SourceControlProperty =
            DependencyProperty.Register("SourceControl", typeof(object), typeof(FilterControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty FilterCriteriaProperty =
            DependencyProperty.Register("FilterCriteria", typeof(CriteriaOperator), typeof(FilterControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnFilterCriteriaChanged));

        private static readonly DependencyPropertyKey ActualFilterCriteriaPropertyKey =
            DependencyProperty.RegisterReadOnly("ActualFilterCriteria", typeof(CriteriaOperator), typeof(FilterControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ActualFilterCriteriaProperty = ActualFilterCriteriaPropertyKey.DependencyProperty;

        public FilterControl()
        {
        }

        /// <summary>The data the filter is for: a DataView, or a DataTable (its DefaultView is filtered).</summary>
        public object SourceControl
        {
            get { return GetValue(SourceControlProperty); }
            set { SetValue(SourceControlProperty, value); }
        }

        /// <summary>The applied criteria. Setting it also loads it into the control (ActualFilterCriteria).</summary>
        public CriteriaOperator FilterCriteria
        {
            get { return (CriteriaOperator)GetValue(FilterCriteriaProperty); }
            set { SetValue(FilterCriteriaProperty, value); }
        }

        /// <summary>The criteria as it stands in the control, applied or not.</summary>
        public CriteriaOperator ActualFilterCriteria
        {
            get { return (CriteriaOperator)GetValue(ActualFilterCriteriaProperty); }
        }

        private static void OnFilterCriteriaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetValue(ActualFilterCriteriaPropertyKey, e.NewValue);
        }

        /// <summary>
        /// Makes the criteria in the control the applied one and filters the source with it: a
        /// DataView gets it as RowFilter (no criteria clears the RowFilter), a DataTable through its
        /// DefaultView. With no source, or a source of another kind, only FilterCriteria changes.
        /// A criteria that has no RowFilter form throws NotSupportedException.
        /// </summary>
        public void ApplyFilter()
        {
            CriteriaOperator criteria = ActualFilterCriteria;
            FilterCriteria = criteria;

            DataView view = SourceControl as DataView;
            if (view == null && SourceControl is DataTable)
                view = ((DataTable)SourceControl).DefaultView;
            if (view == null)
                return;

            view.RowFilter = CriteriaToRowFilter.Convert(criteria);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            FormattedText text = MakeText();
            return new Size(Math.Min(text.Width + 8, constraint.Width), Math.Min(text.Height + 8, constraint.Height));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            drawingContext.DrawRectangle(Background ?? Brushes.Transparent, null, new Rect(RenderSize));
            drawingContext.DrawText(MakeText(), new Point(4, 4));
        }

        private FormattedText MakeText()
        {
            CriteriaOperator c = ActualFilterCriteria;
            string s = c == null ? "(no filter criteria)" : c.ToString();
            return new FormattedText(s, CultureInfo.CurrentUICulture, FlowDirection,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize > 0 ? FontSize : 12,
                Foreground ?? Brushes.Black);
        }
    }
}
