/*
 * Borderless window whose code-behind only loads its markup through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using StarcraftCalendar.Class;

namespace StarcraftCalendar.Windows
{
    public partial class ContextMenu : Window
    {
        public ContextMenu()
        {
            InitializeComponent();
        }
    }
}
