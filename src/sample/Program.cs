/*
 * Runs the Windows Forms message loop on an STA thread, with loopForm as its window.
 */
using System;
using System.Windows.Forms;

namespace sample
{
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new loopForm());
        }
    }
}
