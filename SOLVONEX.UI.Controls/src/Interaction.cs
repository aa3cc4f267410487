/*
 * Exposes Behaviors and Triggers lists as settable attached properties and copies their contents
 * into the element's own Interaction collections. When either property receives a non-null value,
 * its change callback fetches the element's collection from Interaction and appends each item.
 * Behaviors are cloned first; triggers are appended as the same instances. Copying happens only in
 * the callbacks, so items added to a list after it has been assigned are not picked up.
 */
using System.Collections.Generic;
using System.Windows;
using Microsoft.Xaml.Behaviors;
using TriggerBase = Microsoft.Xaml.Behaviors.TriggerBase;

namespace SOLVONEX.UI.Controls
{
    /// <summary>
    /// Behavior类
    /// </summary>
    public class Behaviors : List<Behavior> { };

    /// <summary>
    /// Trigger类
    /// </summary>
    public class Triggers : List<TriggerBase> { };

    /// <summary>
    /// 交互辅助类
    /// </summary>
    public static class InteractionHelper
    {
        /// <summary>
        /// Behavior类
        /// </summary>
        public static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("Behaviors",
                typeof(Behaviors), typeof(InteractionHelper),
                new UIPropertyMetadata(null, new PropertyChangedCallback(OnPropertyBehaviorsChanged)));

        /// <summary>
        /// 触发器
        /// </summary>
        public static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("Triggers",
                typeof(Triggers), typeof(InteractionHelper),
                new UIPropertyMetadata(null, new PropertyChangedCallback(OnPropertyTriggersChanged)));

        /// <summary>
        /// 获取BehaviorsProperty的值
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Behaviors GetBehaviors(DependencyObject obj)
        {
            return (Behaviors)obj.GetValue(BehaviorsProperty);
        }

        /// <summary>
        /// 获取TriggersProperty的值
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Triggers GetTriggers(DependencyObject obj)
        {
            return (Triggers)obj.GetValue(TriggersProperty);
        }

        /// <summary>
        /// 设置BehaviorsProperty的值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetBehaviors(DependencyObject obj, Behaviors value)
        {
            obj.SetValue(BehaviorsProperty, value);
        }

        /// <summary>
        /// 设置TriggersProperty的值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetTriggers(DependencyObject obj, Triggers value)
        {
            obj.SetValue(TriggersProperty, value);
        }

        /// <summary>
        /// 修改<see cref="BehaviorsProperty"/>后触发
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPropertyBehaviorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null value, including clearing the property, leaves the element's behaviors
            // untouched. Otherwise items are appended to whatever the element already holds.
            if (e.NewValue != null)
            {
                // Interaction.GetBehaviors returns the element's own collection, creating it if
                // needed, and adding to it attaches each behavior to the element.
                var list = Interaction.GetBehaviors(d);
                foreach (var item in e.NewValue as Behaviors)
                {
                    // A Behavior instance can be attached to only one element, so each one is
                    // cloned. Without this, one list shared through a style would fail on the
                    // second element.
                    list.Add((Behavior)item.Clone());
                }
            }
        }

        /// <summary>
        /// 修改<see cref="TriggersProperty"/>后触发
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPropertyTriggersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                var list = Interaction.GetTriggers(d);
                foreach (var item in e.NewValue as Triggers)
                {
                    // Triggers go in without cloning, so the element receives the very instances
                    // held in the assigned list.
                    list.Add(item);
                }
            }
        }
    }
}
