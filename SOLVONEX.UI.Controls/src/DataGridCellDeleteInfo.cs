/*
 * Pairs a column index with a row item to identify one cell whose data is to be deleted. Both
 * values are set by the constructor and stay writable afterwards.
 */
namespace SOLVONEX.UI.Controls
{
    /// <summary>
    /// 表格需要删除的对象数据
    /// </summary>
    public class DataGridCellDeleteInfo
    {
        public DataGridCellDeleteInfo(int column, object item)
        {
            this.Column = column;
            this.Item = item;
        }

        /// <summary>
        /// 复制源对象单元格索引
        /// </summary>
        public int Column { get; set; }

        /// <summary>
        /// 源对象数据
        /// </summary>
        public object Item { get; set; }
    }
}
