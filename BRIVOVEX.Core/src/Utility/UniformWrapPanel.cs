/*
 * Lays children out as a wrapping panel. With IsAutoUniform on, measure finds one cell size from
 * the largest child and stores it, and arrange places each child in that cell on a row-major grid,
 * so arrange relies on the measure before it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// A horizontal wrap panel for the portals' link tiles; with IsAutoUniform every child gets the
    /// size of the largest one, so the tiles line up in a grid.
    /// </summary>
    public class UniformWrapPanel : WrapPanel
    {
        private Size _cell;

        /// <summary>
        /// AffectsMeasure makes a change of the flag rerun MeasureOverride, which recomputes the
        /// cell.
        /// </summary>
        public static readonly DependencyProperty IsAutoUniformProperty =
            DependencyProperty.Register("IsAutoUniform", typeof(bool), typeof(UniformWrapPanel),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public bool IsAutoUniform
        {
            get { return (bool)GetValue(IsAutoUniformProperty); }
            set { SetValue(IsAutoUniformProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (!IsAutoUniform || Children.Count == 0)
                return base.MeasureOverride(constraint);

            // Starting at 1 keeps the cell above zero, so the column divisions below never divide
            // by zero.
            double width = 1;
            double height = 1;
            foreach (UIElement child in Children)
            {
                child.Measure(new Size(constraint.Width, double.PositiveInfinity));
                width = Math.Max(width, child.DesiredSize.Width);
                height = Math.Max(height, child.DesiredSize.Height);
            }
            _cell = new Size(width, height);
            // The number of whole cells that fit the width, at least one; an unbounded width puts
            // every child in one row. Example: width 250 and a cell 80 wide give 3 columns; 7
            // children then give 3 rows and a result 240 wide.
            int columns = Math.Max(1, double.IsInfinity(constraint.Width) ? Children.Count : (int)(constraint.Width / width));
            int rows = (Children.Count + columns - 1) / columns;
            return new Size(width * Math.Min(columns, Children.Count), height * rows);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (!IsAutoUniform || Children.Count == 0)
                return base.ArrangeOverride(finalSize);

            // Columns come again from the final width; child i goes to column i % columns and row
            // i / columns, so with 3 columns child 4 sits at column 1, row 1.
            int columns = Math.Max(1, (int)(finalSize.Width / _cell.Width));
            for (int i = 0; i < Children.Count; i++)
                Children[i].Arrange(new Rect(new Point(i % columns * _cell.Width, i / columns * _cell.Height), _cell));
            return finalSize;
        }
    }
}
