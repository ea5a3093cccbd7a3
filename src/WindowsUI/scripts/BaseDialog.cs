/*
 * Defines BaseDialog, a Window subclass whose constructor only calls the base one.
 */
using System.Windows;

namespace WindowsUI.scripts
{
    public class BaseDialog : Window
    {
        public BaseDialog() : base()
        {
        }
    }
}
