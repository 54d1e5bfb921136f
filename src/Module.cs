/*
 * Main passes zero handles to WinMain, which runs the bookcatalog.Form1 window's message loop on
 * an STA thread and then returns 0.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using LicenseProtection;

internal class Module {
    [STAThread]
    public static int Main() {
        return WinMain(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0);
    }

    public static int WinMain(IntPtr hInstance, IntPtr hPrevInstance, IntPtr lpCmdLine, int nCmdShow) {
        System.Windows.Forms.Application.Run(new bookcatalog.Form1());
        return 0;
    }
}
