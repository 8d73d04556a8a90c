/*
 * Stand-in for Floe, the outside chat program that the tray application's Chat button starts from
 * Chat/Floe.exe beside its exe. It only shows that it was started.
 */
using System.Windows.Forms;

namespace Floe
{
    public static class Program
    {
        public static void Main()
        {
            MessageBox.Show("Chat client stand-in: the outside chat program is not part of this build.", "Floe");
        }
    }
}
