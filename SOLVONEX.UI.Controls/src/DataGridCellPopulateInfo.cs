/*
 * Carries one cell of a copy from a source row item to a target row item: both column indices,
 * both items, the source cell's value as text, and whether this is the source's own cell. The
 * constructor fixes all of these. Only IsValueAccepted can be set afterwards; it starts false, so
 * code that receives the object can mark whether the value was taken.
 */
namespace SOLVONEX.UI.Controls
{
    /// <summary>
    /// 表格复制单元格到其他对象时单元格数据
    /// </summary>
    public class DataGridCellPopulateInfo
    {
        public DataGridCellPopulateInfo(int sourceIndex, object sourceItem, string sourceValue, int targetIndex, object targetItem, bool isSourceCell)
        {
            this.SourceIndex = sourceIndex;
            this.SourceItem = sourceItem;
            this.SourceValue = sourceValue;
            this.TargetIndex = targetIndex;
            this.TargetItem = targetItem;
            this.IsSourceCell = isSourceCell;
        }

        /// <summary>
        /// 是否为源对象的复制单元格
        /// </summary>
        public bool IsSourceCell { get; private set; }

        /// <summary>
        /// 这次更改是否生效
        /// </summary>
        public bool IsValueAccepted { get; set; }

        /// <summary>
        /// 复制源对象单元格索引
        /// </summary>
        public int SourceIndex { get; private set; }

        /// <summary>
        /// 源对象数据
        /// </summary>
        public object SourceItem { get; private set; }

        /// <summary>
        /// 复制源对象单元格值
        /// </summary>
        public string SourceValue { get; private set; }

        /// <summary>
        /// 目标对象单元格索引
        /// </summary>
        public int TargetIndex { get; private set; }

        /// <summary>
        /// 目标对象数据
        /// </summary>
        public object TargetItem { get; private set; }
    }
}
