/*
 * A text button for a menu command; its caption and style follow MainCommand and Yellow. Setting
 * MainCommand fetches a translated caption, binds IsEnabled to the command through the main
 * window, and picks the style again. Any failure in those steps is logged and leaves an empty
 * caption. Changing Yellow picks the style again without touching the caption. A click hands the
 * current command to the main window.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using Common.Logging.Interfaces;
using Common.Logging.Classes;
using Photooptimizer.classes;
using System.Windows;

namespace Photooptimizer
{
    /// <summary>
    /// Interaktionslogik für menuItemText.xaml
    /// </summary>
    public partial class menuItemText : UserControl
    {
        /// <summary>
        /// Used only to log exceptions from the MainCommand setter.
        /// </summary>
        ILog log = Common.Logging.Classes.LogfileManager.Instance.GetCurrentClassLogger();

        public menuItemText()
        {
            InitializeComponent();
            // With m_bYellow false, the first InitIcon picks a dark grey style for the field's
            // default command.
            m_bYellow = false;
            InitIcon();
        }
        
        /// <summary>
        /// Yellow picks the highlighted style, with a special one for autooptimize; otherwise
        /// selectall and unselectall get the small dark grey style.
        /// </summary>
        private void InitIcon()
        {
            if (m_bYellow)
            {
                // In yellow mode only autooptimize gets OptimizeButtonStyle; every other command
                // gets YellowButtonStyle.
                if ((MainCommands.autooptimize).Equals(m_MainCommand))
                {
                    button.Style = this.FindResource("OptimizeButtonStyle") as Style;
                }
                else
                {
                    button.Style = this.FindResource("YellowButtonStyle") as Style;
                }                
            }
            else
            {
                // Reads the property, which returns m_MainCommand, so it matches the yellow
                // branch.
                switch (MainCommand)
                {
                    case MainCommands.selectall:
                    case MainCommands.unselectall:
                        button.Style = this.FindResource("DarkGreyButtonStyleSmall") as Style;
                        break;
                    default:
                        button.Style = this.FindResource("DarkGreyButtonStyle") as Style;
                        break;
                }                
            }
        }

        private bool m_bYellow;
        public bool Yellow
        {
            get
            {
                return m_bYellow;
            }
            set
            {
                m_bYellow = value;
                InitIcon();
            }
        }

        private MainCommands m_MainCommand;
        public MainCommands MainCommand
        {
            get
            {
                return m_MainCommand;
            }
            set
            {
                m_MainCommand = value;
                // For MainCommands.none only the caption is cleared; the earlier style and
                // IsEnabled binding are left as they are.
                if (!(MainCommands.none).Equals(m_MainCommand))
                {
                    try
                    {
                        // If the translation, the binding or InitIcon throws, the remaining steps
                        // are skipped and the catch runs.
                        button.Content = Globals.GetMenuTranslationObject(m_MainCommand, button, ContentControl.ContentProperty);
                        if (!DesignerProperties.GetIsInDesignMode(this)) this.SetBinding(UserControl.IsEnabledProperty, MainWindow.Instance.getBindingFromCommand(m_MainCommand));
                        InitIcon();
                    }
                    catch (Exception ex)
                    {
                        log.Exception(ex);
                        // An empty caption stands in for the failed translation; the command set
                        // above stays stored.
                        button.Content = "";
                    }
                }
                else button.Content = "";
            }
        }

        #region Event Handlers

        private void button_Click(object sender, EventArgs e)
        {
            // Uses the stored command even when the caption was cleared after an error.
            MainWindow.Instance.HandleMainCommands(m_MainCommand);
        }
        #endregion
    }
}
