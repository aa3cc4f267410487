using System.Windows;

namespace SOLVONEX.UI.Controls
{
    /// <summary>
    /// 控件状态辅助关联属性
    /// </summary>
    public static class ControlState
    {
        /// <summary>
        /// 控件的状态
        /// </summary>
        public static readonly DependencyProperty StateProperty = 
            DependencyProperty.RegisterAttached("State",
                typeof(int),
                typeof(ControlState),
                new FrameworkPropertyMetadata(0, OnStateChanged));

        /// <summary>
        /// 获取控件的状态
        /// </summary>
        public static int GetState(DependencyObject obj) => (int)obj.GetValue(StateProperty);

        /// <summary>
        /// 设置控件的状态
        /// </summary>
        public static void SetState(DependencyObject obj, int state) => obj.SetValue(StateProperty, state);

        /// <summary>
        /// 按钮状态更改的回调方法
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        private static void OnStateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
        }
    }
}
