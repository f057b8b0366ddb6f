/*
 * Finds .mcm application files on disk and hands them out as cached, sorted lists of MCMFile
 * objects. A user's own list comes from a directory looked up for that user in a database table.
 * If none is found, it falls back to a configured folder under a home path read from the registry.
 * The production and development linked lists come from configured folders under the same home
 * path. Each loader walks its directory tree recursively, builds one MCMFile per file with a
 * display name and sorts the result. The user list is one shared cache tied to the last user who
 * loaded it, while the linked lists load on first use and are refreshed only by RepopulateFiles.
 */
#region References

using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI;
using ComponentArt.Web.UI;
using Microsoft.Win32;
using MCM_application_editor;
using MCM_application_editor.Classes;

#endregion

namespace Alrerel.Common
{
    /// <summary>
    /// All state is static and shared by every request; the application list is read and rebuilt
    /// under one lock.
    /// </summary>
    public class MCMFileManager
    {
        private static readonly object sync = new object();
        /// <summary>
        /// Holds the list for whichever user loaded it last; lastUser, set at the start of each
        /// load, records who that was.
        /// </summary>
        private static ArrayList mcmFiles;
        private static ArrayList productionLinkedFiles;
        private static ArrayList developmentLinkedFiles;
        private static string lastUser;

        private MCMFileManager()
        {
        }

        public static ArrayList GetMCMFiles(string username)
        {
            lock (sync)
            {
                // A request from a different user rebuilds the shared list, so if user A loads,
                // then B, A's next call loads again.
                if (NeedToRetrieveFiles(username))
                    mcmFiles = GetMCMFilesFromAppDirectory(username);

                return mcmFiles;
            }
        }

        public static ArrayList GetLinkedProductionMCMFiles()
        {
            // Loaded on the first call and kept until RepopulateFiles replaces it; this path takes
            // no lock.
            if (productionLinkedFiles == null)
                productionLinkedFiles =
                    GetLinkedMCMFilesFromLinkedAppDirectory("MCMLinkedProductionApplicationRoot");

            return productionLinkedFiles;
        }

        public static ArrayList GetLinkedDevelopmentMCMFiles()
        {
            if (developmentLinkedFiles == null)
                developmentLinkedFiles =
                    GetLinkedMCMFilesFromLinkedAppDirectory("MCMLinkedDevelopmentApplicationRoot");

            return developmentLinkedFiles;
        }

        public static void RepopulateFiles(string username)
        {
            // Only the user list is rebuilt under sync; the two linked lists are reloaded after
            // the lock is released.
            lock (sync)
                mcmFiles = GetMCMFilesFromAppDirectory(username);
            productionLinkedFiles =
                GetLinkedMCMFilesFromLinkedAppDirectory("MCMLinkedProductionApplicationRoot");
            developmentLinkedFiles =
                GetLinkedMCMFilesFromLinkedAppDirectory("MCMLinkedDevelopmentApplicationRoot");
        }

        public static MCMFile GetFileById(int id, string username)
        {
            lock (sync)
            {
                if (NeedToRetrieveFiles(username))
                    mcmFiles = GetMCMFilesFromAppDirectory(username);

                foreach (MCMFile file in mcmFiles)
                    if (file.Id == id)
                        return file;

                return null;
            }
        }

        public static MCMFile GetApplicationFileByName(string name, string username)
        {
            lock (sync)
            {
                if (NeedToRetrieveFiles(username))
                    RepopulateFiles(username);

                foreach (MCMFile f in mcmFiles)
                    if (f.Name.Equals(name))
                        return f;

                return null;
            }
        }

        public static MCMFile GetLinkedFileByName(string name,
                                                  LinkedFileLocation location)
        {
            // Reads whichever linked list was last stored and does not load it itself, so one of
            // the linked getters or RepopulateFiles must have run first.
            ArrayList files =
                (location == LinkedFileLocation.Production ? productionLinkedFiles : developmentLinkedFiles);

            foreach (MCMFile file in files)
                if (file.Name.Equals(name))
                    return file;

            return null;
        }

        private static bool NeedToRetrieveFiles(string username)
        {
            // The null check comes first, so lastUser is only compared once a load has set it.
            if (mcmFiles == null)
                return true;
            else if (!lastUser.Equals(username))
                return true;

            return false;
        }

        private static ArrayList GetMCMFilesFromAppDirectory(string username)
        {
            lastUser = username;

            ArrayList mcmFiles = new ArrayList();
            string appRoot = GetApplicationRootDirectory(username);
            if (appRoot.Length > 0)
                AddApplicationFilesToArrayList(mcmFiles, appRoot, false);
            else
                throw new ApplicationException(
                    "MCM application root directory is not specified.  Add the MCMApplication root to the web.config file.");

            // Sort uses the MCMFile items' own comparison, so the directory walk order is not
            // kept.
            mcmFiles.Sort();
            return mcmFiles;
        }

        private static ArrayList GetLinkedMCMFilesFromLinkedAppDirectory(string configKey)
        {
            ArrayList mcmFiles = new ArrayList();
            // GetApplicationHome ends with a backslash, so the config value is a path relative to
            // the home folder.
            string appRoot = GetApplicationHome() + ConfigurationSettings.AppSettings[configKey];
            if (appRoot.Length > 0)
                AddApplicationFilesToArrayList(mcmFiles, appRoot, true);
            else
                throw new
                    ApplicationException(String.Format("The MCM linked application directory is not specified.  Add the {0} app setting to the web.config file.",
                                                       configKey));

            mcmFiles.Sort();
            return mcmFiles;
        }


        // Returns expanded path if variables are set for the user, default app dir otherwise
        private static string GetApplicationRootDirectory(string username)
        {
          string  appDir = string.Empty;
          string logConn = ConfigurationSettings.AppSettings["UserLogConnectionString"];
          // User log based on network name (domain\user), not user name
          // String slash must be doubled
          string sql = String.Format ("SELECT application_directory FROM user_config WHERE username='{0}'", 
                                      username.Replace("\\","\\\\").Replace("'", "''"));
          // The name is escaped by doubling backslashes and single quotes, so DOM\ab'c becomes
          // DOM\\ab''c inside the quoted literal.
          DataSet ds = OdbcHelper.ExecuteDataset (logConn, sql);
          // A DBNull value passes the null test, but Convert.ToString turns it into an empty
          // string. No table, no row or an empty value all end in the configured default root.
          if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows[0]["application_directory"] != null)
          	appDir = Convert.ToString (ds.Tables[0].Rows[0]["application_directory"]);
          if (appDir.Length == 0)
        	appDir = GetApplicationHome() + ConfigurationSettings.AppSettings["MCMApplicationRoot"];

          return appDir;
        }

        private static void AddApplicationFilesToArrayList(ArrayList mcmFiles, string directory, bool linkedFile)
        {
            string[] files = Directory.GetFiles(directory, "*.mcm");

            string fileName;
            foreach (string mcmFile in files)
            {
                fileName = CreateMCMFileName(mcmFile);
                // The display name capitalizes the first letter and turns underscores into spaces,
                // so order_entry becomes Order entry.
                mcmFiles.Add(new MCMFile(TreeNodeIdManager.NextId, fileName,
                                         (fileName.Substring(0, 1).ToUpper() + fileName.Substring(1).Replace("_", " ")),
                                         mcmFile, linkedFile));
            }

            string[] dirs = Directory.GetDirectories(directory);

            // Subdirectories are walked depth-first after the directory's own files, all with the
            // same linkedFile flag.
            foreach (string dir in dirs)
                AddApplicationFilesToArrayList(mcmFiles, dir, linkedFile);
        }
        
        /// <summary>
        /// Method only for getting the app file name without the file extension or directory info.
        /// </summary>
        private static string CreateMCMFileName(string filename)
        {
            int end = filename.LastIndexOf(".");
            int beginning = filename.LastIndexOfAny(new[] {'\\', '/'});
            // Extension and directory are both cut at the last '.' and the last separator, so
            // "C:\apps\order_entry.mcm" gives "order_entry"; a name with no extension makes end
            // less than beginning and Substring throws.
            return filename.Substring(beginning + 1, end - beginning - 1);
        }

        private static string GetApplicationHome()
        {
            // The key path is suffixed with the MCMVersion setting; the Home value gets a trailing
            // backslash so configured roots can be appended directly.
            string registryKey = "Software\\Metaphor Solutions\\MCM" + ConfigurationSettings.AppSettings["MCMVersion"];
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(registryKey))
                return key.GetValue("Home").ToString() + "\\";
        }
    }
}
