/*
 * Code-behind of a drop-down choice window with a string callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Window = System.Windows.Window;

namespace AllaVel.CdrCloudPlugin.Sdk
{
    public partial class FrmComboBox : Window
    {
        private Func<string, bool> _func;
        private bool _isOk;

        public FrmComboBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when nothing is selected; a selected item that is not a string throws
        /// InvalidCastException.
        /// </summary>
        public String SelectedItem => (String) ItemSelector.SelectedItem;
    }
}
