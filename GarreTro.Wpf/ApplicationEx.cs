/*
 * Sets up per-user state for a desktop program. It chooses and creates the user data folder and
 * derives the log and exception file paths from the executable name. It scans the command line for
 * an update-restart flag, creates a SingleInstanceProcess keyed on the app name, and hooks
 * unhandled exceptions so each one is written to the exception file. GetDefaultBaseDir picks the
 * folder and may move or delete older folders, and the first constructor runs it before any
 * property is set. Static helpers reach the running instance by reflection on Application.Current
 * and fall back to a folder the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Windows;

using static GarreTro.ExceptionTools;
using static GarreTro.ExceptionToolsStr;

namespace GarreTro {
    public class ApplicationEx : IDisposable {
        /// <summary>
        /// These defaults are shared by the first constructor and GetDefaultBaseDir, so both
        /// resolve the same folder when called without arguments.
        /// </summary>
        private const bool m_defUseAppData = true;
        private const bool m_defForceOldSystem = false;

        public string AppName { get; }
        public string BaseTitle { get; }
        public string Title { get; }
        public string UserPath { get; }
        public string UserBasePath { get; }
        public string LogFilePath { get; }
        public string ExceptionPath { get; }
        public string UpdateRestartArg { get; }
        public SingleInstanceProcess SingleInstance { get; }
        public bool IsFirstInstance => SingleInstance?.IsFirstInstance ?? false;
        /// <summary>
        /// Queries the current Windows identity on every read; the result is not cached.
        /// </summary>
        public static bool IsAdministrator => IsInRole(WindowsBuiltInRole.Administrator);

        public string[] Args { get; }
        public int NumArgs => Args.Length;
        public bool HasArgs => Args.Length > 0;
        public bool WasUpdated { get; }

        /// <summary>
        /// Chains to the main constructor with the folder from GetDefaultBaseDir, so any folder
        /// migration happens before AppName or the paths are set.
        /// </summary>
        public ApplicationEx(bool useAppData = m_defUseAppData, bool forceOldSystem = m_defForceOldSystem, string? baseTitle = null)
            : this(GetDefaultBaseDir(useAppData, forceOldSystem), GetDefaultFileName(), baseTitle) { }


        private readonly object m_disposeLock = new object();
        public ApplicationEx(string filePath, string? fileNamePrefix = null, string? baseTitle = null) {
            AppName = fileNamePrefix ?? GetDefaultFileName();
            BaseTitle = baseTitle ?? AppName;
            // For example, BaseTitle "Foo" in an elevated process gives "Foo - (admin)".
            Title = IsAdministrator ? BaseTitle + " - (admin)" : BaseTitle;
            UserPath = filePath;
            // Holds the parent of UserPath; in the default AppData layout this is the team folder.
            UserBasePath = System.IO.Path.GetDirectoryName(filePath);
            LogFilePath = PathTools.Join(UserPath, AppName + ".log");
            ExceptionPath = PathTools.Join(UserPath, AppName + "_Exceptions.txt");
            // For an executable named "Foo" the flag is "--Foo_WasUpdated_Flag".
            UpdateRestartArg = "--" + AppName + "_WasUpdated_Flag";
            WasUpdated = false;

            List<string> argsList = new();
            // Skip(1) drops the executable path, which GetCommandLineArgs puts first.
            foreach (string arg in Environment.GetCommandLineArgs().Skip(1)) {
                argsList.Add(arg);
                // The comparison is case-sensitive. The flag itself stays in Args, and every
                // argument after it is left out.
                if (string.Compare(arg, UpdateRestartArg, false) == 0) {
                    WasUpdated = true;
                    break;
                }
            }

            Args = argsList.ToArray();

            string mutexName = AppName + ".SingleAppInstance.Dbg";
            // IsFirstInstance reads from this object; it is created before the exception handler
            // is attached.
            SingleInstance = new SingleInstanceProcess(mutexName, true);

            // Sends each unhandled exception in the app domain to Dump with ExceptionPath.
            if (AppDomain.CurrentDomain != null) AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException ;

            // Created last, so the log and exception files both point into an existing folder once
            // construction finishes.
            System.IO.Directory.CreateDirectory(UserPath);
        }
        
        public static string GetDefaultFileName() {
            return PathTools.GetExeNameNoExt();
        }

        /// <summary>
        /// Determines the folder for storing user session information, moving older folders into the new location.
        /// </summary>
        /// <param name="useAppData">Use the roaming application data folder, migrating older folders into it.</param>
        /// <param name="forceOldSystem">
        /// Force files to be stored under the user's home path.
        /// </param>
        /// <returns>The directory to save user profiles and settings</returns>
        public static string GetDefaultBaseDir(bool useAppData = m_defUseAppData, bool forceOldSystem = m_defForceOldSystem) {
            // Returns the profile folder itself, not a subfolder, and moves nothing.
            if (forceOldSystem) return EnvPaths.UserFolder;

            string Dev_Dir = "GarreTro Development Team";

            string exeName = PathTools.GetExeNameNoExt();
            string oldPath = PathTools.Join(EnvPaths.UserFolder, exeName);
            string oldAppDataPath = PathTools.Join(EnvPaths.AppDataRoaming, exeName);
            string oldDevPath = PathTools.Join(EnvPaths.AppDataRoaming, Dev_Dir);
            // Target layout: AppData\Roaming\GarreTro Development Team\<exe>.
            string newPath = PathTools.Join(oldDevPath, exeName);

            bool oldExists = Directory.Exists(oldPath);
            bool oldAppExists = Directory.Exists(oldAppDataPath);
            bool newExists = Directory.Exists(newPath);

            if (useAppData) {
                if (newExists) {
                    // When the new folder already exists, the older folders are deleted rather
                    // than merged into it.
                    if (oldExists) PELRAVELDirectory.ForceDelete(oldPath);
                    if (oldAppExists) PELRAVELDirectory.ForceDelete(oldAppDataPath);

                } 

                // If both older folders exist and the new one does not, the home-folder copy is
                // moved and the roaming copy stays; on the next call newExists is true, so that
                // roaming copy is deleted.
                if (oldExists && (!newExists)) {
                    // Creates the parent first, since Directory.Move needs the destination's
                    // parent to exist.
                    Directory.CreateDirectory(oldDevPath);
                    Directory.Move(oldPath, newPath);

                } else if (oldAppExists && (!newExists)) {
                    Directory.CreateDirectory(oldDevPath);
                    Directory.Move(oldAppDataPath, newPath);
                }

                return newPath;

            } else { 
                // Without AppData, the older locations win in this order: home folder, then
                // roaming, then new. Nothing is created or moved, and newPath is returned even
                // when it does not exist.
                if (oldExists) return oldPath;
                if (oldAppExists) return oldAppDataPath;
                if (newExists) return newPath;

                return newPath;
            }
        }

        public bool CreateLogFilePath() {
            // A null directory, as for a root path, becomes "" so the check below returns false.
            string logPath = Path.GetDirectoryName(LogFilePath) ?? "";
            if (!string.IsNullOrWhiteSpace(logPath)) {
                Directory.CreateDirectory(logPath);
                return Directory.Exists(logPath);
            }
            return false;
        }

        private static PropertyInfo? GetProperty(object? obj, Type propertyType) {
            Type? type = obj?.GetType();
            // Matches on the full type name rather than Type identity, and returns the first such
            // public property.
            return type?.GetProperties().FirstOrDefault(p => p.PropertyType.FullName == propertyType.FullName);
        }

        private static PropertyInfo? GetProperty(object? obj, string propertyName, Type propertyType) {
            Type? type = obj?.GetType();
            PropertyInfo? propInfo = type?.GetProperty(propertyName);
            // Requires an exact type match, so a property whose type only derives from
            // propertyType is rejected.
            if ((propInfo == null) || (propInfo.PropertyType != propertyType)) return null;

            return propInfo;
        }

        private static PropertyInfo? GetAppExInst() {

            // Yields null when Application.Current is null or has no property of type
            // ApplicationEx.
            return GetProperty(Application.Current, typeof(ApplicationEx));
        }


        public static string GetStringProperty(string propertyName) {

            PropertyInfo? propInfoApp = GetAppExInst();
            if (propInfoApp == null) return string.Empty;
            // Reads the property with a null target, that is, as a static property.
            object? instance = propInfoApp.GetValue(null);
            if (instance == null) return string.Empty;

            PropertyInfo? propInfo = GetProperty(instance, propertyName, typeof(string));
            if (propInfo == null) return string.Empty;

            object? retVal = propInfo.GetValue(instance);

            // Every failed lookup along the way gives an empty string, never null.
            return retVal as string ?? string.Empty ;
        }

        public static string GetFilePath(string userFolder) {
            string userPath = GetStringProperty("UserPath");
            // An empty UserPath, meaning no instance was reachable, falls back to the caller's
            // folder.
            return string.IsNullOrEmpty(userPath) ? userFolder : userPath;
        }

        public static string BuildFromBasePath(string userFolder, params string[] args) {
            string userPath = GetFilePath(userFolder);

            // For example, userPath "U" with args "a", "b" becomes JoinToPath(JoinToPath("U",
            // "a"), "b").
            return args.Aggregate(userPath, (current, elem) => PathTools.JoinToPath(current, elem));
        }

        private static bool IsInRole(WindowsBuiltInRole role) {
            using WindowsIdentity user = WindowsIdentity.GetCurrent();
            var userPrincipal = new WindowsPrincipal(user);
            return userPrincipal.IsInRole(role);
        }

        #region IDisposable
        /// <summary>
        /// DumpType.Exception appends the report to ExceptionPath and shows no message box.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {
            Dump(e, DumpType.Exception, ExceptionPath);
        }

        /// <summary>
        /// The lock serialises concurrent Dispose calls. SingleInstance is released only on the
        /// explicit Dispose path, so the finalizer path releases nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            lock (m_disposeLock) {
                if (disposing) {
                    // dispose-only, i.e. non-finalizable logic
                    SingleInstance?.Dispose();
                }
            }
        }

        ~ApplicationEx() {
            Dispose(false);
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
