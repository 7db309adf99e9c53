/*
 * A WPF window that finds installed CorelDRAW executables, lists those meeting a minimum product
 * version as check boxes, and hands the list to the install-status window. Paths come from the
 * registry and from a disk scan, which is either the cached result on AppManager.cdrFinder or a
 * fresh parallel scan. They are merged case-insensitively, filtered by file existence and version,
 * and sorted by major version before being shown. The user can also add a CorelDRW.exe by hand,
 * tick or untick all rows, open a row's folder in Explorer, or proceed. Proceeding validates the
 * selection, hides this window and opens FrmInstallStatus modally with the same ListBox.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CdrCloudPlugin
{
    /// <summary>
    /// FrmInstall.xaml
    /// </summary>
    public partial class FrmInstall : Window
    {
        /// <summary>
        /// Lowest product version accepted, compared through VersionCompareUtil.CompareVersions,
        /// where a result of -1 means the candidate is older. It is used both when filling the list
        /// and again in CheckInstall and LinkAddCdr_Click.
        /// </summary>
        private static string minVersion = "17.4.0.887";

        /// <summary>
        /// When true, the window skips waiting for the Install button and goes straight to
        /// validation and installation once content has rendered.
        /// </summary>
        private bool autoRun;

        public FrmInstall(bool autoRun)
        {
            InitializeComponent();
            this.autoRun = autoRun;
            // The tip label stays hidden until LoadCdrList has added at least one row.
            lblTip.Visibility = Visibility.Collapsed;
            lblVersion.Content = "版本：" + AppManager.currentVersion;
        }

        /// <summary>
        /// Runs after the first render so the list load and any auto-run start only once the window
        /// is visible.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Select-all handlers are attached here rather than in XAML. Later changes to chkAll,
            // including the one LoadCdrList makes when every row is pre-checked, therefore
            // propagate to every row.
            chkAll.Checked += ChkAll_Checked;
            chkAll.Unchecked += ChkAll_Unchecked;
            DispatcherUtil.Delay(50);
            LoadCdrList(false);
            if (autoRun)
            {
                DispatcherUtil.Delay(500);
                // GotoNextStep reads ListCdrVersion, which is filled by the callback that
                // LoadCdrList queues. The rows must already be present for CheckInstall to find a
                // selection.
                GotoNextStep();
            }
        }

        /// <summary>
        /// forceScan = true replaces the cached scan result with a fresh
        /// CorelDRAWFinder.FindCorelDRAWPathsParallel run, which can take much longer. The list is
        /// cleared synchronously, and the rest of the work is queued on the window's dispatcher, so
        /// it runs on the UI thread after the caller returns.
        /// </summary>
        private void LoadCdrList(bool forceScan)
        {
            LogUtil.LogMessage("开始加载本机安装的 CorelDRAW 软件列表");
            ListCdrVersion.Items.Clear();

            this.Dispatcher.InvokeAsync(() =>
            {
                HashSet<string> cdrPathSet = new HashSet<string>();
                HashSet<String> allCdrExeSet = CdrUtil.GetCdrExeList();

                LogUtil.LogMessage("搜索注册表找到的CDR程序路径：" + string.Join(",", allCdrExeSet));

                // HashSet uses its default case-sensitive comparer, so this manual loop is what
                // drops paths that differ only in letter case. For example, "C:\A\CorelDRW.exe"
                // and "c:\a\corelDRW.exe" become one entry, and the first spelling seen is kept.
                foreach (string path in allCdrExeSet)
                {
                    bool existed = false;
                    foreach(string str in cdrPathSet)
                    {
                        if (str.ToLower().Equals(path.ToLower()))
                        {
                            existed = true;
                            break;
                        }
                    }
                    if (!existed)
                    {
                        cdrPathSet.Add(path);
                    }
                }

                // The cached scan result is always read. forceScan only decides whether it is
                // replaced by a new scan.
                HashSet<string> scanCdrInstallPath = AppManager.cdrFinder.GetCdrPathList();

                if (forceScan)
                {
                    scanCdrInstallPath = new HashSet<string>(CorelDRAWFinder.FindCorelDRAWPathsParallel().FoundPaths);
                }

                if (scanCdrInstallPath.Count > 0)
                {
                    // Scan results get the same case-insensitive deduplication against the
                    // registry paths already collected, so registry spellings take precedence.
                    foreach (string cdrPath in scanCdrInstallPath)
                    {
                        bool existed = false;
                        foreach (string str in cdrPathSet)
                        {
                            if (str.ToLower().Equals(cdrPath.ToLower()))
                            {
                                existed = true;
                                break;
                            }
                        }
                        if (!existed)
                        {
                            cdrPathSet.Add(cdrPath);
                        }
                    }
                }

                // Maps each built row to its major version so rows can be sorted oldest first
                // before being added to the ListBox.
                Dictionary<ListBoxItem, int> dict = new Dictionary<ListBoxItem, int>();
                foreach (string path in cdrPathSet)
                {
                    LogUtil.LogMessage("已读取到 CorelDRAW 软件路径：" + path);
                    FileInfo exeFile = new FileInfo(path);
                    // Paths that no longer exist on disk, or that have an empty ProductVersion,
                    // are skipped without logging.
                    if (exeFile.Exists)
                    {
                        FileVersionInfo exeInfo = FileVersionInfo.GetVersionInfo(path);
                        if (exeInfo != null)
                        {
                            int majorVersion = exeInfo.ProductMajorPart;
                            string productVersion = exeInfo.ProductVersion ?? "";
                            if (!string.IsNullOrEmpty(productVersion))
                            {
                                // Only a result of exactly -1 rejects a version. Equal or newer
                                // versions go on to be listed.
                                if (VersionCompareUtil.CompareVersions(productVersion, minVersion) == -1)
                                {
                                    LogUtil.LogMessage("版本 " + productVersion + "，小于最低版本：" + minVersion + "，该版本不能安装云插件，跳过。");
                                }
                                else
                                {
                                    string showName = GetCdrShowName(path, majorVersion, productVersion);
                                    // Strips the executable name by cutting at the last backslash.
                                    // For example, "C:\Suite\Programs64\CorelDRW.exe" gives
                                    // "C:\Suite\Programs64", which CheckInstall later rejoins with
                                    // "\CorelDRW.exe".
                                    string programPath = path.Substring(0, path.LastIndexOf("\\"));

                                    CdrPathDto dto = new CdrPathDto();
                                    dto.name = showName;
                                    dto.exePath = path;
                                    dto.programPath = programPath;

                                    ListBoxItem row = new ListBoxItem();
                                    // The ListBoxItem carries the CdrPathDto that
                                    // OpenFileLocation_Click and LinkAddCdr_Click's duplicate
                                    // check read. The CheckBox Tag carries only the program
                                    // directory, which CheckInstall uses.
                                    row.Tag = dto;
                                    row.Margin = new Thickness(5, 5, 5, 0);
                                    row.VerticalAlignment = VerticalAlignment.Center;
                                    row.VerticalContentAlignment = VerticalAlignment.Center;

                                    CheckBox chk = new CheckBox();

                                    // 显示版本的文字
                                    Label lblVer = new Label();
                                    lblVer.Content = showName;
                                    lblVer.VerticalContentAlignment = VerticalAlignment.Center;
                                    lblVer.VerticalAlignment = VerticalAlignment.Center;
                                    lblVer.SetValue(Grid.RowProperty, 0);
                                    lblVer.SetValue(Grid.ColumnProperty, 0);

                                    // 目录文字
                                    Label lblPath = new Label();
                                    lblPath.FontSize = 10;
                                    lblPath.Foreground = Brushes.Silver;
                                    lblPath.Content = path;
                                    lblPath.VerticalContentAlignment = VerticalAlignment.Center;
                                    lblPath.VerticalAlignment = VerticalAlignment.Center;
                                    lblPath.ToolTip = path;
                                    lblPath.SetValue(Grid.RowProperty, 0);
                                    lblPath.SetValue(Grid.ColumnProperty, 1);

                                    Grid chkContent = new Grid();

                                    RowDefinition row1 = new RowDefinition();
                                    chkContent.RowDefinitions.Add(row1);

                                    ColumnDefinition col1 = new ColumnDefinition();
                                    // The fixed 155-pixel first column keeps the version names
                                    // aligned, and the path label takes the remaining width.
                                    col1.Width = new GridLength(155);
                                    ColumnDefinition col2 = new ColumnDefinition();
                                    chkContent.ColumnDefinitions.Add(col1);
                                    chkContent.ColumnDefinitions.Add(col2);

                                    chkContent.Children.Add(lblVer);
                                    chkContent.Children.Add(lblPath);

                                    chk.Content = chkContent;
                                    chk.VerticalAlignment = VerticalAlignment.Center;
                                    chk.VerticalContentAlignment = VerticalAlignment.Center;
                                    chk.HorizontalContentAlignment = HorizontalAlignment.Left;
                                    chk.Tag = programPath;

                                    row.Content = chk;

                                    // A row is pre-ticked when a folder named by
                                    // CcpPathConstant.CCP_FOLDER_NAME already exists under its
                                    // program directory.
                                    if (Directory.Exists(programPath + CcpPathConstant.CCP_FOLDER_NAME))
                                    {
                                        chk.IsChecked = true;
                                    }


                                    #region 文件菜单
                                    // 创建ContextMenu
                                    ContextMenu contextMenu = new ContextMenu();

                                    // 创建MenuItem
                                    MenuItem menuItem = new MenuItem
                                    {
                                        Header = "打开所在位置"
                                    };

                                    // 添加Click事件处理程序
                                    menuItem.Click += OpenFileLocation_Click;

                                    // 将MenuItem添加到ContextMenu
                                    contextMenu.Items.Add(menuItem);

                                    // 将ContextMenu赋值给ListBoxItem的ContextMenu属性
                                    row.ContextMenu = contextMenu;
                                    #endregion

                                    // Rows from versions below minVersion never reach this map, so
                                    // they are never shown.
                                    dict.Add(row, majorVersion);
                                }
                            }
                        }
                    }
                }

                if (dict.Count > 0)
                {
                    // Sorts by major version ascending, so for example a version-17 row appears
                    // above a version-22 row. OrderBy is stable, so rows with the same major
                    // version keep their discovery order.
                    var sortedDict = dict.OrderBy(kvp => kvp.Value).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

                    int index = 1;
                    foreach (KeyValuePair<ListBoxItem, int> kvp in sortedDict)
                    {
                        ListBoxItem row = kvp.Key;
                        // Only the first row keeps the top margin of 5 set when it was built.
                        // Later rows get a top margin of 0 so they stack tightly.
                        if (index > 1)
                        {
                            row.Margin = new Thickness(5, 0, 5, 0);
                        }
                        ListCdrVersion.Items.Add(row);

                        index++;
                    }
                    lblTip.Visibility = Visibility.Visible;
                }
                DispatcherUtil.Delay(100);

                // The Install button is enabled only when at least one row exists. Otherwise the
                // user is told no supported CorelDRAW was found, and the manual-selection help
                // page is opened.
                if (ListCdrVersion.Items != null && ListCdrVersion.Items.Count > 0)
                {
                    btnInstall.IsEnabled = true;
                    btnInstall.Foreground = CcpColorConstant.WHITE;

                    List<CheckBox> chkBoxlist = WpfWindowUtil.GetChildObjects<CheckBox>(ListCdrVersion, typeof(CheckBox));
                    if (chkBoxlist != null && chkBoxlist.Count > 0)
                    {
                        int allLen = chkBoxlist.Count;
                        int checkedLen = 0;

                        foreach (CheckBox chk in chkBoxlist)
                        {
                            if (chk.IsChecked.Value)
                            {
                                checkedLen += 1;
                            }

                        }

                        // The select-all box is ticked only when every row is already ticked.
                        // Because its Checked handler is attached, this also re-ticks all rows,
                        // which has no effect here.
                        if (allLen == checkedLen)
                        {
                            chkAll.IsChecked = true;
                        }
                    }
                }
                else
                {
                    LogUtil.LogMessage("检测到本机未安装 CorelDRAW X7及以上的版本（或无法通过注册表读取），无法安装云插件。");
                    MsgUtil.Info("检测到您电脑上可能没有安装 CorelDRAW 软件（X7及以上版本），请先安装软件后才可以安装云插件。如果已经安装，但是没有识别出来，您可以参考文档手动添加。");
                    HttpUrlUtil.OpenUrl("https://help.example/help/manual-select-cdr/");
                }
            });
        }

        // ContextMenu的Click事件处理方法
        private void OpenFileLocation_Click(object sender, RoutedEventArgs e)
        {
            // Walks from the clicked MenuItem up to its ContextMenu, then to the ListBoxItem the
            // menu was opened on. Any break in that chain silently does nothing.
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            // 获取ContextMenu
            ContextMenu contextMenu = menuItem.Parent as ContextMenu;
            if (contextMenu == null)
            {
                return;
            }

            // 获取作为目标的ListBoxItem
            ListBoxItem selectedListBoxItem = contextMenu.PlacementTarget as ListBoxItem;
            if (selectedListBoxItem == null)
            {
                return;
            }

            // Rows built in this window carry a CdrPathDto, so the executable path is used. A
            // plain string Tag is also accepted as the path.
            string filePath = selectedListBoxItem.Tag is CdrPathDto pathDto ? pathDto.exePath : selectedListBoxItem.Tag as string;
            if (string.IsNullOrEmpty(filePath))
            {
                MsgUtil.Error("没有设置文件路径");
                return;
            }

            try
            {
                // 检查文件是否存在
                if (!File.Exists(filePath) && !Directory.Exists(filePath))
                {
                    MsgUtil.Error("文件或目录不存在：" + filePath);
                    return;
                }

                // 打开Windows资源管理器并选择该文件
                Process.Start("explorer.exe", $"/select,\"{filePath}\"");
            }
            catch (Exception ex)
            {
                MsgUtil.Error("打开所在位置失败: " + ex.Message);
            }
        }


        /// <summary>
        /// Builds a display name from the file's major version and product version, plus a bitness
        /// suffix taken from the path. For example, major 22 under "...\Programs64\..." gives
        /// "CorelDRAW 2020（64位）".
        /// </summary>
        private static string GetCdrShowName(string exePath, int version, String productVersion)
        {
            string cdrShowName = "CorelDRAW ";

            if(version == 26)
            {
                cdrShowName += "2025";
            }
            if (version == 25)
            {
                cdrShowName += "2024";
            }
            // A product version containing "24.3" appends "2023". Otherwise major version 24
            // appends "2022". Every other check is an independent if on the major version.
            if (productVersion.Contains("24.3"))
            {
                cdrShowName += "2023";
            }
            else if (version == 24)
            {
                cdrShowName += "2022";
            }
            if (version == 23)
            {
                cdrShowName += "2021";
            }
            if (version == 22)
            {
                cdrShowName += "2020";
            }
            if (version == 21)
            {
                cdrShowName += "2019";
            }
            if (version == 20)
            {
                cdrShowName += "2018";
            }
            if (version == 19)
            {
                cdrShowName += "2017";
            }
            if (version == 18)
            {
                cdrShowName += "X8";
            }
            if (version == 17)
            {
                cdrShowName += "X7";
            }
            if (version == 16)
            {
                cdrShowName += "X6";
            }
            if (version == 15)
            {
                cdrShowName += "X5";
            }
            if (version == 14)
            {
                cdrShowName += "X4";
            }
            // Bitness is judged only by whether the path contains "Programs64". Any other path is
            // labelled 32-bit.
            if (exePath.Contains("Programs64"))
            {
                cdrShowName += "（64位）";
            }
            else
            {
                cdrShowName += "（32位）";
            }
            return cdrShowName;
        }

        private void BtnInstall_Click(object sender, RoutedEventArgs e)
        {
            GotoNextStep();
        }

        /// <summary>
        /// Returns false and shows an error at the first failed rule: no row ticked, CorelDRAW X7
        /// or later currently running, a ticked row whose directory lacks CorelDRW.exe, or a ticked
        /// row below minVersion.
        /// </summary>
        private bool CheckInstall()
        {
            int selectCount = 0;
            foreach (ListBoxItem item in ListCdrVersion.Items)
            {
                // Every row in the list is assumed to hold a CheckBox as its Content. Both the
                // rows built by LoadCdrList and those from LinkAddCdr_Click do.
                CheckBox chk = (CheckBox)item.Content;
                if (chk.IsChecked.HasValue && chk.IsChecked.Value)
                {
                    selectCount++;
                }
            }

            if (selectCount == 0)
            {
                MsgUtil.Error("请至少选择一个CDR版本");
                return false;
            }

            if (CdrUtil.IsCorelDrawX7OrLaterRunning())
            {
                MsgUtil.Error("检测到 CorelDRAW 正在运行，请先关闭软件（或结束 CorelDRW.exe 进程）");
                return false;
            }

            foreach (ListBoxItem item in ListCdrVersion.Items)
            {
                CheckBox chk = (CheckBox)item.Content;
                if (chk.IsChecked.HasValue && chk.IsChecked.Value)
                {
                    string name = chk.Content.ToString();
                    // The CheckBox Tag holds the program directory, so the executable is
                    // re-checked on disk at install time rather than trusting the path captured
                    // when the list was loaded.
                    string path = chk.Tag.ToString() + "\\CorelDRW.exe";
                    if (!File.Exists(path))
                    {
                        MsgUtil.Error("版本 " + name + " 无效，未找到 CorelDRW.exe 主程序：" + path);
                        return false;
                    }

                    FileVersionInfo corelInfo = FileVersionInfo.GetVersionInfo(path);
                    string versionNo = corelInfo.ProductVersion;

                    // Repeats the minimum-version check because manually added rows and files
                    // changed since loading have not passed it in LoadCdrList.
                    if (VersionCompareUtil.CompareVersions(versionNo, minVersion) == -1)
                    {
                        MsgUtil.Error("版本 " + name + " 对应的CDR版本是" + versionNo + "，小于最低版本：" + minVersion + "，该版本不能安装云插件，请升级你的CDR版本。");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Lets the user pick a CorelDRW.exe by hand. The pick is rejected when it is below
        /// minVersion, has a major version under 17, or shares a program directory with an existing
        /// row. Any exception, including from parsing the version, is reported as a message.
        /// </summary>
        private void LinkAddCdr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LogUtil.LogMessage("用户点击了手动添加CDR版本按钮");
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Filter = "CorelDRW主程序|CorelDRW.exe";
                var result = dlg.ShowDialog();
                if (result == true)
                {
                    string filename = dlg.FileName;
                    if (filename != null && filename.Trim().Length > 0)
                    {
                        FileVersionInfo exeInfo = FileVersionInfo.GetVersionInfo(filename);
                        if (exeInfo != null)
                        {
                            string productVersion = exeInfo.ProductVersion;

                            if (VersionCompareUtil.CompareVersions(productVersion, minVersion) == -1)
                            {
                                MsgUtil.Info("您手动选择的版本是：" + productVersion + "，小于最低版本：" + minVersion + "，该版本不能安装云插件，请升级你的CDR版本。");
                                return;
                            }

                            if (productVersion.Contains(".") && int.Parse(productVersion.Substring(0, productVersion.IndexOf("."))) < 17)
                            {
                                MsgUtil.Info("你选择的CDR软件版本（版本号：" + productVersion + "）低于X7，无法使用云插件！");
                                return;
                            }
                        }

                        string path = Path.GetDirectoryName(dlg.FileName);

                        for (int i = 0; i < ListCdrVersion.Items.Count; i++)
                        {
                            // Every row's Tag is a CdrPathDto, manually added rows included.
                            CdrPathDto item = ((ListBoxItem)ListCdrVersion.Items[i]).Tag as CdrPathDto;
                            if (item == null)
                            {
                                continue;
                            }
                            string programPath = item.programPath;

                            // The duplicate test compares program directories ignoring case, so
                            // the same folder picked with different capitalisation is not added
                            // twice.
                            if (path.Equals(programPath, StringComparison.OrdinalIgnoreCase))
                            {
                                MsgUtil.Info("相同的CDR版本已存在，无需添加：" + item.name);
                                return;
                            }
                        }

                        // The executable path is treated as a directory so that Parent.Parent
                        // names the folder two levels up. For example,
                        // "C:\Suite\Programs64\CorelDRW.exe" gives the display name "Suite".
                        DirectoryInfo dirInfo = new DirectoryInfo(filename);
                        DirectoryInfo pDirInfo = dirInfo.Parent.Parent;

                        ListBoxItem row = new ListBoxItem();
                        row.Tag = new CdrPathDto { name = pDirInfo.Name, exePath = filename, programPath = path };
                        // Manually added rows use a plain-string CheckBox label instead of the
                        // two-column grid, but keep the same Tag layout that CheckInstall and the
                        // install step read.
                        CheckBox chk = new CheckBox();
                        chk.Content = pDirInfo.Name;
                        chk.Tag = path;
                        // A hand-picked version is ticked straight away, and the Install button is
                        // enabled even if the list was empty before.
                        chk.IsChecked = true;
                        row.Content = chk;
                        ListCdrVersion.Items.Add(row);

                        WpfButtonUtil.EnablePrimaryButton(btnInstall);

                        MsgUtil.Info("已手动添加了CDR版本：" + chk.Content.ToString() + "，所在路径：" + chk.Tag.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                MsgUtil.Error("手动添加CDR版本发生异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Switches between the loading panel and the list panel. Passing true hides the list.
        /// </summary>
        private void ShowLoading(bool show)
        {
            if (show)
            {
                panelLoading.Visibility = Visibility.Visible;
                panelList.Visibility = Visibility.Collapsed;
            }
            else
            {
                panelLoading.Visibility = Visibility.Collapsed;
                panelList.Visibility = Visibility.Visible;
            }
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // Lets the window be dragged from any area that receives a left-button press.
                this.DragMove();
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing ends the whole process immediately, not just this window, so no further
                // cleanup code in the application runs.
                Process.GetCurrentProcess().Kill();
            }
            catch (Exception ex)
            {
                MsgUtil.Error("关闭发生异常：" + ex.Message);
            }
        }

        private void ChkAll_Checked(object sender, RoutedEventArgs e)
        {
            CheckByOption(true);
        }

        private void ChkAll_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckByOption(false);
        }

        /// <summary>
        /// Sets every CheckBox found inside each row to the given state. Rows with no CheckBox
        /// descendants are skipped.
        /// </summary>
        private void CheckByOption(bool check)
        {
            try
            {
                var listboxItems = ListCdrVersion.Items;
                if (listboxItems != null)
                {
                    foreach (ListBoxItem item in listboxItems)
                    {
                        // 遍历数据
                        List<CheckBox> chkList = WpfWindowUtil.GetChildObjects<CheckBox>(item, typeof(CheckBox));
                        if (chkList != null && chkList.Count > 0)
                        {
                            foreach (CheckBox chk in chkList)
                            {
                                chk.IsChecked = check;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MsgUtil.Error("全选/全不选发生异常：" + ex.Message);
            }
        }

        private void btnAddCdrHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                HttpUrlUtil.OpenUrl("https://help.example/help/manual-select-cdr/");
            }
            catch (Exception ex)
            {
                MsgUtil.Error("打开帮助页面发生异常：" + ex.Message);
            }
        }

        private void btnScanCdr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageBoxResult btnResult = System.Windows.MessageBox.Show("是否需要智能扫描本地磁盘，获取已安装的 CorelDRAW 软件？\n\n注意：可能会耗时到 0~60 秒，扫描期间界面卡住是正常现象。", "操作确认", MessageBoxButton.OKCancel, MessageBoxImage.Question);

                // Only Cancel aborts. Closing the dialog any other way yields a result that lets
                // the scan proceed.
                if (btnResult == MessageBoxResult.Cancel)
                {
                    return;
                }

                if (ListCdrVersion.Items != null)
                {
                    ListCdrVersion.Items.Clear();
                }

                // The placeholder row is visible during the short delay. LoadCdrList then clears
                // the list itself, including this placeholder, before queuing the rescan.
                ListBoxItem loadRow = CreateLoadingItem();
                // 添加到UI
                ListCdrVersion.Items.Add(loadRow);

                DispatcherUtil.Delay(50);
                LoadCdrList(true);
            }
            catch (Exception ex)
            {
                MsgUtil.Error("刷新列表异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Builds a non-selectable-looking row of a 16x16 image and a grey "loading" label, used
        /// only as a placeholder during a rescan.
        /// </summary>
        private ListBoxItem CreateLoadingItem()
        {
            ListBoxItem row = new ListBoxItem();
            row.Margin = new Thickness(5, 5, 5, 0);

            WrapPanel panel = new WrapPanel();
            Image imgLoading = new Image();
            // The image is loaded from a relative resource path. High-quality scaling keeps it
            // smooth if it is resized.
            imgLoading.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Resources/icon_arrow_right_16x16.png", UriKind.Relative));
            imgLoading.Visibility = Visibility.Visible;
            imgLoading.Width = 16;
            imgLoading.Height = 16;
            imgLoading.Margin = new Thickness(0, 0, 0, 0);
            RenderOptions.SetBitmapScalingMode(imgLoading, BitmapScalingMode.HighQuality);

            Label lblAdd = new Label();
            lblAdd.Content = "正在加载CDR软件列表，请稍后...";
            lblAdd.HorizontalContentAlignment = HorizontalAlignment.Center;
            lblAdd.Foreground = Brushes.Gray;

            panel.Children.Add(imgLoading);           
            panel.Children.Add(lblAdd);
            row.Content = panel;
            return row;
        }


        /// <summary>
        /// Shared by the Install button and auto-run. Validation runs first, then this window hides
        /// while FrmInstallStatus runs modally on the same ListBox.
        /// </summary>
        private void GotoNextStep()
        {
            try
            {
                LogUtil.LogMessage("用户点击了安装按钮");

                if (!CheckInstall())
                {
                    return;
                }

                Hide();
                // ShowDialog blocks until the status window closes, so the finally block runs only
                // after installation ends, and this window stays hidden.
                new FrmInstallStatus(ListCdrVersion).ShowDialog();
            }
            catch (Exception ex)
            {
                MsgUtil.Error("安装发生异常：" + ex.Message);
            }
            finally
            {
                // Runs on every path, including failed validation and exceptions. It leaves the
                // list panel visible and the Install button enabled.
                ShowLoading(false);
                WpfButtonUtil.EnablePrimaryButton(btnInstall);
            }
        }
    }
}
