/*
 * Code-behind of an input window that holds a string callback and a confirm flag.
 */
using System;
using System.Windows;
using Window = System.Windows.Window;

namespace AllaVel.CdrCloudPlugin.Sdk
{
    public partial class FrmInput : Window
    {
        private Func<string, bool> _func;
        private bool _isOk;

        public FrmInput()
        {
            InitializeComponent();
        }
    }
}
