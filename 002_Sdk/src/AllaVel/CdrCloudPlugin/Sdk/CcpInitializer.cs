/*
 * Keeps static registries shared across the plugin for the whole process: string-keyed maps of
 * availability checks, member-config checks, windows, last-clicked and last-called windows, screen
 * ratios, root panels and images, plus shortcut keys and text fields that every caller shares.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using AllaVel.CdrCloudPlugin.Sdk;
using Corel.Interop.VGCore;
using CorelPlugin.Util;
using ManagedCommon;
using Newtonsoft.Json;
using Group = Corel.Interop.VGCore.Group;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using Window = System.Windows.Window;
namespace AllaVel.CdrCloudPlugin.Sdk
{
    /// <summary>
    /// The IdWorker gets a random first argument from 1 to 29, because Random.Next excludes its
    /// upper bound of 30. ScreenRatioMapByStr starts with two entries: 1 for AddingBTextChar and
    /// 0.96 for AddingBArtisticText. The shortcut array holds 16 keys in four rows of four (1-4,
    /// q-r, a-f, z-v), which form the left-hand block of a QWERTY keyboard.
    /// </summary>
    public class CcpInitializer
    {

        /// <summary>
        /// Id工作器
        /// </summary>
        private static readonly IdWorker IdWorker = new IdWorker(new Random().Next(1, 30),30,30);

        /// <summary>
        /// 可用方法映射
        /// </summary>
        private static readonly Dictionary<string, Func<bool>> AvailableMethodMapByStr =
            new Dictionary<string, Func<bool>>();

        /// <summary>
        /// 可用成员CCP配置列表方法映射关系
        /// </summary>
        private static readonly Dictionary<string, Func<List<MemberCcpConfigDto>, bool>>
            AvailableMemberCcpConfigMethodMapByStr =
                new Dictionary<string, Func<List<MemberCcpConfigDto>, bool>>();

        /// <summary>
        /// 窗口映射
        /// </summary>
        private static readonly Dictionary<string, Window> WindowMapByStr = new Dictionary<string, Window>();

        /// <summary>
        /// 上一次单击窗口映射
        /// </summary>
        private static readonly Dictionary<string, Window> LastClickWindowMapByStr = new Dictionary<string, Window>();

        /// <summary>
        /// 上一次调用窗口映射
        /// </summary>
        private static readonly Dictionary<string, Window> LastCallWindowMapByStr = new Dictionary<string, Window>();

        /// <summary>
        /// 屏幕占比映射
        /// </summary>
        private static readonly Dictionary<string, double> ScreenRatioMapByStr = new Dictionary<string, double>
        {
            {"AddingBTextChar", 1}, {"AddingBArtisticText", 0.96}
        };

        /// <summary>
        /// 根面板映射
        /// </summary>
        private static readonly Dictionary<string, StackPanel> RootPanelMapByStr = new Dictionary<string, StackPanel>();

        /// <summary>
        /// These five strings are static but not readonly, so any method in the class can overwrite
        /// them, and the last write is what every caller sees.
        /// </summary>
        private static string _stateTextFirst;
        private static string _stateTextSecond;
        private static string _stateTextThird;
        private static string _stateTextFourth;
        private static string _stateTextFifth;

        /// <summary>
        /// 自加注文本快捷键数组
        /// </summary>
        private static readonly string[] AddingBTextCharShortcutKeyArr =
        {
            "1", "2", "3", "4", "q", "w", "e", "r", "a", "s", "d", "f", "z", "x", "c", "v"
        };

        /// <summary>
        /// 自加注文本主处理器入参关键字组
        /// </summary>
        private static readonly string AddingBTextCharMainHandlerInputKeywordArr;

        #region 注册热键所需字段、常量及方法

        private static string _gestureMouseDownByRecordMouseActionName;

        #endregion

        /// <summary>
        /// These are static readonly with no initializer, so only a static constructor can set
        /// them; after that they are fixed for the process.
        /// </summary>
        private static readonly string FixedTextFirst;
        private static readonly string FixedTextSecond;
        private static readonly string FixedTextThird;

        /// <summary>
        /// 顶层边距
        /// </summary>
        private static Thickness TopMargin = new Thickness(0, 5, 0, 0);

        /// <summary>
        /// 图片映射
        /// </summary>
        private static readonly Dictionary<string, Image> ImageMapByName = new Dictionary<string, Image>();

        /// <summary>
        /// P/Invoke into User32 SetForegroundWindow, which takes a native window handle; Windows
        /// can refuse the request, and the call then returns false.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
