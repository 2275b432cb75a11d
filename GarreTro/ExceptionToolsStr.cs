/*
 * Formats an exception and its direct inner exception into a text report, and can append that
 * report to a file under a banner and a timestamp. The UnhandledExceptionEventArgs overloads
 * unwrap ExceptionObject and forward to the Exception overloads. They return null when that object
 * is not an Exception.
 */
using System;
using System.IO;
using System.Text;

namespace GarreTro
{
    public static class ExceptionToolsStr
    {
        /// <summary>
        /// In this class the choice only affects whether DumpStr writes to the file: File, Both and
        /// their aliases write, while MsgBox and its alias only return the text.
        /// </summary>
        public enum DumpType
        {
            File,
            MsgBox,
            Both,

            // The names that ExceptionTools and ApplicationEx use: Exception only appends the
            // report to the file, MsgBoxException only shows it in a message box, and
            // MsgBoxExitProgram does both.
            Exception = File,
            MsgBoxException = MsgBox,
            MsgBoxExitProgram = Both,
        }

        public static string DumpStr( Exception e, bool isTerminating = false)
        {
            if( e == null )
            {
                return null;
            }

            // Only the direct inner exception is reported; anything nested deeper is left out.
            Exception inner = e.InnerException;

            StringBuilder builder = new StringBuilder();
            builder.AppendLine( $"Terminating: {isTerminating}" );
            builder.AppendLine( e.Message );
            builder.AppendLine( e.StackTrace );

            if( inner != null )
            {
                builder.AppendLine( "----------------------" );
                builder.AppendLine( inner.Message );
                builder.AppendLine( inner.StackTrace );
            }

            return builder.ToString();
        }

        public static string DumpStr(UnhandledExceptionEventArgs ea, bool isTerminating=false)
        {
            Exception e = ea.ExceptionObject as Exception;

            // The flag written into the report is taken from ea.IsTerminating.
            return e != null ? DumpStr(e, ea.IsTerminating) : null;
        }

        public static string DumpStr(Exception e, bool isTerminating, DumpType dumpType, string path= null )
        {
            string msg =  DumpStr( e, isTerminating );

            // Without a path nothing is written, but the formatted text is still returned.
            if( ( dumpType == DumpType.File || dumpType == DumpType.Both ) && ( path != null ) )
            {
                StringBuilder builder = new StringBuilder();

                builder.AppendLine(
                    "==============================================================================================================================================" );
                builder.AppendLine(
                    "==============================================================================================================================================" );
                builder.AppendLine( DateTime.Now.ToString() );
                builder.AppendLine( "----------------------" );
                builder.Append( msg );

                // AppendAllText creates the file when it is missing and otherwise adds to its end,
                // so reports accumulate. I/O errors propagate to the caller.
                File.AppendAllText( path, builder.ToString() );
            }

            return msg;
        }

        public static string DumpStr(UnhandledExceptionEventArgs ea, DumpType dumpType, string fileName = null)
        {
            Exception e = ea.ExceptionObject as Exception;

            return e != null ? DumpStr(e, ea.IsTerminating, dumpType, fileName) : null;
        }
    }
}
