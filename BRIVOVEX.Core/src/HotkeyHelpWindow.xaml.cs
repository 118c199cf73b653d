/*
 * Keeps a single lazily created help window that ShowHelp displays and brings to front, and that
 * Kill or the close button closes and forgets, so the next ShowHelp builds a fresh one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BRIVOVEX.Core.Prop;

namespace BRIVOVEX.Core
{
    public partial class HotkeyHelpWindow : Window
    {
        private static HotkeyHelpWindow _instance = null;
        /// <summary>
        /// Creates the window on first read and returns that same object until _instance is
        /// cleared.
        /// </summary>
        private static HotkeyHelpWindow Instance
        {
            get 
            {
                if (_instance == null)
                    _instance = new HotkeyHelpWindow();
                return _instance;
            }
        }

        private HotkeyHelpWindow()
        {
            InitializeComponent();
            // A close by the title bar or Alt+F4 drops the reference too, so ShowHelp builds a new one.
            Closed += (sender, e) => { if (_instance == this) _instance = null; };
        }

        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
            _instance = null;    
        }

        public static void ShowHelp()
        {
            var help = Instance;
            // Show and Activate run on the window's own dispatcher thread, and calling ShowHelp
            // again while the window is open brings it back to the front.
            help.Dispatcher.Invoke(new Action(() => {
                help.Show();
                help.Activate();
            }));
        }

        public static void Kill()
        {
            if (_instance != null)
            {
                _instance.Dispatcher.Invoke(new System.Action(() => _instance.Close()));
                _instance = null;
            }
        }
    }
}
