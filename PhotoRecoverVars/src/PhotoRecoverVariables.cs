/*
 * Collects user-facing status, error and exit texts, default folder paths, a site address and a
 * read size as public instance fields, so callers create one instance and read or overwrite its
 * values. Several messages have a matching field with a Title suffix. Values built with
 * Environment.NewLine or GetFolderPath are computed when each instance is constructed, so they
 * follow the running platform's line break and the current user's folders.
 */
using System;
using System.IO;

namespace PhotoRecoverVars
{
    public class PhotoRecoverVariables
    {
        public string OK_deviceUpdated = "USB device list updated";
        public string OK_deviceUpdatedZero = "USB device list updated but no devices found";
        public string OK_deviceSearching = "Please wait while I find some USB devices";
        public string OK_recoveryStarted = "Photo recovery started";
        public string OK_recoveryResume = "Photo recovery resumed";
        public string OK_recoverySuspend = "Use START or PAUSE buttons to resume recovery.";
        public string OK_abortMessage = "Recovery in progress, do you want to abort?";
        public string OK_abortMessageTitle = "Really abort?";
        public string OK_recoveryAbort = "Recovery Stopped";
        public string FAIL_deviceUpdateFail = "Error updating USB device list";

        /// <summary>
        /// Environment.NewLine splits the text into two lines, giving "\r\n" on Windows and "\n"
        /// elsewhere.
        /// </summary>
        public string ERROR_noDeviceSelected = "No device selected." + Environment.NewLine + "Please select a device from the left hand side first.";
        public string ERROR_noDeviceSelectedTitle = "No device error";

        public string ERROR_recoveryInProgress = "Photo recovery currently in progress." + Environment.NewLine + "Please stop the recovery process before attempting to start a new recovery process";
        public string ERROR_recoveryInProgressTitle = "Recovery in progress";

        public string ERROR_rawInit = "Error initialising device for read, please reinsert the device";
        public string ERROR_rawInitTitle = "Unable to access device";

        /// <summary>
        /// Two NewLines in a row leave a blank line before the closing reference line.
        /// </summary>
        public string ERROR_adminRights = "This application requires administrator rights to run." + Environment.NewLine
            + "This is due to the special way the application must read the memory card in order to recover the photos." + Environment.NewLine + Environment.NewLine
            + "For more details consult http://www.photorecover.example/photorecover.net/";
        public string ERROR_adminRightsTitle = "Administrator required";

        public string OK_suspendMessage = "Recover has been paused. Use the PAUSE or START buttons to resume.";
        public string OK_suspendMessageTitle = "Recovery paused";

        /// <summary>
        /// Path.DirectorySeparatorChar joins the personal folder and the subfolder name;
        /// DEFAULT_applicationDir below builds the identical path.
        /// </summary>
        public string DEFAULT_outputDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + @"PhotoRecover.NET";
        public string DEFAULT_applicationDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + @"PhotoRecover.NET";
        /// <summary>
        /// Nests two subfolders under the local application data folder, each joined with the
        /// platform separator.
        /// </summary>
        public string DEFAULT_User_LocalApps = Environment.GetFolderPath
            (Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + @"Selnoto.com" + Path.DirectorySeparatorChar + @"PhotoRecover.NET";

        /// <summary>
        /// Ends with a yes-or-no question, so the text reads as a prompt rather than a plain
        /// notice.
        /// </summary>
        public string exitApplication = "Thank you for using this application!" + Environment.NewLine + "I hope your photos have been successfully recovered." + Environment.NewLine + Environment.NewLine +
            "Please consider making a donation on my website to help cover the costs of hosting and so on." + Environment.NewLine + "Many thanks!" + Environment.NewLine + Environment.NewLine +
            "http://www.photorecover.example/photorecover.net" + Environment.NewLine + Environment.NewLine + "Would you like to go there now?";
        public string exitApplicationTitle = "Thank you!";

        public string appURL = "http://www.photorecover.example/photorecover.net/";

        /// <summary>
        /// Byte count per read, kept as a plain int so each instance can set its own value.
        /// </summary>
        public int readSize = 512;
    }
}
