/*
 * Draws lines over a Grid by inferring cell borders from where its children sit, so the lines
 * follow merged cells rather than every row and column boundary. Setting ShowGridLines to true
 * hooks Loaded. On that single pass the handler records each child's edges in two boolean
 * matrices, turns runs of child edges on each interior boundary into Line shapes, optionally adds
 * an outer Rectangle, and appends them all to the grid's children. LineBrush, LineThickness and
 * DrawBorderRect are read only at that moment, so later changes do not restyle lines already
 * added.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SOLVONEX.UI.Controls
{
    /// <summary>
    /// Grid网格线。
    /// </summary>
    public static class GridShowLines
    {
        /// <summary>
        /// 是否绘制外边框
        /// </summary>
        public static readonly DependencyProperty DrawBorderRectProperty =
            DependencyProperty.RegisterAttached("DrawBorderRect", typeof(bool),
                typeof(GridShowLines),
                new PropertyMetadata(true));

        /// <summary>
        /// 网格线线条颜色
        /// </summary>
        public static readonly DependencyProperty LineBrushProperty =
            DependencyProperty.RegisterAttached("LineBrush",
                typeof(Brush),
                typeof(GridShowLines),
                new PropertyMetadata(Brushes.Black));

        /// <summary>
        /// 网格线线条厚度
        /// </summary>
        public static readonly DependencyProperty LineThicknessProperty =
            DependencyProperty.RegisterAttached("LineThickness",
                typeof(double),
                typeof(GridShowLines),
                new PropertyMetadata((double)1));

        /// <summary>
        /// 是否显示网格线
        /// </summary>
        public static readonly DependencyProperty ShowGridLinesProperty =
            DependencyProperty.RegisterAttached("ShowGridLines",
                typeof(bool),
                typeof(GridShowLines),
                new FrameworkPropertyMetadata(false,
                    new PropertyChangedCallback(OnShowGridLinesChanged)));

        /// <summary>
        /// 获取是否显示外边框
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool GetDrawBorderRect(Grid obj)
        {
            return (bool)obj.GetValue(GridShowLines.DrawBorderRectProperty);
        }

        /// <summary>
        /// 获取网格线的颜色
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Brush GetLineBrush(Grid obj)
        {
            return (Brush)obj.GetValue(GridShowLines.LineBrushProperty);
        }

        /// <summary>
        /// 获取网格线的厚度
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static double GetLineThickness(Grid obj)
        {
            return (double)obj.GetValue(GridShowLines.LineThicknessProperty);
        }

        /// <summary>
        /// 获取是否显示网格线
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool GetShowGridLines(Grid obj)
        {
            return (bool)obj.GetValue(GridShowLines.ShowGridLinesProperty);
        }

        /// <summary>
        /// 设置是否显示外边框
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetDrawBorderRect(Grid obj, bool value)
        {
            obj.SetValue(DrawBorderRectProperty, value);
        }

        /// <summary>
        /// 设置网格线的颜色
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetLineBrush(Grid obj, Brush value)
        {
            obj.SetValue(GridShowLines.LineBrushProperty, value);
        }

        /// <summary>
        /// 设置网格线的厚度
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetLineThickness(Grid obj, double value)
        {
            obj.SetValue(GridShowLines.LineThicknessProperty, value);
        }

        /// <summary>
        /// 设置是否显示网格线
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetShowGridLines(Grid obj, bool value)
        {
            obj.SetValue(GridShowLines.ShowGridLinesProperty, value);
        }

        /// <summary>
        /// 生成线条
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        private static Line GetLine(Grid grid)
        {
            // Every line uses the grid's brush and thickness and ignores hit testing, so clicks
            // reach the cells below. Z index 100 draws it above children that keep a lower Z
            // index.
            var retVal = new Line();
            retVal.Stroke = GetLineBrush(grid);
            retVal.StrokeThickness = GetLineThickness(grid);
            retVal.IsHitTestVisible = false;
            retVal.Stretch = System.Windows.Media.Stretch.Fill;
            retVal.StrokeEndLineCap = PenLineCap.Square;
            Panel.SetZIndex(retVal, 100);

            return retVal;
        }

        /// <summary>
        /// Grid加载完成后绘制线条
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            var grid = sender as Grid;
            // The handler unhooks itself at once, so the lines are added a single time and a later
            // reload of the grid does not add a second set.
            grid.Loaded -= Grid_Loaded;

            // A grid without definitions still has one implicit row or column, so a zero count is
            // treated as one. A grid with no definitions then gets no interior lines, only the
            // optional border.
            int rows = grid.RowDefinitions.Count;
            if (rows == 0)
            {
                rows = 1;
            }
            int columns = grid.ColumnDefinitions.Count;
            if (columns == 0)
            {
                columns = 1;
            }

            // Usage[r, c] is true when a child's left or right edge lies on vertical boundary c
            // within row r. It is one wider than the column count because boundaries run from 0 to
            // columns. UsageVertical[c, r] does the same for horizontal boundary r within column
            // c.
            bool[,] Usage = new bool[rows, columns + 1];
            bool[,] UsageVertical = new bool[columns, rows + 1];

            IList<UIElement> lineList = new List<UIElement>();
            // 表格子控件占位，Usage矩阵用表格子控件占了的位置标记出来，从而推断出哪里没有被占用
            foreach (UIElement child in grid.Children)
            {
                // Row and column are clamped to the last definition and span ends to the grid
                // size, so a child placed or spanning past the definitions still indexes inside
                // both matrices. For example, with 3 columns, column 2 with span 4 gives iEndCol
                // 3.
                var row = Math.Min(Grid.GetRow(child), rows - 1);
                var rowSpan = Grid.GetRowSpan(child);
                var col = Math.Min(Grid.GetColumn(child), columns - 1);
                var colSpan = Grid.GetColumnSpan(child);

                var iStartCol = col;
                var iEndCol = Math.Min(col + colSpan, columns);
                var iStartRow = row;
                var iEndRow = Math.Min(row + rowSpan, rows);
                // Only a child's two outer edges are marked, so boundaries crossed by a spanning
                // child stay false and no line is drawn through it.
                for (int i = iStartRow; i < iEndRow; i++)
                {
                    Usage[i, iStartCol] = true;
                    Usage[i, iEndCol] = true;
                }
                for (int i = iStartCol; i < iEndCol; i++)
                {
                    UsageVertical[i, iStartRow] = true;
                    UsageVertical[i, iEndRow] = true;
                }
            }

            // 横线的推断与绘制
            for (int iRow = 1; iRow < rows; iRow++)
            {
                // The loop walks interior horizontal boundaries 1 to rows - 1; the outer top and
                // bottom edges are left to the border rectangle. StartCol of -1 means no run is
                // open yet, and columns before the first child edge are skipped by the continue
                // below.
                int StartCol = -1;
                int EndCol = columns;
                for (int iCol = 0; iCol < columns; iCol++)
                {
                    if (UsageVertical[iCol, iRow] && StartCol == -1)
                    {
                        StartCol = iCol;
                    }

                    if (StartCol == -1)
                    {
                        continue;
                    }

                    // 这里的逻辑是线条要结束的几种情况
                    if (!UsageVertical[iCol, iRow] || iCol == columns - 1)
                    {
                        // A run closes at the first column with no edge, which is left out, or at
                        // the last column, which the increment includes. Example with 3 columns
                        // and edges true, false, true: column 1 closes a one-column line at column
                        // 0, then column 2 opens and closes a one-column line at column 2.
                        EndCol = iCol;
                        if (iCol == columns - 1)
                        {
                            EndCol++;
                        }

                        Line oLine = GetLine(grid);
                        // The line goes in the row above the boundary and hugs its bottom, so it
                        // lies on the shared edge. X2 = 1 with Stretch.Fill stretches it across
                        // the spanned width, and the -1 left margin shifts its start one unit
                        // left.
                        oLine.VerticalAlignment = VerticalAlignment.Bottom;
                        oLine.X2 = 1;
                        oLine.Margin = new System.Windows.Thickness(-1, 0, 0, 0);
                        Grid.SetRow(oLine, iRow - 1);
                        Grid.SetColumn(oLine, StartCol);
                        if (EndCol - StartCol > 0)
                        {
                            Grid.SetColumnSpan(oLine, EndCol - StartCol);
                        }

                        lineList.Add(oLine);

                        // Resetting lets a later edge on the same boundary start a new, separate
                        // segment.
                        StartCol = -1;
                        EndCol = columns;
                    }
                }
            }

            // 竖线的推断与绘制
            for (int iCol = 1; iCol < columns; iCol++)
            {
                // Vertical lines mirror the horizontal pass. Interior boundaries 1 to columns - 1
                // are scanned down the rows using Usage, and each run becomes a line in column
                // iCol - 1, aligned to its right edge, stretched down by Y2 = 1 and shifted one
                // unit up by its margin.
                int StartRow = -1;
                int EndRow = rows;
                for (int iRow = 0; iRow < rows; iRow++)
                {
                    if (Usage[iRow, iCol] && StartRow == -1)
                    {
                        StartRow = iRow;
                    }

                    if (StartRow == -1)
                    {
                        continue;
                    }

                    if (!Usage[iRow, iCol] || iRow == rows - 1)
                    {
                        EndRow = iRow;
                        if (iRow == rows - 1)
                        {
                            EndRow++;
                        }

                        Line oLine = GetLine(grid);
                        oLine.HorizontalAlignment = HorizontalAlignment.Right;
                        oLine.Y2 = 1;
                        oLine.Margin = new System.Windows.Thickness(0, -1, 0, 0);
                        Grid.SetRow(oLine, StartRow);
                        if (EndRow - StartRow > 0)
                        {
                            Grid.SetRowSpan(oLine, EndRow - StartRow);
                        }

                        Grid.SetColumn(oLine, iCol - 1);

                        lineList.Add(oLine);

                        StartRow = -1;
                        EndRow = rows;
                    }
                }
            }

            // 是否画外边框
            if (GetDrawBorderRect(grid))
            {
                // The border starts at the default row and column 0 and spans every row and
                // column. Its transparent fill and disabled hit testing make it only an outline,
                // and it takes the same Z index as the lines.
                var borderRect = new System.Windows.Shapes.Rectangle()
                {
                    Fill = Brushes.Transparent,
                    Stroke = GetLineBrush(grid),
                    StrokeThickness = GetLineThickness(grid),
                    Stretch = System.Windows.Media.Stretch.Fill,
                    IsHitTestVisible = false
                };


                Grid.SetRowSpan(borderRect, rows);
                Grid.SetColumnSpan(borderRect, columns);

                Panel.SetZIndex(borderRect, 100);

                lineList.Add(borderRect);
            }

            //绘制网格线
            foreach (var line in lineList)
            {
                // Lines are added only after all inference, so they are never counted in Usage
                // themselves; from here on they take part in the grid's layout like any other
                // child.
                grid.Children.Add(line);
            }
        }

        /// <summary>
        /// 显示网格线属性变化之后的操作
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        private static void OnShowGridLinesChanged(DependencyObject obj,
                   DependencyPropertyChangedEventArgs args)
        {
            // Only a change to true on a Grid has an effect: it hooks Loaded so drawing happens
            // when the grid loads. A change to false does nothing here.
            if (obj is Grid grid)
            {
                if ((bool)args.NewValue)
                {
                    grid.Loaded += new RoutedEventHandler(Grid_Loaded);
                }
            }
        }
    }
}
