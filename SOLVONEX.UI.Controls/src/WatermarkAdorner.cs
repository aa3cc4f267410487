using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace SOLVONEX.UI.Controls
{
    /// <summary>
    /// 输入框提示文字的容器
    /// </summary>
    public class WatermarkAdorner : Adorner
    {
        /// <summary>
        /// 提示文字所在的contentpresenter
        /// </summary>
        private readonly ContentPresenter _contentPresenter;

        /// <summary>
        /// 是否必填
        /// </summary>
        public bool IsRequired { get; private set; }

        /// <summary>
        /// 初始化WatermarkAdorner的新实例
        /// </summary>
        /// <param name="adornedElement">需要附加提示符的元素</param>
        /// <param name="watermark">水印信息</param>
        /// <param name="isRequired">是否必填项</param>
        public WatermarkAdorner(UIElement adornedElement, object watermark, bool isRequired) : base(adornedElement)
        {
            // Hit testing is off so clicks and typing reach the adorned control underneath instead
            // of the watermark.
            IsHitTestVisible = false;
            this.IsRequired = isRequired;
            _contentPresenter = new ContentPresenter()
            {
                Content = watermark,
                Opacity = 0.5,
                VerticalAlignment = VerticalAlignment.Center,
            };
            // These are set as attached values on the presenter so they can reach the text element
            // it creates for the watermark content.
            _contentPresenter.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            if (IsRequired)
            {
                _contentPresenter.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
                // Required fields use bold text, the R1 brush and an opacity of 0.9 instead of
                // 0.5, so they stand out from optional ones.
                _contentPresenter.SetValue(TextBlock.ForegroundProperty, BrushExtension.GetBrush(BrushNames.R1));
                _contentPresenter.Opacity = 0.9;
            }

            //文本输入框和密码输入框单独设置margin
            if (this.Control is TextBox || this.Control is PasswordBox)
            {
                // A left margin of 2 keeps the hint clear of the text box's left edge.
                _contentPresenter.Margin = new Thickness(2, 0, 0, 0);

                //多行输入框单独设置margin
                if (this.Control is TextBox && (this.Control as TextBox).AcceptsReturn)
                {
                    // In a multi-line box the hint sits at the top, where the first line is typed,
                    // instead of being vertically centered.
                    _contentPresenter.VerticalAlignment = VerticalAlignment.Top;
                    _contentPresenter.Margin = new Thickness(2, 2, 0, 0);
                }
            }

            // The adorner's visibility follows the adorned element's IsVisible, so the hint
            // disappears when the control is hidden or collapsed.
            Binding binding = new Binding("IsVisible")
            {
                Source = adornedElement,
                Converter = new BooleanToVisibilityConverter(),
            };
            this.SetBinding(VisibilityProperty, binding);
        }

        /// <summary>
        /// Gets 可视化子元素的数量
        /// </summary>
        protected override int VisualChildrenCount
        {
            // There is always exactly one child, the presenter, so GetVisualChild ignores the
            // index.
            get { return 1; }
        }

        /// <summary>
        /// Gets 被装饰的控件
        /// </summary>
        private Control Control
        {
            // This cast throws if the adorned element is not a Control. The constructor reads it,
            // so only Controls can be adorned.
            get { return (Control)AdornedElement; }
        }

        /// <summary>
        /// 返回提示文字所在的可视化子元素
        /// </summary>
        /// <param name="index">子元素索引</param>
        /// <returns>提示文字的contentpresenter</returns>
        protected override Visual GetVisualChild(int index)
        {
            return _contentPresenter;
        }

        /// <summary>
        /// Implements any custom measuring behavior for the adorner.
        /// </summary>
        /// <param name="constraint">
        /// A size to constrain the adorner to.
        /// </param>
        /// <returns>
        /// A <see cref="T:System.Windows.Size"/> object representing the amount of layout space needed by the adorner.
        /// </returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // The presenter is measured against the control's current RenderSize, not the
            // constraint. Before the control's first layout, that size is 0 by 0.
            _contentPresenter.Measure(Control.RenderSize);
            return Control.RenderSize;
        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement"/> derived class.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>
        /// The actual size that is used after the element is arranged in layout.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The presenter fills the whole adorner area. Its own alignment and margin decide
            // where the text sits.
            _contentPresenter.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
