/*
 * Shows a watermark adorner over ComboBox, TextBox and PasswordBox controls while they are
 * unfocused and blank. Setting Watermark hooks the control's focus and content-change events.
 * Every handler funnels into ShowOrRemoveIfRequired, which asks ShouldShowWatermark and then
 * either replaces the adorner with a fresh WatermarkAdorner or removes it from the control's
 * adorner layer. IsRequired has no change callback; its value is read each time the adorner is
 * rebuilt.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace SOLVONEX.UI.Controls
{
    /// <summary>
    /// 水印服务。检索、输入框的水印展示
    /// </summary>
    public static class WatermarkService
    {
        /// <summary>
        /// 是否为必填的
        /// </summary>
        public static readonly DependencyProperty IsRequiredProperty =
            DependencyProperty.RegisterAttached("IsRequired",
                typeof(bool),
                typeof(WatermarkService),
                new PropertyMetadata(false));

        /// <summary>
        /// 水印提示信息
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached("Watermark",
                typeof(object),
                typeof(WatermarkService),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnWatermarkChanged)));

        private static readonly Dictionary<object, ItemsControl> itemsControls =
            new Dictionary<object, ItemsControl>();

        /// <summary>
        /// 获取<see cref="IsRequiredProperty"/>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool GetIsRequired(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsRequiredProperty);
        }

        /// <summary>
        /// 获取<see cref="WatermarkProperty"/>
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static object GetWatermark(DependencyObject d)
        {
            return d.GetValue(WatermarkProperty);
        }

        /// <summary>
        /// 设置<see cref="IsRequiredProperty"/>
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetIsRequired(DependencyObject obj, bool value)
        {
            obj.SetValue(IsRequiredProperty, value);
        }

        /// <summary>
        /// 设置<see cref="WatermarkProperty"/>
        /// </summary>
        /// <param name="d"></param>
        /// <param name="value"></param>
        public static void SetWatermark(DependencyObject d, object value)
        {
            d.SetValue(WatermarkProperty, value);
        }

        /// <summary>
        /// 下拉框的值更改的时候触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowOrRemoveIfRequired(sender as Control);
        }

        /// <summary>
        /// 编辑框的文本输入的时候触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Combobox_TextInput(object sender, TextCompositionEventArgs e)
        {
            ShowOrRemoveIfRequired(sender as Control);
        }

        /// <summary>
        /// 水印改变后触发
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnWatermarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast throws InvalidCastException if the property is set on anything that is not
            // a Control. An unloaded control may have no adorner layer yet, so the first
            // evaluation waits for Loaded.
            Control control = (Control)d;
            if (!control.IsLoaded)
            {
                // Control_Loaded stays subscribed, so every later load of the control evaluates
                // the watermark again.
                control.Loaded += Control_Loaded;
            }
            else
            {
                ShowOrRemoveIfRequired(control);
            }

            //如果是下拉框
            if (d is ComboBox com)
            {
                //获取焦点
                com.GotKeyboardFocus += Control_GotKeyboardFocus;
                //失去焦点
                com.LostKeyboardFocus += Control_LostKeyboardFocus;
                //选择下拉项
                com.SelectionChanged += ComboBox_SelectionChanged;
                //编辑文本事件
                com.AddHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(TextBox_TextChanged));
                // Each control type stops after its own hooks. The ComboBox hooks include
                // TextBox.TextChanged added as a routed handler, so edits in an editable combo's
                // inner text box reach TextBox_TextChanged. Any other Control gets only the
                // initial evaluation.
                return;
            }

            //如果是文本框
            if (d is TextBox txb)
            {
                //获取焦点
                txb.GotKeyboardFocus += Control_GotKeyboardFocus;
                //失去焦点
                txb.LostKeyboardFocus += Control_LostKeyboardFocus;
                //编辑文本事件
                txb.TextChanged += TextBox_TextChanged;
                return;
            }

            //如果是密码框  
            if (d is PasswordBox pas)
            {
                //获取焦点
                pas.GotKeyboardFocus += Control_GotKeyboardFocus;
                //失去焦点
                pas.LostKeyboardFocus += Control_LostKeyboardFocus;
                //输入密码
                pas.PasswordChanged += PasswordBox_PasswordChanged;
                return;
            }
        }

        /// <summary>
        /// 输入密码的时候触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ShowOrRemoveIfRequired(sender as Control);
        }

        /// <summary>
        /// 根据条件显示或移除水印
        /// </summary>
        /// <param name="c"></param>
        private static void ShowOrRemoveIfRequired(Control c)
        {
            // For example, an unfocused TextBox whose text is three spaces counts as blank and
            // shows the watermark, while a focused one never does.
            if (ShouldShowWatermark(c))
            {
                ShowWatermark(c);
            }
            else
            {
                RemoveWatermark(c);
            }
        }

        /// <summary>
        /// 文本框内容更改的时候触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ShowOrRemoveIfRequired(sender as Control);
        }

        /// <summary>
        /// 当控件获取焦点的时候触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Control_GotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            // Focus hides the watermark directly, since ShouldShowWatermark would return false for
            // a focused control anyway.
            RemoveWatermark(sender as Control);
        }

        /// <summary>
        /// 当控件失去焦点的时候触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Control_LostKeyboardFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus re-evaluates, so the watermark returns only if the content is still
            // blank.
            ShowOrRemoveIfRequired(sender as Control);
        }

        /// <summary>
        /// 控件加载完成后触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Control_Loaded(object sender, RoutedEventArgs e)
        {
            ShowOrRemoveIfRequired(sender as Control);
        }

        /// <summary>
        /// 移除控件上的水印
        /// </summary>
        /// <param name="control"></param>
        private static void RemoveWatermark(UIElement control)
        {
            // GetAdornerLayer returns null when no ancestor provides an adorner layer, in which
            // case there is nothing to remove.
            var layer = AdornerLayer.GetAdornerLayer(control);

            //Layer can be null if control is unloaded
            if (layer == null)
            {
                return;
            }

            // GetAdorners returns null when the control carries no adorners at all.
            var adorners = layer.GetAdorners(control);
            if (adorners == null)
            {
                return;
            }

            foreach (var adorner in adorners)
            {
                // Only WatermarkAdorner instances are removed, so other adorners on the same
                // control stay in place. Each one is hidden before it is taken out of the layer.
                if (adorner is WatermarkAdorner)
                {
                    adorner.Visibility = Visibility.Hidden;
                    layer.Remove(adorner);
                }
            }
        }

        /// <summary>
        /// 展示水印信息
        /// </summary>
        /// <param name="control"></param>
        private static void ShowWatermark(Control control)
        {
            // Clearing first keeps at most one watermark adorner per control, so repeated text or
            // focus events do not stack copies.
            RemoveWatermark(control);
            var layer = AdornerLayer.GetAdornerLayer(control);

            //Layer can be null if control is unloaded.
            if (layer != null)
            {
                //是否必填的输入框
                bool isRequired = (bool)control.GetValue(IsRequiredProperty);
                // The adorner is rebuilt on every show, so it always uses the current Watermark
                // and IsRequired values.
                layer.Add(new WatermarkAdorner(control, GetWatermark(control), isRequired));
            }
        }

        /// <summary>
        /// 是否应该显示水印的条件判断
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private static bool ShouldShowWatermark(Control c)
        {
            //没有获取焦点的时候
            if (!c.IsKeyboardFocused)
            {
                //选择框
                if (c is ComboBox)
                {
                    ComboBox combo = c as ComboBox;
                    // A ComboBox counts as blank only when its text is blank and no item is
                    // selected, so a selected item with blank text still hides the watermark.
                    return string.IsNullOrWhiteSpace(combo.Text) && combo.SelectedIndex == -1;
                }

                //输入框
                if (c is TextBox)
                {
                    return string.IsNullOrWhiteSpace((c as TextBox).Text);
                }

                //密码框
                if (c is PasswordBox)
                {
                    return string.IsNullOrWhiteSpace((c as PasswordBox).Password);
                }
            }

            // Focused controls, and controls of any other type, never show a watermark.
            return false;
        }
    }
}
