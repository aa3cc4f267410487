/*
 * Draws divider lines and an optional outer frame on a Grid, but only along cell edges that some
 * child actually bounds. On the grid's first Loaded, each child's edges are marked per row and per
 * column. Neighbouring marked segments on a boundary are joined into one Line spanning several
 * cells, and the lines and frame are appended to the grid's Children, drawn above content and
 * ignored by hit testing. LineBrush, LineThickness and DrawBorderRect are read once at that point,
 * so setting them later changes nothing already drawn.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Xaml.Behaviors;

namespace SOLVONEX.UI.Controls
{
    public class GridShowLineBehavior : Behavior<Grid>
    {
        #region DependencyProperties
        #region DrawBorderRect

        public static readonly DependencyProperty DrawBorderRectProperty =
            DependencyProperty.Register("DrawBorderRect", typeof(bool), typeof(GridShowLineBehavior), new PropertyMetadata(true));

        public bool DrawBorderRect
        {
            get
            {
                return (bool)GetValue(DrawBorderRectProperty);
            }
            set
            {
                SetValue(DrawBorderRectProperty, value);
            }
        }
        #endregion

        #region LineBrush

        public static readonly DependencyProperty LineBrushProperty =
            DependencyProperty.Register("LineBrush", typeof(Brush), typeof(GridShowLineBehavior), new PropertyMetadata(Brushes.Black));

        public Brush LineBrush
        {
            get
            {
                return (Brush)GetValue(LineBrushProperty);
            }
            set
            {
                SetValue(LineBrushProperty, value);
            }
        }
        #endregion

        #region LineThickness

        public static readonly DependencyProperty LineThicknessProperty =
            DependencyProperty.Register("LineThickness", typeof(double), typeof(GridShowLineBehavior), new PropertyMetadata(1.0));

        public double LineThickness
        {
            get
            {
                return (double)GetValue(LineThicknessProperty);
            }
            set
            {
                SetValue(LineThicknessProperty, value);
            }
        }
        #endregion
        #endregion

        protected override void OnAttached()
        {
            // Drawing waits for Loaded so it sees the grid's definitions and children as they
            // stand once the grid is in the tree.
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first stops a later Loaded, such as after the grid is taken out of the
            // tree and put back, from adding a second set of lines. Children added afterwards get
            // no lines.
            AssociatedObject.Loaded -= AssociatedObject_Loaded;

            var rowCount = AssociatedObject.RowDefinitions.Count;

            // A grid without row definitions still has one implicit row, and the same holds for
            // columns, so 0 is counted as 1.
            if (rowCount == 0)
                rowCount = 1;

            var columnCount = AssociatedObject.ColumnDefinitions.Count;

            if (columnCount == 0)
                columnCount = 1;

            // we want 1 more than the actual row/column count of used row/column dividers
            var hasHorizLine = new bool[rowCount, columnCount + 1];
            // Index k of the second dimension is a boundary, with 0 as the leading edge.
            // hasHorizLine[row, k] marks vertical boundary k within one row and feeds the vertical
            // lines. hasVertLine[col, k] marks horizontal boundary k within one column and feeds
            // the horizontal lines.
            var hasVertLine = new bool[columnCount, rowCount + 1];

            var elements = new List<UIElement>();

            // Example: take a 2×2 grid with one child spanning both columns of row 0 and one child
            // in each cell of row 1. Horizontal boundary 1 is marked in both columns and becomes
            // one line over both. Vertical boundary 1 is marked only in row 1, so that divider is
            // drawn in row 1 alone.
            foreach (UIElement child in AssociatedObject.Children)
            {
                // Clamping keeps the indexes inside the arrays. With 3 rows, a child at row 5
                // counts as row 2, and one at row 2 with span 3 gets span 1.
                int childRow = Math.Min(Grid.GetRow(child), rowCount - 1);
                int rowSpan = Math.Min(Grid.GetRowSpan(child), rowCount - childRow);
                int childCol = Math.Min(Grid.GetColumn(child), columnCount - 1);
                int colSpan = Math.Min(Grid.GetColumnSpan(child), columnCount - childCol);

                // divides columns
                int firstVertCol = childCol;
                int lastVertCol = childCol + colSpan;

                // divides rows
                int firstHorizRow = childRow;
                int lastHorizRow = childRow + rowSpan;

                // Marks the left and right column dividers for each row the child covers, and
                // later only those segments get vertical lines. A child whose row or span reaches
                // past the defined rows or columns is clamped above, as the grid itself does.
                for (int row = firstHorizRow; row < lastHorizRow; row++)
                {
                    hasHorizLine[row, firstVertCol] = true;
                    hasHorizLine[row, lastVertCol] = true;
                }

                for (int col = firstVertCol; col < lastVertCol; col++)
                {
                    hasVertLine[col, firstHorizRow] = true;
                    hasVertLine[col, lastHorizRow] = true;
                }
            }

            // Only the interior boundaries 1 to rowCount - 1 are scanned; the outer edges get a
            // line only from the frame.
            for (int row = 1; row < rowCount; row++)
            {
                int startCol = -1;
                int endCol = columnCount;

                for (int col = 0; col < columnCount; col++)
                {
                    if (hasVertLine[col, row] && startCol == -1)
                        startCol = col;

                    if (startCol != -1)
                    {
                        if (!hasVertLine[col, row] || col == columnCount - 1)
                        {
                            // endCol is exclusive. When the scan ends at the last column, one is
                            // added so that column is covered too.
                            endCol = col;
                            if (col == columnCount - 1)
                                endCol++;

                            var line = GetLine();
                            // The line lies on the bottom edge of the row above the boundary. X2 =
                            // 1 with Stretch.Fill stretches it across the width of its columns.
                            line.VerticalAlignment = VerticalAlignment.Bottom;
                            line.X2 = 1;
                            line.Margin = new Thickness(-1, 0, 0, 0);
                            Grid.SetRow(line, row - 1);
                            Grid.SetColumn(line, startCol);

                            if (endCol - startCol > 0)
                                Grid.SetColumnSpan(line, endCol - startCol);

                            elements.Add(line);
                            startCol = -1;
                            endCol = columnCount;
                        }
                    }
                }
            }

            for (int col = 1; col < columnCount; col++)
            {
                int startRow = -1;
                int endRow = rowCount;

                for (int row = 0; row < rowCount; row++)
                {
                    if (hasHorizLine[row, col] && startRow == -1)
                        startRow = row;

                    if (startRow != -1)
                    {
                        if (!hasHorizLine[row, col] || row == rowCount - 1)
                        {
                            endRow = row;
                            if (row == rowCount - 1)
                                endRow++;

                            var line = GetLine();
                            // Mirrors the horizontal case: the line sits on the right edge of
                            // column col - 1 and stretches down its rows.
                            line.HorizontalAlignment = HorizontalAlignment.Right;
                            line.Y2 = 1;
                            line.Margin = new Thickness(0, -1, 0, 0);
                            Grid.SetRow(line, startRow);

                            if (endRow - startRow > 0)
                                Grid.SetRowSpan(line, endRow - startRow);

                            Grid.SetColumn(line, col - 1);
                            elements.Add(line);
                            startRow = -1;
                            endRow = rowCount;
                        }
                    }
                }
            }

            if (DrawBorderRect)
            {
                Rectangle rect = new Rectangle() { Fill = Brushes.Transparent, Stroke = LineBrush, StrokeThickness = LineThickness, Stretch = Stretch.Fill, IsHitTestVisible = false };
                Grid.SetRowSpan(rect, rowCount);
                Grid.SetColumnSpan(rect, columnCount);
                // ZIndex 100 matches the lines, which places the frame above children left at the
                // default ZIndex.
                rect.SetValue(Panel.ZIndexProperty, 100);
                elements.Add(rect);
            }

            foreach (var item in elements)
                AssociatedObject.Children.Add(item);
        }

        private Line GetLine()
        {
            var line = new Line();
            line.Stroke = LineBrush;
            line.StrokeThickness = LineThickness;
            line.IsHitTestVisible = false;
            line.Stretch = Stretch.Fill;
            line.StrokeEndLineCap = PenLineCap.Square;
            line.SetValue(Panel.ZIndexProperty, 100);
            return line;
        }
    }
}
