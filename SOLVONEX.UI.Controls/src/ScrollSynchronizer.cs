/*
 * Routes mouse-wheel scrolling from follower elements to a named host ScrollViewer. A ScrollViewer
 * tagged with ScrollHostName is stored in a static name-to-viewer dictionary shared by the whole
 * process. An element tagged with IsScrollChildOfHostName gets a PreviewMouseWheel handler that
 * looks up its host by that name on every wheel event, so hosts and followers can be set up in
 * either order. Both sides unhook on Unloaded and rehook on Loaded, and a host leaves the
 * dictionary while unloaded.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xaml;

namespace SOLVONEX.UI.Controls
{
    /// <summary>
    /// 运用于左右同步、上下同步的ScrollViewer
    /// </summary>
    public static class ScrollSynchronizer
    {
        /// <summary>
        /// 跟随同步的控件Name
        /// </summary>
        public static readonly DependencyProperty IsScrollChildOfHostNameProperty =
            DependencyProperty.RegisterAttached(
                "IsScrollChildOfHostName",
                typeof(System.String),
                typeof(ScrollSynchronizer),
                new PropertyMetadata(
                null,
                propertyChangedCallback: OnIsScrollChildOfHostNameChanged
                ));

        /// <summary>
        /// 被绑定跟随同步的<see cref="IsScrollChildOfHostNameProperty"/>控件
        /// </summary>
        public static readonly DependencyProperty ScrollHostNameProperty =
            DependencyProperty.RegisterAttached(
                "ScrollHostName",
                typeof(System.String),
                typeof(ScrollSynchronizer),
                new PropertyMetadata(
                null,
                propertyChangedCallback: OnScrollHostNameChanged
                ));

        /// <summary>
        /// 绑定同步的控件集合
        /// </summary>
        private static Dictionary<string, ScrollViewer> _VIEWERS_CACHE = new Dictionary<string, ScrollViewer>();

        /// <summary>
        /// 获取<see cref="IsScrollChildOfHostNameProperty"/>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetIsScrollChildOfHostName(DependencyObject obj)
        {
            return (string)obj.GetValue(IsScrollChildOfHostNameProperty);
        }

        /// <summary>
        /// 获取<see cref="ScrollHostNameProperty"/>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetScrollHostName(DependencyObject obj)
        {
            return (string)obj.GetValue(ScrollHostNameProperty);
        }

        /// <summary>
        /// 设置<see cref="IsScrollChildOfHostNameProperty"/>
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        public static void SetIsScrollChildOfHostName(DependencyObject obj, string name)
        {
            obj.SetValue(IsScrollChildOfHostNameProperty, name);
        }

        /// <summary>
        /// 设置<see cref="ScrollHostNameProperty"/>
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        public static void SetScrollHostName(DependencyObject obj, string name)
        {
            obj.SetValue(ScrollHostNameProperty, name);
        }

        /// <summary>
        /// 监听鼠标滚轮事件并赋值给监听的控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void fe_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var origin = sender as DependencyObject;
            var hostName = GetIsScrollChildOfHostName(origin);
            //水平的滚动
            if (origin is ScrollViewer s)
            {
                // Ctrl plus the wheel on a follower that is itself a ScrollViewer scrolls that
                // viewer horizontally and stops; every other wheel event is offered to the host.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    s.ScrollToHorizontalOffset(s.HorizontalOffset - e.Delta);
                    e.Handled = true;
                    return;
                }
            }

            //垂直的滚动
            if (_VIEWERS_CACHE.ContainsKey(hostName))
            {
                var viewer = _VIEWERS_CACHE[hostName];
                // Subtracting Delta scrolls up for a positive delta. For example, VerticalOffset
                // 300 with Delta 120 asks for offset 180.
                viewer.ScrollToVerticalOffset(viewer.VerticalOffset - e.Delta);
                // Marking the preview event handled keeps the follower's usual wheel handling from
                // scrolling it as well. A follower whose host is not registered keeps its normal
                // wheel behavior.
                e.Handled = true;
            }
        }

        /// <summary>
        /// 卸载时移除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void fe_Unloaded(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement fe)
            {
                // The handlers are swapped so the element holds no wheel handler while unloaded
                // and gets it back on its next Loaded.
                fe.PreviewMouseWheel -= fe_MouseWheel;
                fe.Unloaded -= fe_Unloaded;
                fe.Loaded += fe_Loaded;
            }
        }

        /// <summary>
        /// 重新加载时恢复
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void fe_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement fe)
            {
                fe.Loaded -= fe_Loaded;
                fe.PreviewMouseWheel += fe_MouseWheel;
                fe.Unloaded += fe_Unloaded;
            }
        }

        /// <summary>
        /// <see cref="IsScrollChildOfHostNameProperty"/>属性值修改后触发
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        /// <exception cref="XamlParseException"></exception>
        private static void OnIsScrollChildOfHostNameChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is FrameworkElement fe)
            {
                // Each change of the value adds the handlers; the host name is not stored here but
                // read on each wheel event.
                fe.PreviewMouseWheel += fe_MouseWheel;
                fe.Unloaded += fe_Unloaded;
            }
            else
            {
                // Only a FrameworkElement has the Loaded and Unloaded events the rehook cycle
                // relies on, so other targets are rejected with XamlParseException.
                throw new XamlParseException("ScrollSynchronizer.IsScrollChildOfHostName only attachable on FrameworkElement");
            }
        }

        /// <summary>
        /// <see cref="ScrollHostNameProperty"/>属性值修改后触发
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        /// <exception cref="XamlParseException"></exception>
        private static void OnScrollHostNameChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is ScrollViewer s)
            {
                var name = args.NewValue as string;
                // A null, empty or whitespace name is rejected, as is any target that is not a
                // ScrollViewer.
                if (string.IsNullOrWhiteSpace(name))
                {
                    throw new XamlParseException("ScrollSynchronizer.ScrollHostName no name specified");
                }

                if (_VIEWERS_CACHE.ContainsKey(name))
                {
                    // viewer_Unloaded removes entries by name, so a previous holder of this name
                    // has its Unloaded handler removed first; otherwise its later unload would
                    // drop the new registration. The last viewer registered under a name wins.
                    _VIEWERS_CACHE[name].Unloaded -= viewer_Unloaded;
                }

                _VIEWERS_CACHE[name] = s;
                s.Unloaded += viewer_Unloaded;
            }
            else
            {
                throw new XamlParseException("ScrollSynchronizer.ScrollHostName only attachable on ScrollViewer");
            }
        }

        /// <summary>
        /// <see cref="ScrollViewer"/>控件被卸载时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void viewer_Unloaded(object sender, RoutedEventArgs e)
        {
            if (sender is ScrollViewer s)
            {
                var hostName = GetScrollHostName(s);

                // While unloaded, the viewer waits on Loaded to register again, and its entry is
                // removed so followers fall back to normal scrolling.
                s.Unloaded -= viewer_Unloaded;
                s.Loaded += viewer_Loaded;

                if (_VIEWERS_CACHE.ContainsKey(hostName))
                {
                    _VIEWERS_CACHE.Remove(hostName);
                }
            }
        }

        /// <summary>
        /// <see cref="ScrollViewer"/>控件重新加载时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void viewer_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is ScrollViewer s)
            {
                s.Loaded -= viewer_Loaded;
                var hostName = GetScrollHostName(s);

                // Reloading repeats the registration steps, including unhooking any viewer that
                // took the name in the meantime.
                if (_VIEWERS_CACHE.ContainsKey(hostName))
                {
                    _VIEWERS_CACHE[hostName].Unloaded -= viewer_Unloaded;
                }

                _VIEWERS_CACHE[hostName] = s;
                s.Unloaded += viewer_Unloaded;
            }
        }
    }
}
