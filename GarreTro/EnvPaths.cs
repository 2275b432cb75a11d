using System;
using static System.Environment;

namespace GarreTro {
    /// <summary>
    /// Each property asks the system again on every read, so nothing is cached.
    /// </summary>
    public static class EnvPaths {
        ///<summary>The file system directory that serves as a common repository for application-specific data for the current roaming user.</summary>
        public static string AppDataRoaming => GetFolderPath(SpecialFolder.ApplicationData);

        ///<summary>The file system directory that serves as a data repository for local (nonroaming) applications.</summary>
        public static string AppDataLocal => GetFolderPath(SpecialFolder.LocalApplicationData);

        ///<summary>The user's profile folder. Applications should not create files or folders at this level; they should put their data under the locations referred to by ApplicationData.</summary>
        public static string UserFolder => GetFolderPath(SpecialFolder.UserProfile);

        ///<summary>The file system directory that serves as a common repository for application-specific data that is used by all users.</summary>
        public static string ProgramData => GetFolderPath(SpecialFolder.CommonApplicationData);

        ///<summary>The Windows directory or SYSROOT. This corresponds to the %windir% or %SYSTEMROOT% environment variables.</summary>
        public static string Windows => GetFolderPath(SpecialFolder.Windows);

        ///<summary>The Windows System folder.</summary>
        public static string System => GetFolderPath(SpecialFolder.System);

        ///<summary>The x86 Windows System folder.</summary>
        public static string SystemX86 => GetFolderPath(SpecialFolder.SystemX86);

        ///<summary>On a 64-bit system this is ProgramFilesX86, otherwise ProgramFiles.</summary>
        public static string ProgramFilesPath => Is64BitOperatingSystem ? GetFolderPath(SpecialFolder.ProgramFilesX86) : GetFolderPath(SpecialFolder.ProgramFiles);

        ///<summary>The program files folder.</summary>
        public static string ProgramFiles => GetFolderPath(SpecialFolder.ProgramFiles);

        ///<summary>The x86 program files folder.</summary>
        public static string ProgramFilesX86 => GetFolderPath(SpecialFolder.ProgramFilesX86);

        ///<summary>A folder for components that are shared across applications, also known as CommonFilesDir.
        ///This special folder is supported in Windows Server 2008, Windows Vista, Windows Server 2003 and Windows XP:  This value is not supported.</summary>
        public static string CommonProgramFiles => GetFolderPath(SpecialFolder.CommonProgramFiles);

        ///<summary>A folder for components that are shared across applications, also known as CommonFilesDir.
        ///This special folder is supported in Windows Server 2008, Windows Vista, Windows Server 2003 and Windows XP:  This value is not supported.</summary>
        public static string CommonProgramFilesX86 => GetFolderPath(SpecialFolder.CommonProgramFilesX86);

        ///<summary>The directory that contains the user's program groups.</summary>
        public static string ProgramsGroup => GetFolderPath(SpecialFolder.Programs);

        ///<summary>The directory that corresponds to the user's Startup program group. The system starts these programs whenever any user logs onto Windows NT or starts Windows 95.</summary>
        public static string StartupFolder => GetFolderPath(SpecialFolder.Startup);

        ///<summary>The directory that contains the Start menu items.</summary>
        public static string StartMenu => GetFolderPath(SpecialFolder.StartMenu);

        ///<summary>A file system directory that contains the directories for the common program groups that appear on the Start menu for all users. This folder is valid only for Windows NT systems.</summary>
        public static string ProgramsGroupCommon => GetFolderPath(SpecialFolder.CommonPrograms);

        ///<summary>A file system directory that corresponds to the Startup program group for all users. The system starts these programs whenever any user starts Windows NT or starts Windows 95 and someone logs on. This folder is valid only for Windows NT systems.</summary>
        public static string StartupCommon => GetFolderPath(SpecialFolder.CommonStartup);

        ///<summary>A file system directory that contains the programs and folders that appear on the Start menu for all users. This directory is valid only for Windows NT systems.</summary>
        public static string StartMenuCommon => GetFolderPath(SpecialFolder.CommonStartMenu);

        ///<summary>The directory that serves as a common repository for the user's favorite items.</summary>
        public static string Favorites => GetFolderPath(SpecialFolder.Favorites);

        ///<summary>The directory that contains the user's most recently used documents.</summary>
        public static string RecentDocuments => GetFolderPath(SpecialFolder.Recent);

        ///<summary>The directory that contains the Send To menu items.</summary>
        public static string SendTo => GetFolderPath(SpecialFolder.SendTo);

        ///<summary>A virtual folder that contains icons for the fonts installed on the system.</summary>
        public static string Fonts => GetFolderPath(SpecialFolder.Fonts);

        ///<summary>The file system directory that contains resource data.</summary>
        public static string Resources => GetFolderPath(SpecialFolder.Resources);

        ///<summary>The file system directory that contains localized resource data.</summary>
        public static string LocalizedResources => GetFolderPath(SpecialFolder.LocalizedResources);

        ///<summary>The directory used to physically store file objects on the desktop (should not be confused with the desktop folder itself).</summary>
        public static string Desktop => GetFolderPath(SpecialFolder.DesktopDirectory);

        ///<summary>The file system directory that serves as a common repository for documents.</summary>
        public static string Documents => GetFolderPath(SpecialFolder.MyDocuments);

        ///<summary>The file system directory that serves as a common repository for document templates.</summary>
        public static string Templates => GetFolderPath(SpecialFolder.Templates);

        ///<summary>The file system directory containing administrative tools for the current user. Valid only for Windows 2000 and Windows XP systems.</summary>
        public static string AdminTools => GetFolderPath(SpecialFolder.AdminTools);

        ///<summary>The file system directory that contains files and folders that appear on the desktop for all users. Valid only for Windows NT systems.</summary>
        public static string DesktopCommon => GetFolderPath(SpecialFolder.CommonDesktopDirectory);

        ///<summary>The file system directory that serves as a common repository for documents for all users. Valid only for Windows NT systems.</summary>
        public static string DocumentsCommon => GetFolderPath(SpecialFolder.CommonDocuments);

        ///<summary>The file system directory that serves as a common repository for document templates for all users. Valid only for Windows NT systems.</summary>
        public static string TemplatesCommon => GetFolderPath(SpecialFolder.CommonTemplates);

        ///<summary>The file system directory containing administrative tools for all users of the computer. Valid only for Windows 2000 and Windows XP systems.</summary>
        public static string AdminToolsCommon => GetFolderPath(SpecialFolder.CommonAdminTools);

        ///<summary>The file system directory that serves as a common repository for music files.</summary>
        public static string Music => GetFolderPath(SpecialFolder.MyMusic);

        ///<summary>The file system directory that serves as a common repository for image files.</summary>
        public static string Pictures => GetFolderPath(SpecialFolder.MyPictures);

        ///<summary>The file system directory that serves as a common repository for video files.</summary>
        public static string Videos => GetFolderPath(SpecialFolder.MyVideos);

        ///<summary>The file system directory that serves as a repository for music files common to all users.</summary>
        public static string MusicCommon => GetFolderPath(SpecialFolder.CommonMusic);

        ///<summary>The file system directory that serves as a repository for image files common to all users.</summary>
        public static string PicturesCommon => GetFolderPath(SpecialFolder.CommonPictures);

        ///<summary>The file system directory that serves as a repository for video files common to all users.</summary>
        public static string VideosCommon => GetFolderPath(SpecialFolder.CommonVideos);

        ///<summary>The file system directory that contains shortcuts to network printers.</summary>
        public static string PrinterShortcuts => GetFolderPath(SpecialFolder.PrinterShortcuts);

        ///<summary>The network folder. This corresponds to the %NETWORKSHORTCUTS% environment variable.</summary>
        public static string NetworkShortcuts => GetFolderPath(SpecialFolder.NetworkShortcuts);

        ///<summary>The file system directory that serves as a common repository for Internet cache data.</summary>
        public static string InternetCache => GetFolderPath(SpecialFolder.InternetCache);

        ///<summary>The file system directory that serves as a common repository for temporary Internet cookies.</summary>
        public static string Cookies => GetFolderPath(SpecialFolder.Cookies);

        ///<summary>The file system directory that serves as a common repository for Internet history items.</summary>
        public static string History => GetFolderPath(SpecialFolder.History);

        ///<summary>This value is recognized in Windows Vista for backward compatibility, but the special folder itself is no longer used.</summary>
        public static string CommonOemLinks => GetFolderPath(SpecialFolder.CommonOemLinks);

        ///<summary>The file system directory that acts as a staging area for files waiting to be written to CD. A typical path is C:\Documents and Settings\username\Local Settings\Application Data\Microsoft\CD Burning.</summary>
        public static string CDBurning => GetFolderPath(SpecialFolder.CDBurning);

        /// <summary>
        /// Logs every folder for manual inspection. Unsupported folders come back as an empty
        /// string rather than throwing.
        /// </summary>
        public static void Test() {
            Logger.LogSuccess("AppDataRoaming:        " + AppDataRoaming);
            Logger.LogSuccess("AppDataLocal:          " + AppDataLocal);
            Logger.LogSuccess("UserFolder:            " + UserFolder);
            Logger.LogSuccess("ProgramData:           " + ProgramData);

            Logger.Log("");

            Logger.LogSuccess("Windows:               " + Windows);
            Logger.LogSuccess("System:                " + System);
            Logger.LogSuccess("SystemX86:             " + SystemX86);


            Logger.Log("");

            Logger.LogSuccess("ProgramFiles:          " + ProgramFiles);
            Logger.LogSuccess("ProgramFilesX86:       " + ProgramFilesX86);
            Logger.LogSuccess("CommonProgramFiles:    " + CommonProgramFiles);
            Logger.LogSuccess("CommonProgramFilesX86: " + CommonProgramFilesX86);

            Logger.Log("");

            Logger.LogSuccess("ProgramsGroup:         " + ProgramsGroup);
            Logger.LogSuccess("Startup:               " + StartupFolder);
            Logger.LogSuccess("StartMenu:             " + StartMenu);
            Logger.LogSuccess("ProgramsGroupCommon:   " + ProgramsGroupCommon);
            Logger.LogSuccess("StartupCommon:         " + StartupCommon);
            Logger.LogSuccess("StartMenuCommon:       " + StartMenuCommon);

            Logger.Log("");

            Logger.LogSuccess("Favorites:             " + Favorites);
            Logger.LogSuccess("RecentDocuments:       " + RecentDocuments);
            Logger.LogSuccess("SendTo:                " + SendTo);
            Logger.LogSuccess("Fonts:                 " + Fonts);
            Logger.LogSuccess("Resources:             " + Resources);
            Logger.LogSuccess("LocalizedResources:    " + LocalizedResources);

            Logger.Log("");

            Logger.LogSuccess("Desktop:               " + Desktop);
            Logger.LogSuccess("Documents:             " + Documents);
            Logger.LogSuccess("Templates:             " + Templates);
            Logger.LogSuccess("AdminTools:            " + AdminTools);
            Logger.LogSuccess("DesktopCommon:         " + DesktopCommon);
            Logger.LogSuccess("DocumentsCommon:       " + DocumentsCommon);
            Logger.LogSuccess("TemplatesCommon:       " + TemplatesCommon);
            Logger.LogSuccess("AdminToolsCommon:      " + AdminToolsCommon);

            Logger.Log("");

            Logger.LogSuccess("Music:                 " + Music);
            Logger.LogSuccess("Pictures:              " + Pictures);
            Logger.LogSuccess("Videos:                " + Videos);
            Logger.LogSuccess("MusicCommon:           " + MusicCommon);
            Logger.LogSuccess("PicturesCommon:        " + PicturesCommon);
            Logger.LogSuccess("VideosCommon:          " + VideosCommon);

            Logger.Log("");

            Logger.LogSuccess("PrinterShortcuts:      " + PrinterShortcuts);
            Logger.LogSuccess("NetworkShortcuts:      " + NetworkShortcuts);
            Logger.LogSuccess("InternetCache:         " + InternetCache);
            Logger.LogSuccess("Cookies:               " + Cookies);
            Logger.LogSuccess("History:               " + History);

            Logger.Log("");

            Logger.LogSuccess("CommonOemLinks:        " + CommonOemLinks);
            Logger.LogSuccess("CDBurning:             " + CDBurning);
        }
    }
}
