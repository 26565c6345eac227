/*
 * Holds the process return code that the form copies into Environment.ExitCode.
 */
using System;
using System.Windows.Forms;

namespace JalbeLio
{
    class Module1
    {
        public static int iRetVal;

        /// <summary>
        /// Starts the program: runs Form1 until it closes.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new Form1());
        }
    }
}
