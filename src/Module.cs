using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using LicenseProtection;

internal class Module {
    public static int WinMain(IntPtr hInstance, IntPtr hPrevInstance, IntPtr lpCmdLine, int nCmdShow) {
        System.Threading.Thread.CurrentThread.ApartmentState = System.Threading.ApartmentState.STA;
        System.Windows.Forms.Application.Run(new bookcatalog.Form1());
        return 0;
    }
}
