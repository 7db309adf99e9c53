/*
 * Walks a WPF visual tree depth-first and collects every descendant whose runtime type equals the
 * given type and can be cast to T.
 */
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;

namespace CdrCloudPlugin
{
    /**
     * WPF窗口相关功能助手
     */
    public class WpfWindowUtil
    {
        /**
         * 获得指定父容器中指定名字的所有子组件
         * <T>: 子组件类型，比如Button, MenuItem等
         * parentObj: 要查找的父容器
         * typename: 子组件类型名：typeof(Button).Name
         */
        public static List<T> GetChildObjects<T>(DependencyObject parentObj, System.Type typename) where T : FrameworkElement
        {
            DependencyObject itemChild = null;
            List<T> childList = new List<T>();

            for (int i = 0; i <= (VisualTreeHelper.GetChildrenCount(parentObj) - 1); i++)
            {
                itemChild = VisualTreeHelper.GetChild(parentObj, i);
                // The GetType() equality rejects subclasses of typename, even though the is T
                // check alone would accept them.
                if (itemChild is T && itemChild.GetType() == typename)
                {
                    childList.Add((T)itemChild);
                }
                // Recursion visits every child whether it matched or not, so nested matches follow
                // their ancestor in the list.
                childList.AddRange(GetChildObjects<T>(itemChild, typename));
            }
            return childList;
        }
    }
}
