namespace Check.R.Lanlerix.Properties {
    using System;
    
    
    /// <summary>
    ///  Класс ресурсов со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    public partial class Resources {
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на OfflineSync: Unable to check update server because path is not available.
        /// </summary>
        public static string SyncMsg_OfflineSyncPathNotAvailable {
            get {
                return ResourceManager.GetString("SyncMsg_OfflineSyncPathNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Error receiving {0} from update server: {1}.
        /// </summary>
        public static string SyncMsg_ReceivingFileError {
            get {
                return ResourceManager.GetString("SyncMsg_ReceivingFileError", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Getting update server config....
        /// </summary>
        public static string SyncMsg_RefreshingUpdateServerConfig {
            get {
                return ResourceManager.GetString("SyncMsg_RefreshingUpdateServerConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Error checking update server config changes: {0}.
        /// </summary>
        public static string SyncMsg_RefreshUpdateServerConfigError {
            get {
                return ResourceManager.GetString("SyncMsg_RefreshUpdateServerConfigError", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Rewriting activation code....
        /// </summary>
        public static string SyncMsg_RewritingActivationCode {
            get {
                return ResourceManager.GetString("SyncMsg_RewritingActivationCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Rewriting license....
        /// </summary>
        public static string SyncMsg_RewritingLicense {
            get {
                return ResourceManager.GetString("SyncMsg_RewritingLicense", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Error saving {0} on disk: {1}.
        /// </summary>
        public static string SyncMsg_SavingFileToDiskError {
            get {
                return ResourceManager.GetString("SyncMsg_SavingFileToDiskError", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Searching sync files....
        /// </summary>
        public static string SyncMsg_SearchingSyncFiles {
            get {
                return ResourceManager.GetString("SyncMsg_SearchingSyncFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Error sending sync report: {0}.
        /// </summary>
        public static string SyncMsg_SendingSyncReportError {
            get {
                return ResourceManager.GetString("SyncMsg_SendingSyncReportError", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Saved snapshot will not be loaded. Please use &quot;Full sync&quot; button to load snapshot.
        /// </summary>
        public static string SyncMsg_SnapshotWillNotBeLoaded {
            get {
                return ResourceManager.GetString("SyncMsg_SnapshotWillNotBeLoaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Starting sync by NEED_UPDATE_SETTINGS flag....
        /// </summary>
        public static string SyncMsg_StartingSyncByNeedUpdateFlag {
            get {
                return ResourceManager.GetString("SyncMsg_StartingSyncByNeedUpdateFlag", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Starting sync by schedule....
        /// </summary>
        public static string SyncMsg_StartingSyncBySchedule {
            get {
                return ResourceManager.GetString("SyncMsg_StartingSyncBySchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Starting sync client....
        /// </summary>
        public static string SyncMsg_StartingSyncClient {
            get {
                return ResourceManager.GetString("SyncMsg_StartingSyncClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на sync.
        /// </summary>
        public static string SyncMsg_Sync {
            get {
                return ResourceManager.GetString("SyncMsg_Sync", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Sync by schedule requested....
        /// </summary>
        public static string SyncMsg_SyncByScheduleRequested {
            get {
                return ResourceManager.GetString("SyncMsg_SyncByScheduleRequested", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Scheduler command: {0}.
        /// </summary>
        public static string SyncMsg_SyncCmd {
            get {
                return ResourceManager.GetString("SyncMsg_SyncCmd", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на {0} Sync test email was not sent.
        /// </summary>
        public static string SyncMsg_SyncEmailFailed {
            get {
                return ResourceManager.GetString("SyncMsg_SyncEmailFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на {0} Sync failed!.
        /// </summary>
        public static string SyncMsg_SyncFailed {
            get {
                return ResourceManager.GetString("SyncMsg_SyncFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Synchronisation will download: {0} file(s).
        /// </summary>
        public static string SyncMsg_SyncFilesCount {
            get {
                return ResourceManager.GetString("SyncMsg_SyncFilesCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на No files to download due to sync settings: {0}. Exceptions: {1}.
        /// </summary>
        public static string SyncMsg_SyncNotNeeded {
            get {
                return ResourceManager.GetString("SyncMsg_SyncNotNeeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Sync.
        /// </summary>
        public static string SyncMsg_SyncNotNeededForFile {
            get {
                return ResourceManager.GetString("SyncMsg_SyncNotNeededForFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Sync NOT needed for {0} due to the sync settings..
        /// </summary>
        public static string SyncMsg_SyncNotNeededForFileBySettings {
            get {
                return ResourceManager.GetString("SyncMsg_SyncNotNeededForFileBySettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Sync NOT needed for {0} file on disk..
        /// </summary>
        public static string SyncMsg_SyncNotNeededForFileOnDisk {
            get {
                return ResourceManager.GetString("SyncMsg_SyncNotNeededForFileOnDisk", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Sync service not available: {0}.
        /// </summary>
        public static string SyncMsg_SyncServiceNotAvailable {
            get {
                return ResourceManager.GetString("SyncMsg_SyncServiceNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на {0} Sync completed successfully.
        /// </summary>
        public static string SyncMsg_SyncSucceeded {
            get {
                return ResourceManager.GetString("SyncMsg_SyncSucceeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Updating benchmarks cache....
        /// </summary>
        public static string SyncMsg_UpdatingBenchmarksCache {
            get {
                return ResourceManager.GetString("SyncMsg_UpdatingBenchmarksCache", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Error updating benchmarks cache: {0}.
        /// </summary>
        public static string SyncMsg_UpdatingBenchmarksCacheError {
            get {
                return ResourceManager.GetString("SyncMsg_UpdatingBenchmarksCacheError", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Updating inventory cache....
        /// </summary>
        public static string SyncMsg_UpdatingInventoryCache {
            get {
                return ResourceManager.GetString("SyncMsg_UpdatingInventoryCache", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Error updating inventory cache: {0}.
        /// </summary>
        public static string SyncMsg_UpdatingInventoryCacheError {
            get {
                return ResourceManager.GetString("SyncMsg_UpdatingInventoryCacheError", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Please make sure that the system time is synchronized with the server time
        ///You can also update the system time by pressing &apos;Sync&apos; button on the left..
        /// </summary>
        public static string SyncRequired {
            get {
                return ResourceManager.GetString("SyncRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на At startup.
        /// </summary>
        public static string SyncSchedule_AtStartup {
            get {
                return ResourceManager.GetString("SyncSchedule_AtStartup", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Auto.
        /// </summary>
        public static string SyncSchedule_Auto {
            get {
                return ResourceManager.GetString("SyncSchedule_Auto", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Auto-offline.
        /// </summary>
        public static string SyncSchedule_AutoOffline {
            get {
                return ResourceManager.GetString("SyncSchedule_AutoOffline", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Manual.
        /// </summary>
        public static string SyncSchedule_Manual {
            get {
                return ResourceManager.GetString("SyncSchedule_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на 1) Last checkin: {0}
        ///2) Last update: {1}.
        /// </summary>
        public static string SyncScheduleDesc {
            get {
                return ResourceManager.GetString("SyncScheduleDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Manual | On demand.
        /// </summary>
        public static string SyncScheduleManual {
            get {
                return ResourceManager.GetString("SyncScheduleManual", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на SYNCHRONIZATION.
        /// </summary>
        public static string SyncScheduleTitle {
            get {
                return ResourceManager.GetString("SyncScheduleTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на SERVER CONNECTION.
        /// </summary>
        public static string SyncScheduleTitleDesc {
            get {
                return ResourceManager.GetString("SyncScheduleTitleDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Server.
        /// </summary>
        public static string SyncServer {
            get {
                return ResourceManager.GetString("SyncServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на failed: {0}.
        /// </summary>
        public static string SyncServerAddress {
            get {
                return ResourceManager.GetString("SyncServerAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на established.
        /// </summary>
        public static string SyncServerConnectionEstablished {
            get {
                return ResourceManager.GetString("SyncServerConnectionEstablished", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Server connection established.
        /// </summary>
        public static string SyncServerConnectionSuccess {
            get {
                return ResourceManager.GetString("SyncServerConnectionSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Error.
        /// </summary>
        public static string SyncServerError {
            get {
                return ResourceManager.GetString("SyncServerError", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Server not available.
        /// </summary>
        public static string SyncServerNotAvaliable {
            get {
                return ResourceManager.GetString("SyncServerNotAvaliable", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Service is not running.
        /// </summary>
        public static string SyncServerNotRunning {
            get {
                return ResourceManager.GetString("SyncServerNotRunning", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Server OK.
        /// </summary>
        public static string SyncServerOK {
            get {
                return ResourceManager.GetString("SyncServerOK", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Your PC was checked in up to date.
        /// </summary>
        public static string SyncServerOKDescription {
            get {
                return ResourceManager.GetString("SyncServerOKDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Start synchronization by trigger....
        /// </summary>
        public static string SyncService_StartSynchronizationByTrigger {
            get {
                return ResourceManager.GetString("SyncService_StartSynchronizationByTrigger", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Syncronization is always disabled in agent mode..
        /// </summary>
        public static string SyncServiceModeWarning {
            get {
                return ResourceManager.GetString("SyncServiceModeWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Last synchronization: {0}.
        /// </summary>
        public static string SyncSheduled {
            get {
                return ResourceManager.GetString("SyncSheduled", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на SnapshotTargetsTypes.
        /// </summary>
        public static string SyncSnapshotTargetsTypes {
            get {
                return ResourceManager.GetString("SyncSnapshotTargetsTypes", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на WsusCheckin service availability timeout.
        /// </summary>
        public static string SyncSvcAvailabilityTimeout {
            get {
                return ResourceManager.GetString("SyncSvcAvailabilityTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Try this, if the third-party controlling software is installed..
        /// </summary>
        public static string SyncSvcAvailabilityTimeoutDesc {
            get {
                return ResourceManager.GetString("SyncSvcAvailabilityTimeoutDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на {0} ms.
        /// </summary>
        public static string SyncSvcAvailabilityTimeoutFormat {
            get {
                return ResourceManager.GetString("SyncSvcAvailabilityTimeoutFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Use a digit between 1 and 30.
        /// </summary>
        public static string SyncSvcAvailabilityTimeoutHint {
            get {
                return ResourceManager.GetString("SyncSvcAvailabilityTimeoutHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на 1) Check software updates ({0}). 2) Auto download updates ({1}) 3) Auto install updates ({2}).
        /// </summary>
        public static string SyncSvcCmd_CheckSoftwareUpdates {
            get {
                return ResourceManager.GetString("SyncSvcCmd_CheckSoftwareUpdates", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на 1) Check benchmarks ({0}); 2) Download/install latest version of \Thor\Plato? ({1}); 3) Refresh benchmarks cache ({2}); 4) Refresh inventory cache ({3}); 5) Report inventory ({4}); 6) Refresh cached tags ({5}); 7) Report set info ({6}); 8) Report progress ({7}); 9) Report history  ({8}); 10) Check comment link by key ({9}); 11) Report errors log ({10}).
        /// </summary>
        public static string SyncSvcCmd_CheckUpdates {
            get {
                return ResourceManager.GetString("SyncSvcCmd_CheckUpdates", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на No command.
        /// </summary>
        public static string SyncSvcCmd_None {
            get {
                return ResourceManager.GetString("SyncSvcCmd_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Full sync ({0}).
        /// </summary>
        public static string SyncSvcCmd_Sync {
            get {
                return ResourceManager.GetString("SyncSvcCmd_Sync", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Failed to execute {0}: {1}..
        /// </summary>
        public static string SyncSvcEventHandlerError {
            get {
                return ResourceManager.GetString("SyncSvcEventHandlerError", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Synchronization service: {0}.
        /// </summary>
        public static string SyncSvcStatus {
            get {
                return ResourceManager.GetString("SyncSvcStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Incorrect system time..
        /// </summary>
        public static string SyncTimeIncorrect {
            get {
                return ResourceManager.GetString("SyncTimeIncorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на system32.
        /// </summary>
        public static string SystemDirectory {
            get {
                return ResourceManager.GetString("SystemDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на C:\.
        /// </summary>
        public static string SystemDrive {
            get {
                return ResourceManager.GetString("SystemDrive", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на System Time.
        /// </summary>
        public static string SystemTime {
            get {
                return ResourceManager.GetString("SystemTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Tag.
        /// </summary>
        public static string Tag {
            get {
                return ResourceManager.GetString("Tag", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Tags.
        /// </summary>
        public static string Tags {
            get {
                return ResourceManager.GetString("Tags", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Take.
        /// </summary>
        public static string Take {
            get {
                return ResourceManager.GetString("Take", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на 1) target.
        /// </summary>
        public static string Target {
            get {
                return ResourceManager.GetString("Target", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на {0} target(s) added to group {1}..
        /// </summary>
        public static string TargetAddedToGroup {
            get {
                return ResourceManager.GetString("TargetAddedToGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Adding {0}....
        /// </summary>
        public static string TargetAdding {
            get {
                return ResourceManager.GetString("TargetAdding", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на {0} target {1} already exist..
        /// </summary>
        public static string TargetAlreadyExist {
            get {
                return ResourceManager.GetString("TargetAlreadyExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Target {0} already exists..
        /// </summary>
        public static string TargetAlreadyExists {
            get {
                return ResourceManager.GetString("TargetAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на any availability.
        /// </summary>
        public static string TargetAvailabilityCheck {
            get {
                return ResourceManager.GetString("TargetAvailabilityCheck", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Failed to check if target {0}, match to the same computer, that this application running on..
        /// </summary>
        public static string TargetCheckingFailed {
            get {
                return ResourceManager.GetString("TargetCheckingFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to check if target {0}, match to the same computer, that this application running on..
        /// </summary>
        public static string TargetCheckingUnable {
            get {
                return ResourceManager.GetString("TargetCheckingUnable", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Connection error: {0}.
        /// </summary>
        public static string TargetConnectionError {
            get {
                return ResourceManager.GetString("TargetConnectionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Target creation.
        /// </summary>
        public static string TargetCreationGenitive {
            get {
                return ResourceManager.GetString("TargetCreationGenitive", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Deleting {0}..
        /// </summary>
        public static string TargetDeleting {
            get {
                return ResourceManager.GetString("TargetDeleting", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Description.
        /// </summary>
        public static string TargetDescription {
            get {
                return ResourceManager.GetString("TargetDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на There are duplicate targets found in list to add: {0}
        ///{1}.
        /// </summary>
        public static string TargetDuplicateAddMessage {
            get {
                return ResourceManager.GetString("TargetDuplicateAddMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Management via PSexec of remote target {0} uses local host credentials. Please make sure remote target privileges meet those on localhost..
        /// </summary>
        public static string TargetInDomainNoServiceAccess {
            get {
                return ResourceManager.GetString("TargetInDomainNoServiceAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на {0} is down..
        /// </summary>
        public static string TargetIsDown {
            get {
                return ResourceManager.GetString("TargetIsDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Name.
        /// </summary>
        public static string TargetName {
            get {
                return ResourceManager.GetString("TargetName", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Target is not available: Unable to determine operating system version..
        /// </summary>
        public static string TargetNotAvailableExMessage {
            get {
                return ResourceManager.GetString("TargetNotAvailableExMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Target not found among scanned ones. What would you like to do ?.
        /// </summary>
        public static string TargetNotFoundAmongScanned {
            get {
                return ResourceManager.GetString("TargetNotFoundAmongScanned", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Target is probably not available: WMI is disabled, or firewall is blocking traffic..
        /// </summary>
        public static string TargetProbablyNotAvailable {
            get {
                return ResourceManager.GetString("TargetProbablyNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на rebooting.
        /// </summary>
        public static string TargetRebooting {
            get {
                return ResourceManager.GetString("TargetRebooting", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Targets.
        /// </summary>
        public static string Targets {
            get {
                return ResourceManager.GetString("Targets", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Targets already exist..
        /// </summary>
        public static string TargetsAlreadyExist {
            get {
                return ResourceManager.GetString("TargetsAlreadyExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Target(s) are used in active job(s) to be made at the time. Do you want to delete the target(s) anyway, and interrupt the active job(s) ?.
        /// </summary>
        public static string TargetsAreUsedInActiveJobs {
            get {
                return ResourceManager.GetString("TargetsAreUsedInActiveJobs", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку TargetsAreUsedInActiveJobsDesc.
        /// </summary>
        public static string TargetsAreUsedInActiveJobsDesc {
            get {
                return ResourceManager.GetString("TargetsAreUsedInActiveJobsDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Target(s) are used in job(s) having credetnails mapped to connection strings, in which target(s) are supposed to be used. Do you want to edit credentialss mappings to connection strings, and so delete the target(s) anyway?.
        /// </summary>
        public static string TargetsAreUsedInCredConnStrings {
            get {
                return ResourceManager.GetString("TargetsAreUsedInCredConnStrings", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Target &apos;{0}&apos; is used in job(s) having credetnails mapped to connection strings, in which target(s) are supposed to be used. Do you want to edit credentialss mappings to connection strings, and so delete the target(s) anyway?.
        /// </summary>
        public static string TargetsAreUsedInCredConnStringsDesc {
            get {
                return ResourceManager.GetString("TargetsAreUsedInCredConnStringsDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Complete.
        /// </summary>
        public static string TargetScanResult_Complete {
            get {
                return ResourceManager.GetString("TargetScanResult_Complete", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Error.
        /// </summary>
        public static string TargetScanResult_Error {
            get {
                return ResourceManager.GetString("TargetScanResult_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на N/A.
        /// </summary>
        public static string TargetScanResult_Na {
            get {
                return ResourceManager.GetString("TargetScanResult_Na", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на None.
        /// </summary>
        public static string TargetScanResult_None {
            get {
                return ResourceManager.GetString("TargetScanResult_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Run.
        /// </summary>
        public static string TargetScanResult_Run {
            get {
                return ResourceManager.GetString("TargetScanResult_Run", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Apply.
        /// </summary>
        public static string TargetsControl_ApplyFilter {
            get {
                return ResourceManager.GetString("TargetsControl_ApplyFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Created from .
        /// </summary>
        public static string TargetsControl_CreatedFrom {
            get {
                return ResourceManager.GetString("TargetsControl_CreatedFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на History.
        /// </summary>
        public static string TargetsControl_History {
            get {
                return ResourceManager.GetString("TargetsControl_History", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Interval.
        /// </summary>
        public static string TargetsControl_Interval {
            get {
                return ResourceManager.GetString("TargetsControl_Interval", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на (IP/DNS).
        /// </summary>
        public static string TargetsControl_IpDns {
            get {
                return ResourceManager.GetString("TargetsControl_IpDns", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Managing.
        /// </summary>
        public static string TargetsControl_Managing {
            get {
                return ResourceManager.GetString("TargetsControl_Managing", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Ping.
        /// </summary>
        public static string TargetsControl_Ping {
            get {
                return ResourceManager.GetString("TargetsControl_Ping", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Selected targets.
        /// </summary>
        public static string TargetsControl_Selected {
            get {
                return ResourceManager.GetString("TargetsControl_Selected", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на TARGETS.
        /// </summary>
        public static string TargetsControl_Targets {
            get {
                return ResourceManager.GetString("TargetsControl_Targets", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на to.
        /// </summary>
        public static string TargetsControl_To {
            get {
                return ResourceManager.GetString("TargetsControl_To", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Total targets.
        /// </summary>
        public static string TargetsControl_Total {
            get {
                return ResourceManager.GetString("TargetsControl_Total", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Targets({0}).
        /// </summary>
        public static string TargetsCount {
            get {
                return ResourceManager.GetString("TargetsCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на There are duplicate targets found in list to add: {0}
        ///{1}.
        /// </summary>
        public static string TargetsDuplicateAddMessage {
            get {
                return ResourceManager.GetString("TargetsDuplicateAddMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Targets in group are set on a different WSUS Server..
        /// </summary>
        public static string TargetSetOnDifferentWsus {
            get {
                return ResourceManager.GetString("TargetSetOnDifferentWsus", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Targets group.
        /// </summary>
        public static string TargetsGroup {
            get {
                return ResourceManager.GetString("TargetsGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Target import.
        /// </summary>
        public static string TargetsImport {
            get {
                return ResourceManager.GetString("TargetsImport", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Targets in job.
        /// </summary>
        public static string TargetsInJob {
            get {
                return ResourceManager.GetString("TargetsInJob", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Target(s) allowed in license.
        /// </summary>
        public static string TargetsInLicense {
            get {
                return ResourceManager.GetString("TargetsInLicense", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Target(s) in use.
        /// </summary>
        public static string TargetsInUseNumber {
            get {
                return ResourceManager.GetString("TargetsInUseNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Allow maximum {0} target(s).
        /// </summary>
        public static string TargetsLicenseDesc {
            get {
                return ResourceManager.GetString("TargetsLicenseDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Target(s) number.
        /// </summary>
        public static string TargetsNumber {
            get {
                return ResourceManager.GetString("TargetsNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Target(s).
        /// </summary>
        public static string TargetsSquareBrackets {
            get {
                return ResourceManager.GetString("TargetsSquareBrackets", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на TCP port.
        /// </summary>
        public static string TCP_port {
            get {
                return ResourceManager.GetString("TCP port", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на TCPPorts.
        /// </summary>
        public static string TCPPorts {
            get {
                return ResourceManager.GetString("TCPPorts", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Tell us about this issue.
        /// </summary>
        public static string TellAboutIssue {
            get {
                return ResourceManager.GetString("TellAboutIssue", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Request WSUS admin to approve updates for the target or grant privileges to install updates automatically via policy..
        /// </summary>
        public static string TellAdminToApproveUpdates {
            get {
                return ResourceManager.GetString("TellAdminToApproveUpdates", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на line.
        /// </summary>
        public static string TerminalLine {
            get {
                return ResourceManager.GetString("TerminalLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на line(s).
        /// </summary>
        public static string TerminalLines {
            get {
                return ResourceManager.GetString("TerminalLines", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на TerminalPagerSeparator.
        /// </summary>
        public static string TerminalPagerSeparator {
            get {
                return ResourceManager.GetString("TerminalPagerSeparator", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Test.
        /// </summary>
        public static string Test {
            get {
                return ResourceManager.GetString("Test", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Test DB connection.
        /// </summary>
        public static string TestConnection {
            get {
                return ResourceManager.GetString("TestConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Test connection.
        /// </summary>
        public static string TestDbConnection {
            get {
                return ResourceManager.GetString("TestDbConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на The DB connection is updated to connect to master table -because DB with name {0} does not exist. 
        ///Further you can restore DB from a file or create a DB with name {0} onto DB-server..
        /// </summary>
        public static string TestDbServerConnection {
            get {
                return ResourceManager.GetString("TestDbServerConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Test e-mail sent successfully.
        /// </summary>
        public static string TestEmailSentSuccessfully {
            get {
                return ResourceManager.GetString("TestEmailSentSuccessfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Test {0}.
        /// </summary>
        public static string TestTunnelFor {
            get {
                return ResourceManager.GetString("TestTunnelFor", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Tunnel result......
        /// </summary>
        public static string TestTunnelResult {
            get {
                return ResourceManager.GetString("TestTunnelResult", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на The operation has timed out!
        ///
        ///Click Yes to continue waiting, no to stop waiting..
        /// </summary>
        public static string TheOperationTimeout {
            get {
                return ResourceManager.GetString("TheOperationTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на There are no existing mappings in DB..
        /// </summary>
        public static string ThereAreNoExistingMappingsInDb {
            get {
                return ResourceManager.GetString("ThereAreNoExistingMappingsInDb", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на This job depends on another job. 
        ///Please PERFORM action for the job which this job depends on..
        /// </summary>
        public static string ThisJobDependsOnAnother {
            get {
                return ResourceManager.GetString("ThisJobDependsOnAnother", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на This is ONLY part of log. Please save log and open a copy for details..
        /// </summary>
        public static string ThisOnlyPartOfLog {
            get {
                return ResourceManager.GetString("ThisOnlyPartOfLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Thread Id.
        /// </summary>
        public static string Thread_Id {
            get {
                return ResourceManager.GetString("Thread Id", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на threads of.
        /// </summary>
        public static string ThreadsOf {
            get {
                return ResourceManager.GetString("ThreadsOf", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Thursday.
        /// </summary>
        public static string Thursday {
            get {
                return ResourceManager.GetString("Thursday", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Time.
        /// </summary>
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Provide an integer hours value from 0 to 168. Leave 0 value to work forever..
        /// </summary>
        public static string TimeControlH {
            get {
                return ResourceManager.GetString("TimeControlH", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Provide an integer minutes value from 0 to 59..
        /// </summary>
        public static string TimeControlM {
            get {
                return ResourceManager.GetString("TimeControlM", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на 2 minutes.
        /// </summary>
        public static string TimeoutAutoCheckNewJobs {
            get {
                return ResourceManager.GetString("TimeoutAutoCheckNewJobs", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на 2 minutes.
        /// </summary>
        public static string TimeoutAutoCheckNewJobs_Duplicate_1_ {
            get {
                return ResourceManager.GetString("TimeoutAutoCheckNewJobs_Duplicate[1]", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на {0}.
        /// </summary>
        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на to.
        /// </summary>
        public static string To {
            get {
                return ResourceManager.GetString("To", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на To list.
        /// </summary>
        public static string ToBenchmarksList {
            get {
                return ResourceManager.GetString("ToBenchmarksList", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Today.
        /// </summary>
        public static string Today {
            get {
                return ResourceManager.GetString("Today", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на To filter.
        /// </summary>
        public static string ToFilter {
            get {
                return ResourceManager.GetString("ToFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Tommorow.
        /// </summary>
        public static string Tomorrow {
            get {
                return ResourceManager.GetString("Tomorrow", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Tools.
        /// </summary>
        public static string Tools {
            get {
                return ResourceManager.GetString("Tools", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Top.
        /// </summary>
        public static string Top {
            get {
                return ResourceManager.GetString("Top", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на .
        /// </summary>
        public static string TopUnpatchedTargets {
            get {
                return ResourceManager.GetString("TopUnpatchedTargets", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на .
        /// </summary>
        public static string TopVulnerableTargets {
            get {
                return ResourceManager.GetString("TopVulnerableTargets", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Please use the main window menu &quot;Synchronization/WSUS-update&quot; to start synchronize WSUS-server..
        /// </summary>
        public static string ToSyncUseMainWindow {
            get {
                return ResourceManager.GetString("ToSyncUseMainWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Total.
        /// </summary>
        public static string Total {
            get {
                return ResourceManager.GetString("Total", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Total(0).
        /// </summary>
        public static string Total0 {
            get {
                return ResourceManager.GetString("Total0", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Total hosts.
        /// </summary>
        public static string TotalHostsControl {
            get {
                return ResourceManager.GetString("TotalHostsControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Total hosts in job.
        /// </summary>
        public static string TotalHostsInJob {
            get {
                return ResourceManager.GetString("TotalHostsInJob", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Total targets.
        /// </summary>
        public static string TotaltargetsControl {
            get {
                return ResourceManager.GetString("TotaltargetsControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на traceroute-geolocation.
        /// </summary>
        public static string traceroute_geolocation {
            get {
                return ResourceManager.GetString("traceroute-geolocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Network transport is available.
        /// </summary>
        public static string TransportAvailable {
            get {
                return ResourceManager.GetString("TransportAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Network transport is not available.
        /// </summary>
        public static string TransportNotAvailable {
            get {
                return ResourceManager.GetString("TransportNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Trusted host.
        /// </summary>
        public static string TrustedHost {
            get {
                return ResourceManager.GetString("TrustedHost", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Trusted hosts.
        /// </summary>
        public static string TrustedHosts {
            get {
                return ResourceManager.GetString("TrustedHosts", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на tty.
        /// </summary>
        public static string tty {
            get {
                return ResourceManager.GetString("tty", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Tuesday.
        /// </summary>
        public static string Tuesday {
            get {
                return ResourceManager.GetString("Tuesday", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Network transport tunnel for this scan group is available.
        /// </summary>
        public static string TunnelAvailable {
            get {
                return ResourceManager.GetString("TunnelAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Network transport tunnel is not available.
        /// </summary>
        public static string TunnelNotAvailable {
            get {
                return ResourceManager.GetString("TunnelNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Network transport tunnel for target {0} is not available..
        /// </summary>
        public static string TunnelNotAvailableFormat {
            get {
                return ResourceManager.GetString("TunnelNotAvailableFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Some of the tunnels are not opened successfully. Please review the job results for details..
        /// </summary>
        public static string TunnelsParsingError {
            get {
                return ResourceManager.GetString("TunnelsParsingError", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Type.
        /// </summary>
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на UDPPorts.
        /// </summary>
        public static string UDPPorts {
            get {
                return ResourceManager.GetString("UDPPorts", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на UID.
        /// </summary>
        public static string UID {
            get {
                return ResourceManager.GetString("UID", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Scan Wizard suggests to upgrade WUA on the target using WSUS. However, WSUS server is not a part of &apos;Plato&apos; and WUA should be installed manually..
        /// </summary>
        public static string UnableAutoUpgradeWuaForLocalhost {
            get {
                return ResourceManager.GetString("UnableAutoUpgradeWuaForLocalhost", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to create Directory: {0}.
        /// </summary>
        public static string UnableCreateDir {
            get {
                return ResourceManager.GetString("UnableCreateDir", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to execute service command..
        /// </summary>
        public static string UnableExecSvcCmd {
            get {
                return ResourceManager.GetString("UnableExecSvcCmd", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на One or more controls contain multiple references.
        ///You can proceed with import but only one reference of each control will be processed..
        /// </summary>
        public static string UnableMultipleControlsReferencesWarning {
            get {
                return ResourceManager.GetString("UnableMultipleControlsReferencesWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на One or more controls contain multiple standards references.
        ///You can proceed with import but only one standard refernce of each control will be processed..
        /// </summary>
        public static string UnableMultipleControlsStandardsWarning {
            get {
                return ResourceManager.GetString("UnableMultipleControlsStandardsWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to open link: {0}.
        /// </summary>
        public static string UnableOpenLink {
            get {
                return ResourceManager.GetString("UnableOpenLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to remove license of targets on wich {0} is currently installed..
        /// </summary>
        public static string UnableRemoveLicenseOnActiveTarget {
            get {
                return ResourceManager.GetString("UnableRemoveLicenseOnActiveTarget", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to restart web server..
        /// </summary>
        public static string UnableRestartServer {
            get {
                return ResourceManager.GetString("UnableRestartServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to subscribe to WSUS service event handlers..
        /// </summary>
        public static string UnableSubscribeSvc {
            get {
                return ResourceManager.GetString("UnableSubscribeSvc", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to compare target scan results..
        /// </summary>
        public static string UnableToCompareScanResults {
            get {
                return ResourceManager.GetString("UnableToCompareScanResults", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to create report..
        /// </summary>
        public static string UnableToCreateReport {
            get {
                return ResourceManager.GetString("UnableToCreateReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to delete benchmark({0}).
        /// </summary>
        public static string UnableToDeleteBenchmark {
            get {
                return ResourceManager.GetString("UnableToDeleteBenchmark", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to find proper benchmark for {0},
        ///OS {1}, tag list {2},
        ///cached for {3} min..
        /// </summary>
        public static string UnableToFindProperBenchmarkFor {
            get {
                return ResourceManager.GetString("UnableToFindProperBenchmarkFor", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to get agent version: {0}.
        /// </summary>
        public static string UnableToGetAgentVersion {
            get {
                return ResourceManager.GetString("UnableToGetAgentVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to GET data: {0}.
        /// </summary>
        public static string UnableToGetData {
            get {
                return ResourceManager.GetString("UnableToGetData", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to get CVE metadata dictionary: {0}.
        /// </summary>
        public static string UnableToGetDictionaryXccdf {
            get {
                return ResourceManager.GetString("UnableToGetDictionaryXccdf", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to get updated help contents from server: {0}.
        /// </summary>
        public static string UnableToGetHelpContents {
            get {
                return ResourceManager.GetString("UnableToGetHelpContents", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to get last job&apos;s {0} executionId..
        /// </summary>
        public static string UnableToGetLastJobExecutionId {
            get {
                return ResourceManager.GetString("UnableToGetLastJobExecutionId", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на There are incomplete job(s), the {0} job(s) depends on. It will be impossible to launch such jobs until causing job(s) are complete..
        /// </summary>
        public static string UnableToGetLastJobExecutionIdForDependentJob {
            get {
                return ResourceManager.GetString("UnableToGetLastJobExecutionIdForDependentJob", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to GET part of log: {0}..
        /// </summary>
        public static string UnableToGetPartOfLog {
            get {
                return ResourceManager.GetString("UnableToGetPartOfLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to get host fingerprint: {0}.
        /// </summary>
        public static string UnableToGetSystemIdError {
            get {
                return ResourceManager.GetString("UnableToGetSystemIdError", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to get results created by {0} user..
        /// </summary>
        public static string UnableToGetUserResults {
            get {
                return ResourceManager.GetString("UnableToGetUserResults", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to get WUA update history: {0}.
        /// </summary>
        public static string UnableToGetWuaHistory {
            get {
                return ResourceManager.GetString("UnableToGetWuaHistory", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to get WUA machine settings: {0}.
        /// </summary>
        public static string UnableToGetWuaMachineSettings {
            get {
                return ResourceManager.GetString("UnableToGetWuaMachineSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to get WUA version info: {0}.
        /// </summary>
        public static string UnableToGetWuaVersion {
            get {
                return ResourceManager.GetString("UnableToGetWuaVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable import user benchmarks..
        /// </summary>
        public static string UnableToImportUserBenchmark {
            get {
                return ResourceManager.GetString("UnableToImportUserBenchmark", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to load Benchmark({0}) to plane:  ({1}).
        /// </summary>
        public static string UnableToLoadBenchmark {
            get {
                return ResourceManager.GetString("UnableToLoadBenchmark", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to locate source log file..
        /// </summary>
        public static string UnableToLocateSourceLogFile {
            get {
                return ResourceManager.GetString("UnableToLocateSourceLogFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to open database..
        /// </summary>
        public static string UnableToOpenDatabase {
            get {
                return ResourceManager.GetString("UnableToOpenDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to open WSUS console: {0}.
        /// </summary>
        public static string UnableToOpenWsusConsole {
            get {
                return ResourceManager.GetString("UnableToOpenWsusConsole", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to parse job setting: {0}.
        /// </summary>
        public static string UnableToParseJobSetting {
            get {
                return ResourceManager.GetString("UnableToParseJobSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to parse {0} as target IP for scan group {1}..
        /// </summary>
        public static string UnableToParseTargetIp {
            get {
                return ResourceManager.GetString("UnableToParseTargetIp", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to perform action: {0}.
        /// </summary>
        public static string UnableToPerformAction {
            get {
                return ResourceManager.GetString("UnableToPerformAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to perform PM diagnose: {0}.
        /// </summary>
        public static string UnableToPerformPmDiag {
            get {
                return ResourceManager.GetString("UnableToPerformPmDiag", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to remove license from DB: {0}.
        /// </summary>
        public static string UnableToRemoveLicense {
            get {
                return ResourceManager.GetString("UnableToRemoveLicense", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to save/open report: {0}.
        /// </summary>
        public static string UnableToSaveOpenReport {
            get {
                return ResourceManager.GetString("UnableToSaveOpenReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to save results..
        /// </summary>
        public static string UnableToSaveScanResults {
            get {
                return ResourceManager.GetString("UnableToSaveScanResults", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to send e-mail notification: {0}.
        /// </summary>
        public static string UnableToSendEmail {
            get {
                return ResourceManager.GetString("UnableToSendEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to send test e-mail: {0}.
        /// </summary>
        public static string UnableToSendTestEmail {
            get {
                return ResourceManager.GetString("UnableToSendTestEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to set WUA machine settings: {1}..
        /// </summary>
        public static string UnableToSetWuaMachineSettings {
            get {
                return ResourceManager.GetString("UnableToSetWuaMachineSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Ищет локализованную строку, похожую на Unable to open Nmap setup warning page (no internet?).
        /// </summary>
        public static string UnableToShowNmapSetupWarning {
            get {
                return ResourceManager.GetString("UnableToShowNmapSetupWarning", resourceCulture);
            }
        }
    }
}
