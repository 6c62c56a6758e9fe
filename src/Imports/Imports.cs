/*
 * Declares kernel32's OpenProcess and CloseHandle for P/Invoke; a handle from OpenProcess is
 * released with CloseHandle.
 */
using System;
using System.Runtime.InteropServices;

namespace AntiLoggerGlobal.Imports
{
    /// <summary>
    /// Native calls from kernel32.
    /// </summary>
    public static class Imports
    {
        [DllImport("kernel32.dll")]
        public static extern IntPtr OpenProcess(int dwDesiredAccess, bool bInheritHandle, int dwProcessId);

        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);
    }
}
