using System;
using System.Windows;

namespace GarreTro {
    public static class ExceptionTools {
        public static void Dump(UnhandledExceptionEventArgs ea, ExceptionToolsStr.DumpType dumpType, string fileName) {
            // Non-Exception objects thrown from other languages are silently ignored.
            if (ea.ExceptionObject is Exception e) Dump(e, ea.IsTerminating, dumpType, fileName);
        }

        public static void Dump(Exception e, bool isTerminating, ExceptionToolsStr.DumpType dumpType, string fileName) {
            // DumpStr appends the report to the file for File and Both; MsgBox and Both show it in a
            // message box.
            string msg = ExceptionToolsStr.DumpStr(e, isTerminating, dumpType, fileName);
            if (dumpType == ExceptionToolsStr.DumpType.MsgBoxException || dumpType == ExceptionToolsStr.DumpType.MsgBoxExitProgram) {
                MessageBox.Show(msg);
            }
        }
    }
}
