namespace Check.R.Lanlerix.Properties {
    public partial class Resources {
        
        public static string ServerSvc_DeliverySuccess {
            get {
                return ResourceManager.GetString("ServerSvc_DeliverySuccess", resourceCulture);
            }
        }
        
        public static string ServerSvc_ErrorGetLogEventsA {
            get {
                return ResourceManager.GetString("ServerSvc_ErrorGetLogEventsA", resourceCulture);
            }
        }
        
        public static string ServerSvc_ErrorSQLServer {
            get {
                return ResourceManager.GetString("ServerSvc_ErrorSQLServer", resourceCulture);
            }
        }
        
        public static string ServerSvc_FaultedState {
            get {
                return ResourceManager.GetString("ServerSvc_FaultedState", resourceCulture);
            }
        }
        
        public static string ServerSvc_GetRunningJobs {
            get {
                return ResourceManager.GetString("ServerSvc_GetRunningJobs", resourceCulture);
            }
        }
        
        public static string ServerSvc_IncorrectLog {
            get {
                return ResourceManager.GetString("ServerSvc_IncorrectLog", resourceCulture);
            }
        }
        
        public static string ServerSvc_JobManagerError {
            get {
                return ResourceManager.GetString("ServerSvc_JobManagerError", resourceCulture);
            }
        }
        
        public static string ServerSvc_JobStartTime {
            get {
                return ResourceManager.GetString("ServerSvc_JobStartTime", resourceCulture);
            }
        }
        
        public static string ServerSvc_NoRunningJobs {
            get {
                return ResourceManager.GetString("ServerSvc_NoRunningJobs", resourceCulture);
            }
        }
        
        public static string ServerSvc_PropertyName {
            get {
                return ResourceManager.GetString("ServerSvc_PropertyName", resourceCulture);
            }
        }
        
        public static string ServerSvc_ReloadingMainCollections {
            get {
                return ResourceManager.GetString("ServerSvc_ReloadingMainCollections", resourceCulture);
            }
        }
        
        public static string ServerSvc_RequestDeclinedByLicense {
            get {
                return ResourceManager.GetString("ServerSvc_RequestDeclinedByLicense", resourceCulture);
            }
        }
        
        public static string ServerSvc_RequestLogEvents {
            get {
                return ResourceManager.GetString("ServerSvc_RequestLogEvents", resourceCulture);
            }
        }
        
        public static string ServerSvc_RequestLogEventsA {
            get {
                return ResourceManager.GetString("ServerSvc_RequestLogEventsA", resourceCulture);
            }
        }
        
        public static string ServerSvc_RequestToAddJob {
            get {
                return ResourceManager.GetString("ServerSvc_RequestToAddJob", resourceCulture);
            }
        }
        
        public static string ServerSvc_RequestToChangeJobCredentials {
            get {
                return ResourceManager.GetString("ServerSvc_RequestToChangeJobCredentials", resourceCulture);
            }
        }
        
        public static string ServerSvc_RequestToGetFiles {
            get {
                return ResourceManager.GetString("ServerSvc_RequestToGetFiles", resourceCulture);
            }
        }
        
        public static string ServerSvc_RequestToMarkJobToRemove {
            get {
                return ResourceManager.GetString("ServerSvc_RequestToMarkJobToRemove", resourceCulture);
            }
        }
        
        public static string ServerSvc_RequestToPurge {
            get {
                return ResourceManager.GetString("ServerSvc_RequestToPurge", resourceCulture);
            }
        }
        
        public static string ServerSvc_RequestToRefreshCreds {
            get {
                return ResourceManager.GetString("ServerSvc_RequestToRefreshCreds", resourceCulture);
            }
        }
        
        public static string ServerSvc_RequestToRefreshSetings {
            get {
                return ResourceManager.GetString("ServerSvc_RequestToRefreshSetings", resourceCulture);
            }
        }
        
        public static string ServerSvc_RequestToRemoveJob {
            get {
                return ResourceManager.GetString("ServerSvc_RequestToRemoveJob", resourceCulture);
            }
        }
        
        public static string ServerSvc_RequestToRestartJob {
            get {
                return ResourceManager.GetString("ServerSvc_RequestToRestartJob", resourceCulture);
            }
        }
        
        public static string ServerSvc_RequestToStartJob {
            get {
                return ResourceManager.GetString("ServerSvc_RequestToStartJob", resourceCulture);
            }
        }
        
        public static string ServerSvc_RequestToStopJob {
            get {
                return ResourceManager.GetString("ServerSvc_RequestToStopJob", resourceCulture);
            }
        }
        
        public static string ServerSvc_RequestTunnelTest {
            get {
                return ResourceManager.GetString("ServerSvc_RequestTunnelTest", resourceCulture);
            }
        }
        
        public static string ServerSvc_RequestUuid {
            get {
                return ResourceManager.GetString("ServerSvc_RequestUuid", resourceCulture);
            }
        }
        
        public static string ServerSvc_Resubmission {
            get {
                return ResourceManager.GetString("ServerSvc_Resubmission", resourceCulture);
            }
        }
        
        public static string ServerSvc_SendNotificationRemoveJobByMark {
            get {
                return ResourceManager.GetString("ServerSvc_SendNotificationRemoveJobByMark", resourceCulture);
            }
        }
        
        public static string ServerSvc_ServiceObjectCreated {
            get {
                return ResourceManager.GetString("ServerSvc_ServiceObjectCreated", resourceCulture);
            }
        }
        
        public static string ServerSvc_ServiceObjectDisposed {
            get {
                return ResourceManager.GetString("ServerSvc_ServiceObjectDisposed", resourceCulture);
            }
        }
        
        public static string ServerSvc_SkipTooBigFile {
            get {
                return ResourceManager.GetString("ServerSvc_SkipTooBigFile", resourceCulture);
            }
        }
        
        public static string ServerSvc_StartingJobManager {
            get {
                return ResourceManager.GetString("ServerSvc_StartingJobManager", resourceCulture);
            }
        }
        
        public static string ServerSvc_SubscriberAdded {
            get {
                return ResourceManager.GetString("ServerSvc_SubscriberAdded", resourceCulture);
            }
        }
        
        public static string ServerSvc_SubscriberForDeliveryAdded {
            get {
                return ResourceManager.GetString("ServerSvc_SubscriberForDeliveryAdded", resourceCulture);
            }
        }
        
        public static string ServerSvc_SubscriberForDeliveryAlreadyAdded {
            get {
                return ResourceManager.GetString("ServerSvc_SubscriberForDeliveryAlreadyAdded", resourceCulture);
            }
        }
        
        public static string ServerSvc_SubscriberForDeliveryRemoved {
            get {
                return ResourceManager.GetString("ServerSvc_SubscriberForDeliveryRemoved", resourceCulture);
            }
        }
        
        public static string ServerSvc_SuccessSendingCallback {
            get {
                return ResourceManager.GetString("ServerSvc_SuccessSendingCallback", resourceCulture);
            }
        }
        
        public static string ServerSvc_TargetPropertyName {
            get {
                return ResourceManager.GetString("ServerSvc_TargetPropertyName", resourceCulture);
            }
        }
        
        public static string ServerSvc_UnableAddSubscriberForDelivery {
            get {
                return ResourceManager.GetString("ServerSvc_UnableAddSubscriberForDelivery", resourceCulture);
            }
        }
        
        public static string ServerSvc_UnableJcItemChanged {
            get {
                return ResourceManager.GetString("ServerSvc_UnableJcItemChanged", resourceCulture);
            }
        }
        
        public static string ServerSvc_UnableTargetItemChanged {
            get {
                return ResourceManager.GetString("ServerSvc_UnableTargetItemChanged", resourceCulture);
            }
        }
        
        public static string ServerSvc_UnableToDeliverEventsToSubscriber {
            get {
                return ResourceManager.GetString("ServerSvc_UnableToDeliverEventsToSubscriber", resourceCulture);
            }
        }
        
        public static string ServerSvc_UnableToGetCredential {
            get {
                return ResourceManager.GetString("ServerSvc_UnableToGetCredential", resourceCulture);
            }
        }
        
        public static string ServerSvc_UnableToRemoveJob {
            get {
                return ResourceManager.GetString("ServerSvc_UnableToRemoveJob", resourceCulture);
            }
        }
        
        public static string ServerSvc_UnableToSendCallback {
            get {
                return ResourceManager.GetString("ServerSvc_UnableToSendCallback", resourceCulture);
            }
        }
        
        public static string Servertarget_Closing {
            get {
                return ResourceManager.GetString("Servertarget_Closing", resourceCulture);
            }
        }
        
        public static string Servertarget_ClosingError {
            get {
                return ResourceManager.GetString("Servertarget_ClosingError", resourceCulture);
            }
        }
        
        public static string Servertarget_Opening {
            get {
                return ResourceManager.GetString("Servertarget_Opening", resourceCulture);
            }
        }
        
        public static string Servertarget_OpeningError {
            get {
                return ResourceManager.GetString("Servertarget_OpeningError", resourceCulture);
            }
        }
        
        public static string Service {
            get {
                return ResourceManager.GetString("Service", resourceCulture);
            }
        }
        
        public static string Service_Pack {
            get {
                return ResourceManager.GetString("Service Pack", resourceCulture);
            }
        }
        
        public static string Service_Pack_Level {
            get {
                return ResourceManager.GetString("Service Pack Level", resourceCulture);
            }
        }
        
        public static string ServiceAddress {
            get {
                return ResourceManager.GetString("ServiceAddress", resourceCulture);
            }
        }
        
        public static string ServiceConnectionSuccess {
            get {
                return ResourceManager.GetString("ServiceConnectionSuccess", resourceCulture);
            }
        }
        
        public static string ServiceExist {
            get {
                return ResourceManager.GetString("ServiceExist", resourceCulture);
            }
        }
        
        public static string ServiceNotRunDescription {
            get {
                return ResourceManager.GetString("ServiceNotRunDescription", resourceCulture);
            }
        }
        
        public static string ServicePack {
            get {
                return ResourceManager.GetString("ServicePack", resourceCulture);
            }
        }
        
        public static string ServicePackInEffect {
            get {
                return ResourceManager.GetString("ServicePackInEffect", resourceCulture);
            }
        }
        
        public static string ServicePacks {
            get {
                return ResourceManager.GetString("ServicePacks", resourceCulture);
            }
        }
        
        public static string Services {
            get {
                return ResourceManager.GetString("Services", resourceCulture);
            }
        }
        
        public static string ServiceType {
            get {
                return ResourceManager.GetString("ServiceType", resourceCulture);
            }
        }
        
        public static string SetLocalisation {
            get {
                return ResourceManager.GetString("SetLocalisation", resourceCulture);
            }
        }
        
        public static string Setting {
            get {
                return ResourceManager.GetString("Setting", resourceCulture);
            }
        }
        
        public static string SettingProxyServerPortEmpty {
            get {
                return ResourceManager.GetString("SettingProxyServerPortEmpty", resourceCulture);
            }
        }
        
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        public static string Settings_ApplicationPaths {
            get {
                return ResourceManager.GetString("Settings_ApplicationPaths", resourceCulture);
            }
        }
        
        public static string Settings_CheckDBConnection {
            get {
                return ResourceManager.GetString("Settings_CheckDBConnection", resourceCulture);
            }
        }
        
        public static string Settings_DBConnectionChecking {
            get {
                return ResourceManager.GetString("Settings_DBConnectionChecking", resourceCulture);
            }
        }
        
        public static string Settings_DBConnectionNotVerified {
            get {
                return ResourceManager.GetString("Settings_DBConnectionNotVerified", resourceCulture);
            }
        }
        
        public static string Settings_DBConnectionString {
            get {
                return ResourceManager.GetString("Settings_DBConnectionString", resourceCulture);
            }
        }
        
        public static string Settings_LoggingDescription {
            get {
                return ResourceManager.GetString("Settings_LoggingDescription", resourceCulture);
            }
        }
        
        public static string Settings_ProxyServer {
            get {
                return ResourceManager.GetString("Settings_ProxyServer", resourceCulture);
            }
        }
        
        public static string Settings_SavingError {
            get {
                return ResourceManager.GetString("Settings_SavingError", resourceCulture);
            }
        }
        
        public static string Settings_SpecifyConnectionString {
            get {
                return ResourceManager.GetString("Settings_SpecifyConnectionString", resourceCulture);
            }
        }
        
        public static string Settings_SyncServerConnectionNotVerified {
            get {
                return ResourceManager.GetString("Settings_SyncServerConnectionNotVerified", resourceCulture);
            }
        }
        
        public static string Settings_UseNmap {
            get {
                return ResourceManager.GetString("Settings_UseNmap", resourceCulture);
            }
        }
        
        public static string Settings_UseProxyServer {
            get {
                return ResourceManager.GetString("Settings_UseProxyServer", resourceCulture);
            }
        }
        
        public static string Settings_WsusServer {
            get {
                return ResourceManager.GetString("Settings_WsusServer", resourceCulture);
            }
        }
        
        public static string SettingsAddress {
            get {
                return ResourceManager.GetString("SettingsAddress", resourceCulture);
            }
        }
        
        public static string SettingsAutomatic {
            get {
                return ResourceManager.GetString("SettingsAutomatic", resourceCulture);
            }
        }
        
        public static string SettingsCollection_UnableToGetConnectionString {
            get {
                return ResourceManager.GetString("SettingsCollection_UnableToGetConnectionString", resourceCulture);
            }
        }
        
        public static string SettingsCommon {
            get {
                return ResourceManager.GetString("SettingsCommon", resourceCulture);
            }
        }
        
        public static string SettingsData {
            get {
                return ResourceManager.GetString("SettingsData", resourceCulture);
            }
        }
        
        public static string SettingsDbCleanup {
            get {
                return ResourceManager.GetString("SettingsDbCleanup", resourceCulture);
            }
        }
        
        public static string SettingsDbCleanupDeleteReportsOlder {
            get {
                return ResourceManager.GetString("SettingsDbCleanupDeleteReportsOlder", resourceCulture);
            }
        }
        
        public static string SettingsDbCleanupDeleteScansDesc {
            get {
                return ResourceManager.GetString("SettingsDbCleanupDeleteScansDesc", resourceCulture);
            }
        }
        
        public static string SettingsDbCleanupDeleteScansOlder {
            get {
                return ResourceManager.GetString("SettingsDbCleanupDeleteScansOlder", resourceCulture);
            }
        }
        
        public static string SettingsDbCleanupDesc {
            get {
                return ResourceManager.GetString("SettingsDbCleanupDesc", resourceCulture);
            }
        }
        
        public static string SettingsDbCleanupStartDelete {
            get {
                return ResourceManager.GetString("SettingsDbCleanupStartDelete", resourceCulture);
            }
        }
        
        public static string SettingsDictionary {
            get {
                return ResourceManager.GetString("SettingsDictionary", resourceCulture);
            }
        }
        
        public static string SettingsLicense {
            get {
                return ResourceManager.GetString("SettingsLicense", resourceCulture);
            }
        }
        
        public static string SettingsLog {
            get {
                return ResourceManager.GetString("SettingsLog", resourceCulture);
            }
        }
        
        public static string SettingsLogging {
            get {
                return ResourceManager.GetString("SettingsLogging", resourceCulture);
            }
        }
        
        public static string SettingsManually {
            get {
                return ResourceManager.GetString("SettingsManually", resourceCulture);
            }
        }
        
        public static string SettingsMaxConcurrentJobs {
            get {
                return ResourceManager.GetString("SettingsMaxConcurrentJobs", resourceCulture);
            }
        }
        
        public static string SettingsMisc {
            get {
                return ResourceManager.GetString("SettingsMisc", resourceCulture);
            }
        }
        
        public static string SettingsNmap {
            get {
                return ResourceManager.GetString("SettingsNmap", resourceCulture);
            }
        }
        
        public static string SettingsNmapDictionaries {
            get {
                return ResourceManager.GetString("SettingsNmapDictionaries", resourceCulture);
            }
        }
        
        public static string SettingsNumberThreads {
            get {
                return ResourceManager.GetString("SettingsNumberThreads", resourceCulture);
            }
        }
        
        public static string SettingsPath2Nmap {
            get {
                return ResourceManager.GetString("SettingsPath2Nmap", resourceCulture);
            }
        }
        
        public static string SettingsPath2NmapLogins {
            get {
                return ResourceManager.GetString("SettingsPath2NmapLogins", resourceCulture);
            }
        }
        
        public static string SettingsPath2NmapPasswords {
            get {
                return ResourceManager.GetString("SettingsPath2NmapPasswords", resourceCulture);
            }
        }
        
        public static string SettingsPeriodFormat {
            get {
                return ResourceManager.GetString("SettingsPeriodFormat", resourceCulture);
            }
        }
        
        public static string SettingsProxyAddress {
            get {
                return ResourceManager.GetString("SettingsProxyAddress", resourceCulture);
            }
        }
        
        public static string SettingsProxyPassword {
            get {
                return ResourceManager.GetString("SettingsProxyPassword", resourceCulture);
            }
        }
        
        public static string SettingsProxyPortFormat {
            get {
                return ResourceManager.GetString("SettingsProxyPortFormat", resourceCulture);
            }
        }
        
        public static string SettingsProxyServer {
            get {
                return ResourceManager.GetString("SettingsProxyServer", resourceCulture);
            }
        }
        
        public static string SettingsReports {
            get {
                return ResourceManager.GetString("SettingsReports", resourceCulture);
            }
        }
        
        public static string SettingsReset {
            get {
                return ResourceManager.GetString("SettingsReset", resourceCulture);
            }
        }
        
        public static string SettingsSaveTempNmapResults {
            get {
                return ResourceManager.GetString("SettingsSaveTempNmapResults", resourceCulture);
            }
        }
        
        public static string SettingsSaveTempScanResults {
            get {
                return ResourceManager.GetString("SettingsSaveTempScanResults", resourceCulture);
            }
        }
        
        public static string SettingsSaveTempScanResultsHtml {
            get {
                return ResourceManager.GetString("SettingsSaveTempScanResultsHtml", resourceCulture);
            }
        }
        
        public static string SettingsSaveTempScanSc {
            get {
                return ResourceManager.GetString("SettingsSaveTempScanSc", resourceCulture);
            }
        }
        
        public static string SettingsScan {
            get {
                return ResourceManager.GetString("SettingsScan", resourceCulture);
            }
        }
        
        public static string SettingsScanDesc {
            get {
                return ResourceManager.GetString("SettingsScanDesc", resourceCulture);
            }
        }
        
        public static string SettingsScanHeader {
            get {
                return ResourceManager.GetString("SettingsScanHeader", resourceCulture);
            }
        }
        
        public static string SettingsScanLongTime {
            get {
                return ResourceManager.GetString("SettingsScanLongTime", resourceCulture);
            }
        }
        
        public static string SettingsScanProfile {
            get {
                return ResourceManager.GetString("SettingsScanProfile", resourceCulture);
            }
        }
        
        public static string SettingsSchedule {
            get {
                return ResourceManager.GetString("SettingsSchedule", resourceCulture);
            }
        }
        
        public static string SettingsServerAddress {
            get {
                return ResourceManager.GetString("SettingsServerAddress", resourceCulture);
            }
        }
        
        public static string SettingsSetPathToNmap {
            get {
                return ResourceManager.GetString("SettingsSetPathToNmap", resourceCulture);
            }
        }
        
        public static string SettingsTempPath {
            get {
                return ResourceManager.GetString("SettingsTempPath", resourceCulture);
            }
        }
        
        public static string SettingsThreadCountFormat {
            get {
                return ResourceManager.GetString("SettingsThreadCountFormat", resourceCulture);
            }
        }
        
        public static string SettingsTime {
            get {
                return ResourceManager.GetString("SettingsTime", resourceCulture);
            }
        }
        
        public static string SettingsUpdate {
            get {
                return ResourceManager.GetString("SettingsUpdate", resourceCulture);
            }
        }
        
        public static string SettingsUpdatePeriod {
            get {
                return ResourceManager.GetString("SettingsUpdatePeriod", resourceCulture);
            }
        }
        
        public static string SettingsUpdateTimeFormat {
            get {
                return ResourceManager.GetString("SettingsUpdateTimeFormat", resourceCulture);
            }
        }
        
        public static string SettingsUpdateType {
            get {
                return ResourceManager.GetString("SettingsUpdateType", resourceCulture);
            }
        }
        
        public static string SettingsUseAuth {
            get {
                return ResourceManager.GetString("SettingsUseAuth", resourceCulture);
            }
        }
        
        public static string SettingsWsusServer {
            get {
                return ResourceManager.GetString("SettingsWsusServer", resourceCulture);
            }
        }
        
        public static string SettingsWsusSvcAddress {
            get {
                return ResourceManager.GetString("SettingsWsusSvcAddress", resourceCulture);
            }
        }
        
        public static string SettingsWsusSvcPortFormat {
            get {
                return ResourceManager.GetString("SettingsWsusSvcPortFormat", resourceCulture);
            }
        }
        
        public static string SettingWsusSvcPortEmpty {
            get {
                return ResourceManager.GetString("SettingWsusSvcPortEmpty", resourceCulture);
            }
        }
        
        public static string SetUpWuaHost {
            get {
                return ResourceManager.GetString("SetUpWuaHost", resourceCulture);
            }
        }
        
        public static string SetWuaSettingsFor {
            get {
                return ResourceManager.GetString("SetWuaSettingsFor", resourceCulture);
            }
        }
        
        public static string Severity {
            get {
                return ResourceManager.GetString("Severity", resourceCulture);
            }
        }
        
        public static string SeverityColon {
            get {
                return ResourceManager.GetString("SeverityColon", resourceCulture);
            }
        }
        
        public static string SeverityEnumType_0 {
            get {
                return ResourceManager.GetString("SeverityEnumType_0", resourceCulture);
            }
        }
        
        public static string SeverityEnumType_high {
            get {
                return ResourceManager.GetString("SeverityEnumType_high", resourceCulture);
            }
        }
        
        public static string SeverityEnumType_info {
            get {
                return ResourceManager.GetString("SeverityEnumType_info", resourceCulture);
            }
        }
        
        public static string SeverityEnumType_low {
            get {
                return ResourceManager.GetString("SeverityEnumType_low", resourceCulture);
            }
        }
        
        public static string SeverityEnumType_medium {
            get {
                return ResourceManager.GetString("SeverityEnumType_medium", resourceCulture);
            }
        }
        
        public static string SeverityEnumType_unknown {
            get {
                return ResourceManager.GetString("SeverityEnumType_unknown", resourceCulture);
            }
        }
        
        public static string SeverityLevel {
            get {
                return ResourceManager.GetString("SeverityLevel", resourceCulture);
            }
        }
        
        public static string SeverityLevel_0 {
            get {
                return ResourceManager.GetString("SeverityLevel_0", resourceCulture);
            }
        }
        
        public static string SeverityLevel_Critical {
            get {
                return ResourceManager.GetString("SeverityLevel_Critical", resourceCulture);
            }
        }
        
        public static string SeverityLevel_High {
            get {
                return ResourceManager.GetString("SeverityLevel_High", resourceCulture);
            }
        }
        
        public static string SeverityLevel_Information {
            get {
                return ResourceManager.GetString("SeverityLevel_Information", resourceCulture);
            }
        }
        
        public static string SeverityLevel_Low {
            get {
                return ResourceManager.GetString("SeverityLevel_Low", resourceCulture);
            }
        }
        
        public static string SeverityLevel_Medium {
            get {
                return ResourceManager.GetString("SeverityLevel_Medium", resourceCulture);
            }
        }
        
        public static string SeverityLevel_NotAvailable {
            get {
                return ResourceManager.GetString("SeverityLevel_NotAvailable", resourceCulture);
            }
        }
        
        public static string SharedFolder {
            get {
                return ResourceManager.GetString("SharedFolder", resourceCulture);
            }
        }
        
        public static string SharedFolders {
            get {
                return ResourceManager.GetString("SharedFolders", resourceCulture);
            }
        }
        
        public static string Shed {
            get {
                return ResourceManager.GetString("Shed", resourceCulture);
            }
        }
        
        public static string Shell {
            get {
                return ResourceManager.GetString("Shell", resourceCulture);
            }
        }
        
        public static string ShowCollectedItems {
            get {
                return ResourceManager.GetString("ShowCollectedItems", resourceCulture);
            }
        }
        
        public static string ShowHideFilters {
            get {
                return ResourceManager.GetString("ShowHideFilters", resourceCulture);
            }
        }
        
        public static string ShowHidePassword {
            get {
                return ResourceManager.GetString("ShowHidePassword", resourceCulture);
            }
        }
        
        public static string ShowPatchesDistribution {
            get {
                return ResourceManager.GetString("ShowPatchesDistribution", resourceCulture);
            }
        }
        
        public static string ShowRemediationMetadata {
            get {
                return ResourceManager.GetString("ShowRemediationMetadata", resourceCulture);
            }
        }
        
        public static string ShowScanResults1 {
            get {
                return ResourceManager.GetString("ShowScanResults1", resourceCulture);
            }
        }
        
        public static string ShowScanResults2 {
            get {
                return ResourceManager.GetString("ShowScanResults2", resourceCulture);
            }
        }
        
        public static string ShowSelectTreeNodeToolTip {
            get {
                return ResourceManager.GetString("ShowSelectTreeNodeToolTip", resourceCulture);
            }
        }
        
        public static string ShowTopUnpatchedTargets {
            get {
                return ResourceManager.GetString("ShowTopUnpatchedTargets", resourceCulture);
            }
        }
        
        public static string ShowTopVulnerableTargets {
            get {
                return ResourceManager.GetString("ShowTopVulnerableTargets", resourceCulture);
            }
        }
        
        public static string ShowVulnerabilitiesDistribution {
            get {
                return ResourceManager.GetString("ShowVulnerabilitiesDistribution", resourceCulture);
            }
        }
        
        public static string Siblings {
            get {
                return ResourceManager.GetString("Siblings", resourceCulture);
            }
        }
        
        public static string SID {
            get {
                return ResourceManager.GetString("SID", resourceCulture);
            }
        }
        
        public static string sig_algo {
            get {
                return ResourceManager.GetString("sig_algo", resourceCulture);
            }
        }
        
        public static string SignatureKeyId {
            get {
                return ResourceManager.GetString("SignatureKeyId", resourceCulture);
            }
        }
        
        public static string SimplePatternDesc {
            get {
                return ResourceManager.GetString("SimplePatternDesc", resourceCulture);
            }
        }
        
        public static string SimpleReport {
            get {
                return ResourceManager.GetString("SimpleReport", resourceCulture);
            }
        }
        
        public static string SimplifiedSyncMode {
            get {
                return ResourceManager.GetString("SimplifiedSyncMode", resourceCulture);
            }
        }
        
        public static string Since {
            get {
                return ResourceManager.GetString("Since", resourceCulture);
            }
        }
        
        public static string Size {
            get {
                return ResourceManager.GetString("Size", resourceCulture);
            }
        }
        
        public static string SkipCaCheck {
            get {
                return ResourceManager.GetString("SkipCaCheck", resourceCulture);
            }
        }
        
        public static string SkipCnCheck {
            get {
                return ResourceManager.GetString("SkipCnCheck", resourceCulture);
            }
        }
        
        public static string SkipNonApplicableConfigurations {
            get {
                return ResourceManager.GetString("SkipNonApplicableConfigurations", resourceCulture);
            }
        }
        
        public static string Slmodule {
            get {
                return ResourceManager.GetString("Slmodule", resourceCulture);
            }
        }
        
        public static string smb_enum_domains {
            get {
                return ResourceManager.GetString("smb-enum-domains", resourceCulture);
            }
        }
        
        public static string smb_enum_users {
            get {
                return ResourceManager.GetString("smb-enum-users", resourceCulture);
            }
        }
        
        public static string smb_ls {
            get {
                return ResourceManager.GetString("smb-ls", resourceCulture);
            }
        }
        
        public static string smb_protocols {
            get {
                return ResourceManager.GetString("smb-protocols", resourceCulture);
            }
        }
        
        public static string smb_security_mode {
            get {
                return ResourceManager.GetString("smb-security-mode", resourceCulture);
            }
        }
        
        public static string smb2_capabilities {
            get {
                return ResourceManager.GetString("smb2-capabilities", resourceCulture);
            }
        }
        
        public static string smb2_security_mode {
            get {
                return ResourceManager.GetString("smb2-security-mode", resourceCulture);
            }
        }
        
        public static string smb2_time {
            get {
                return ResourceManager.GetString("smb2-time", resourceCulture);
            }
        }
        
        public static string smtp_commands {
            get {
                return ResourceManager.GetString("smtp-commands", resourceCulture);
            }
        }
        
        public static string SnapShotIsNotLoaded {
            get {
                return ResourceManager.GetString("SnapShotIsNotLoaded", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_BSDCOMPL {
            get {
                return ResourceManager.GetString("SnapshotTarget_BSDCOMPL", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_BSDPATCH {
            get {
                return ResourceManager.GetString("SnapshotTarget_BSDPATCH", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_BSDVULN {
            get {
                return ResourceManager.GetString("SnapshotTarget_BSDVULN", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_CISCOCOMPL {
            get {
                return ResourceManager.GetString("SnapshotTarget_CISCOCOMPL", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_CISCOVULN {
            get {
                return ResourceManager.GetString("SnapshotTarget_CISCOVULN", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_FORTIOSCOMPL {
            get {
                return ResourceManager.GetString("SnapshotTarget_FORTIOSCOMPL", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_FORTIOSVULN {
            get {
                return ResourceManager.GetString("SnapshotTarget_FORTIOSVULN", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_GAIACOMPL {
            get {
                return ResourceManager.GetString("SnapshotTarget_GAIACOMPL", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_GAIAVULN {
            get {
                return ResourceManager.GetString("SnapshotTarget_GAIAVULN", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_INDCOMPL {
            get {
                return ResourceManager.GetString("SnapshotTarget_INDCOMPL", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_NIXCOMPL {
            get {
                return ResourceManager.GetString("SnapshotTarget_NIXCOMPL", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_NIXPATCH {
            get {
                return ResourceManager.GetString("SnapshotTarget_NIXPATCH", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_NIXVULN {
            get {
                return ResourceManager.GetString("SnapshotTarget_NIXVULN", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_NSXCOMPL {
            get {
                return ResourceManager.GetString("SnapshotTarget_NSXCOMPL", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_NSXPATCH {
            get {
                return ResourceManager.GetString("SnapshotTarget_NSXPATCH", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_NSXVULN {
            get {
                return ResourceManager.GetString("SnapshotTarget_NSXVULN", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_NXOSCOMPL {
            get {
                return ResourceManager.GetString("SnapshotTarget_NXOSCOMPL", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_NXOSVULN {
            get {
                return ResourceManager.GetString("SnapshotTarget_NXOSVULN", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_SCADAVULN {
            get {
                return ResourceManager.GetString("SnapshotTarget_SCADAVULN", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_SOLCOMPL {
            get {
                return ResourceManager.GetString("SnapshotTarget_SOLCOMPL", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_SOLPATCH {
            get {
                return ResourceManager.GetString("SnapshotTarget_SOLPATCH", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_SOLVULN {
            get {
                return ResourceManager.GetString("SnapshotTarget_SOLVULN", resourceCulture);
            }
        }
        
        public static string SnapshotTarget_USERGATECOMPL {
            get {
                return ResourceManager.GetString("SnapshotTarget_USERGATECOMPL", resourceCulture);
            }
        }
    }
}
