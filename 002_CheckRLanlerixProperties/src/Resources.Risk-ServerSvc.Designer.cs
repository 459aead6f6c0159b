namespace Check.R.Lanlerix.Properties {
    public partial class Resources {

        public static string Risk {
            get {
                return ResourceManager.GetString("Risk", resourceCulture);
            }
        }

        public static string RiskLevels {
            get {
                return ResourceManager.GetString("RiskLevels", resourceCulture);
            }
        }

        public static string Role {
            get {
                return ResourceManager.GetString("Role", resourceCulture);
            }
        }

        public static string Roles {
            get {
                return ResourceManager.GetString("Roles", resourceCulture);
            }
        }

        public static string RootDir {
            get {
                return ResourceManager.GetString("RootDir", resourceCulture);
            }
        }

        public static string rpcinfo {
            get {
                return ResourceManager.GetString("rpcinfo", resourceCulture);
            }
        }

        public static string rtsp_methods {
            get {
                return ResourceManager.GetString("rtsp-methods", resourceCulture);
            }
        }

        public static string Rule {
            get {
                return ResourceManager.GetString("Rule", resourceCulture);
            }
        }

        public static string RuleExecutionResults {
            get {
                return ResourceManager.GetString("RuleExecutionResults", resourceCulture);
            }
        }

        public static string Rules {
            get {
                return ResourceManager.GetString("Rules", resourceCulture);
            }
        }

        public static string RulesAll {
            get {
                return ResourceManager.GetString("RulesAll", resourceCulture);
            }
        }

        public static string RuleSeverities {
            get {
                return ResourceManager.GetString("RuleSeverities", resourceCulture);
            }
        }

        public static string RulesSearch {
            get {
                return ResourceManager.GetString("RulesSearch", resourceCulture);
            }
        }

        public static string RulesSuccessful {
            get {
                return ResourceManager.GetString("RulesSuccessful", resourceCulture);
            }
        }

        public static string RulesUnsuccessful {
            get {
                return ResourceManager.GetString("RulesUnsuccessful", resourceCulture);
            }
        }

        public static string RunJob {
            get {
                return ResourceManager.GetString("RunJob", resourceCulture);
            }
        }

        public static string Running {
            get {
                return ResourceManager.GetString("Running", resourceCulture);
            }
        }

        public static string RunningConfiguration {
            get {
                return ResourceManager.GetString("RunningConfiguration", resourceCulture);
            }
        }

        public static string RunOfflineSyncOnConsoleStart {
            get {
                return ResourceManager.GetString("RunOfflineSyncOnConsoleStart", resourceCulture);
            }
        }

        public static string RunScanServer {
            get {
                return ResourceManager.GetString("RunScanServer", resourceCulture);
            }
        }

        public static string RunSyncOnConsoleStart {
            get {
                return ResourceManager.GetString("RunSyncOnConsoleStart", resourceCulture);
            }
        }

        public static string rusers {
            get {
                return ResourceManager.GetString("rusers", resourceCulture);
            }
        }

        public static string RussianLettersInNmapDictionaryPath {
            get {
                return ResourceManager.GetString("RussianLettersInNmapDictionaryPath", resourceCulture);
            }
        }

        public static string NorsaNiaApdexRP {
            get {
                return ResourceManager.GetString("NorsaNiaApdexRP", resourceCulture);
            }
        }

        public static string NorsaNiaHideLongTargetLists {
            get {
                return ResourceManager.GetString("NorsaNiaHideLongTargetLists", resourceCulture);
            }
        }

        public static string NorsaNiaIncludePassRulesTitle {
            get {
                return ResourceManager.GetString("NorsaNiaIncludePassRulesTitle", resourceCulture);
            }
        }

        public static string NorsaNiaRulesBarChart {
            get {
                return ResourceManager.GetString("NorsaNiaRulesBarChart", resourceCulture);
            }
        }

        public static string NorsaNiaRulesTable {
            get {
                return ResourceManager.GetString("NorsaNiaRulesTable", resourceCulture);
            }
        }

        public static string NorsaNiaRulesTableFail {
            get {
                return ResourceManager.GetString("NorsaNiaRulesTableFail", resourceCulture);
            }
        }

        public static string NorsaNiaTargetsTable {
            get {
                return ResourceManager.GetString("NorsaNiaTargetsTable", resourceCulture);
            }
        }

        public static string RWin_AutoQReportDescription {
            get {
                return ResourceManager.GetString("RWin_AutoQReportDescription", resourceCulture);
            }
        }

        public static string RWin_Count {
            get {
                return ResourceManager.GetString("RWin_Count", resourceCulture);
            }
        }

        public static string RWin_Description {
            get {
                return ResourceManager.GetString("RWin_Description", resourceCulture);
            }
        }

        public static string RWin_FirstSnap {
            get {
                return ResourceManager.GetString("RWin_FirstSnap", resourceCulture);
            }
        }

        public static string RWin_ForAllTargets {
            get {
                return ResourceManager.GetString("RWin_ForAllTargets", resourceCulture);
            }
        }

        public static string RWin_JobExecutionResults {
            get {
                return ResourceManager.GetString("RWin_JobExecutionResults", resourceCulture);
            }
        }

        public static string RWin_JobExecutionsCount {
            get {
                return ResourceManager.GetString("RWin_JobExecutionsCount", resourceCulture);
            }
        }

        public static string RWin_JobGroupsAndTargets {
            get {
                return ResourceManager.GetString("RWin_JobGroupsAndTargets", resourceCulture);
            }
        }

        public static string RWin_JobLastStartTime {
            get {
                return ResourceManager.GetString("RWin_JobLastStartTime", resourceCulture);
            }
        }

        public static string RWin_JobLastStopTime {
            get {
                return ResourceManager.GetString("RWin_JobLastStopTime", resourceCulture);
            }
        }

        public static string RWin_Jobs {
            get {
                return ResourceManager.GetString("RWin_Jobs", resourceCulture);
            }
        }

        public static string RWin_JobScanType {
            get {
                return ResourceManager.GetString("RWin_JobScanType", resourceCulture);
            }
        }

        public static string RWin_NewReportSettings {
            get {
                return ResourceManager.GetString("RWin_NewReportSettings", resourceCulture);
            }
        }

        public static string RWin_NoContent {
            get {
                return ResourceManager.GetString("RWin_NoContent", resourceCulture);
            }
        }

        public static string RWin_NoContentDesc {
            get {
                return ResourceManager.GetString("RWin_NoContentDesc", resourceCulture);
            }
        }

        public static string RWin_NoContentSnap {
            get {
                return ResourceManager.GetString("RWin_NoContentSnap", resourceCulture);
            }
        }

        public static string RWin_Report {
            get {
                return ResourceManager.GetString("RWin_Report", resourceCulture);
            }
        }

        public static string RWin_ReportDataMissMessage {
            get {
                return ResourceManager.GetString("RWin_ReportDataMissMessage", resourceCulture);
            }
        }

        public static string RWin_ReportGeneratingError {
            get {
                return ResourceManager.GetString("RWin_ReportGeneratingError", resourceCulture);
            }
        }

        public static string RWin_ReportName {
            get {
                return ResourceManager.GetString("RWin_ReportName", resourceCulture);
            }
        }

        public static string RWin_ScanResults {
            get {
                return ResourceManager.GetString("RWin_ScanResults", resourceCulture);
            }
        }

        public static string RWIn_ScansDesc {
            get {
                return ResourceManager.GetString("RWIn_ScansDesc", resourceCulture);
            }
        }

        public static string RWin_ScanStartTime {
            get {
                return ResourceManager.GetString("RWin_ScanStartTime", resourceCulture);
            }
        }

        public static string RWin_ScanStopTime {
            get {
                return ResourceManager.GetString("RWin_ScanStopTime", resourceCulture);
            }
        }

        public static string RWin_ScanTitle {
            get {
                return ResourceManager.GetString("RWin_ScanTitle", resourceCulture);
            }
        }

        public static string RWin_SecondSnap {
            get {
                return ResourceManager.GetString("RWin_SecondSnap", resourceCulture);
            }
        }

        public static string RWin_SelectAll {
            get {
                return ResourceManager.GetString("RWin_SelectAll", resourceCulture);
            }
        }

        public static string RWin_SelectData {
            get {
                return ResourceManager.GetString("RWin_SelectData", resourceCulture);
            }
        }

        public static string RWin_SpecifyJobs {
            get {
                return ResourceManager.GetString("RWin_SpecifyJobs", resourceCulture);
            }
        }

        public static string RWin_SpecifyTheParameters {
            get {
                return ResourceManager.GetString("RWin_SpecifyTheParameters", resourceCulture);
            }
        }

        public static string RWin_StartStop {
            get {
                return ResourceManager.GetString("RWin_StartStop", resourceCulture);
            }
        }

        public static string RWin_Targets {
            get {
                return ResourceManager.GetString("RWin_Targets", resourceCulture);
            }
        }

        public static string RWin_TargetScanResults {
            get {
                return ResourceManager.GetString("RWin_TargetScanResults", resourceCulture);
            }
        }

        public static string RWin_Type {
            get {
                return ResourceManager.GetString("RWin_Type", resourceCulture);
            }
        }

        public static string RWin_UnselectAll {
            get {
                return ResourceManager.GetString("RWin_UnselectAll", resourceCulture);
            }
        }

        public static string RWIn_UseLatestResults {
            get {
                return ResourceManager.GetString("RWIn_UseLatestResults", resourceCulture);
            }
        }

        public static string Salt {
            get {
                return ResourceManager.GetString("Salt", resourceCulture);
            }
        }

        public static string Satisfactory {
            get {
                return ResourceManager.GetString("Satisfactory", resourceCulture);
            }
        }

        public static string Saturday {
            get {
                return ResourceManager.GetString("Saturday", resourceCulture);
            }
        }

        public static string SavedCredentials {
            get {
                return ResourceManager.GetString("SavedCredentials", resourceCulture);
            }
        }

        public static string SavedCredentialsDesc {
            get {
                return ResourceManager.GetString("SavedCredentialsDesc", resourceCulture);
            }
        }

        public static string SaveNotTrueOvalResults {
            get {
                return ResourceManager.GetString("SaveNotTrueOvalResults", resourceCulture);
            }
        }

        public static string SavePrintableVersion {
            get {
                return ResourceManager.GetString("SavePrintableVersion", resourceCulture);
            }
        }

        public static string SaveRawReport {
            get {
                return ResourceManager.GetString("SaveRawReport", resourceCulture);
            }
        }

        public static string SaveRawScadaOutput {
            get {
                return ResourceManager.GetString("SaveRawScadaOutput", resourceCulture);
            }
        }

        public static string SaveStripChanges {
            get {
                return ResourceManager.GetString("SaveStripChanges", resourceCulture);
            }
        }

        public static string SaveXccdfCollectedItems {
            get {
                return ResourceManager.GetString("SaveXccdfCollectedItems", resourceCulture);
            }
        }

        public static string SaveXccdfNotTrueCollectedItems {
            get {
                return ResourceManager.GetString("SaveXccdfNotTrueCollectedItems", resourceCulture);
            }
        }

        public static string SavingFileInDB {
            get {
                return ResourceManager.GetString("SavingFileInDB", resourceCulture);
            }
        }

        public static string SavingResults {
            get {
                return ResourceManager.GetString("SavingResults", resourceCulture);
            }
        }

        public static string SavingResultsFor {
            get {
                return ResourceManager.GetString("SavingResultsFor", resourceCulture);
            }
        }

        public static string SavingResultsForHost {
            get {
                return ResourceManager.GetString("SavingResultsForHost", resourceCulture);
            }
        }

        public static string SavingResultsFortarget {
            get {
                return ResourceManager.GetString("SavingResultsFortarget", resourceCulture);
            }
        }

        public static string ScadaCpe {
            get {
                return ResourceManager.GetString("ScadaCpe", resourceCulture);
            }
        }

        public static string ScadaHardware {
            get {
                return ResourceManager.GetString("ScadaHardware", resourceCulture);
            }
        }

        public static string ScadaInfo {
            get {
                return ResourceManager.GetString("ScadaInfo", resourceCulture);
            }
        }

        public static string ScadaInventory {
            get {
                return ResourceManager.GetString("ScadaInventory", resourceCulture);
            }
        }

        public static string ScadaModules {
            get {
                return ResourceManager.GetString("ScadaModules", resourceCulture);
            }
        }

        public static string ScadaOptions {
            get {
                return ResourceManager.GetString("ScadaOptions", resourceCulture);
            }
        }

        public static string ScadaOutputParsingError {
            get {
                return ResourceManager.GetString("ScadaOutputParsingError", resourceCulture);
            }
        }

        public static string ScadaProtocols {
            get {
                return ResourceManager.GetString("ScadaProtocols", resourceCulture);
            }
        }

        public static string ScadaSoftware {
            get {
                return ResourceManager.GetString("ScadaSoftware", resourceCulture);
            }
        }

        public static string Scan {
            get {
                return ResourceManager.GetString("Scan", resourceCulture);
            }
        }

        public static string Scan_Full {
            get {
                return ResourceManager.GetString("Scan_Full", resourceCulture);
            }
        }

        public static string Scan_Quick {
            get {
                return ResourceManager.GetString("Scan_Quick", resourceCulture);
            }
        }

        public static string Scan1 {
            get {
                return ResourceManager.GetString("Scan1", resourceCulture);
            }
        }

        public static string Scan2 {
            get {
                return ResourceManager.GetString("Scan2", resourceCulture);
            }
        }

        public static string ScanAdding {
            get {
                return ResourceManager.GetString("ScanAdding", resourceCulture);
            }
        }

        public static string ScanAllBenchmarkProfiles {
            get {
                return ResourceManager.GetString("ScanAllBenchmarkProfiles", resourceCulture);
            }
        }

        public static string ScanDate {
            get {
                return ResourceManager.GetString("ScanDate", resourceCulture);
            }
        }

        public static string ScanDeleting {
            get {
                return ResourceManager.GetString("ScanDeleting", resourceCulture);
            }
        }

        public static string ScanError {
            get {
                return ResourceManager.GetString("ScanError", resourceCulture);
            }
        }

        public static string ScanExecutionError {
            get {
                return ResourceManager.GetString("ScanExecutionError", resourceCulture);
            }
        }

        public static string ScanGroupNeededDecriptionBeginning {
            get {
                return ResourceManager.GetString("ScanGroupNeededDecriptionBeginning", resourceCulture);
            }
        }

        public static string ScanHistoryDeletionRequest {
            get {
                return ResourceManager.GetString("ScanHistoryDeletionRequest", resourceCulture);
            }
        }

        public static string ScanIsUnderControl {
            get {
                return ResourceManager.GetString("ScanIsUnderControl", resourceCulture);
            }
        }

        public static string ScanningService {
            get {
                return ResourceManager.GetString("ScanningService", resourceCulture);
            }
        }

        public static string ScanningServiceCommandError {
            get {
                return ResourceManager.GetString("ScanningServiceCommandError", resourceCulture);
            }
        }

        public static string ScanningServiceError {
            get {
                return ResourceManager.GetString("ScanningServiceError", resourceCulture);
            }
        }

        public static string ScanningServiceInstallError {
            get {
                return ResourceManager.GetString("ScanningServiceInstallError", resourceCulture);
            }
        }

        public static string ScanNumber {
            get {
                return ResourceManager.GetString("ScanNumber", resourceCulture);
            }
        }

        public static string ScanProfileFull {
            get {
                return ResourceManager.GetString("ScanProfileFull", resourceCulture);
            }
        }

        public static string ScanProfileFullUDP {
            get {
                return ResourceManager.GetString("ScanProfileFullUDP", resourceCulture);
            }
        }

        public static string ScanProfileReference {
            get {
                return ResourceManager.GetString("ScanProfileReference", resourceCulture);
            }
        }

        public static string ScanProfileReferenceUDP {
            get {
                return ResourceManager.GetString("ScanProfileReferenceUDP", resourceCulture);
            }
        }

        public static string ScanProfileStandard {
            get {
                return ResourceManager.GetString("ScanProfileStandard", resourceCulture);
            }
        }

        public static string ScanProfileStandardUDP {
            get {
                return ResourceManager.GetString("ScanProfileStandardUDP", resourceCulture);
            }
        }

        public static string ScanResult_LoginPassNotBruteforced {
            get {
                return ResourceManager.GetString("ScanResult_LoginPassNotBruteforced", resourceCulture);
            }
        }

        public static string ScanResult_NoBenchmark {
            get {
                return ResourceManager.GetString("ScanResult_NoBenchmark", resourceCulture);
            }
        }

        public static string ScanResult_NoData {
            get {
                return ResourceManager.GetString("ScanResult_NoData", resourceCulture);
            }
        }

        public static string ScanResult_OpenPortsNotDiscovered {
            get {
                return ResourceManager.GetString("ScanResult_OpenPortsNotDiscovered", resourceCulture);
            }
        }

        public static string ScanResult_PatchNotFound {
            get {
                return ResourceManager.GetString("ScanResult_PatchNotFound", resourceCulture);
            }
        }

        public static string ScanResult_VulnNotFound {
            get {
                return ResourceManager.GetString("ScanResult_VulnNotFound", resourceCulture);
            }
        }

        public static string ScanResultNotFound {
            get {
                return ResourceManager.GetString("ScanResultNotFound", resourceCulture);
            }
        }

        public static string ScanResults {
            get {
                return ResourceManager.GetString("ScanResults", resourceCulture);
            }
        }

        public static string ScanResultsFiltering {
            get {
                return ResourceManager.GetString("ScanResultsFiltering", resourceCulture);
            }
        }

        public static string ScanResultsFilteringDesc {
            get {
                return ResourceManager.GetString("ScanResultsFilteringDesc", resourceCulture);
            }
        }

        public static string ScanResultsLoadError {
            get {
                return ResourceManager.GetString("ScanResultsLoadError", resourceCulture);
            }
        }

        public static string ScanResultSummaryTable {
            get {
                return ResourceManager.GetString("ScanResultSummaryTable", resourceCulture);
            }
        }

        public static string Scans {
            get {
                return ResourceManager.GetString("Scans", resourceCulture);
            }
        }

        public static string ScanServer {
            get {
                return ResourceManager.GetString("ScanServer", resourceCulture);
            }
        }

        public static string ScanServerNotRunning {
            get {
                return ResourceManager.GetString("ScanServerNotRunning", resourceCulture);
            }
        }

        public static string ScanServerOK {
            get {
                return ResourceManager.GetString("ScanServerOK", resourceCulture);
            }
        }

        public static string ScanServerOKDescription {
            get {
                return ResourceManager.GetString("ScanServerOKDescription", resourceCulture);
            }
        }

        public static string ScanService_JobAutoCheck {
            get {
                return ResourceManager.GetString("ScanService_JobAutoCheck", resourceCulture);
            }
        }

        public static string ScanService_JobAutoCheckError {
            get {
                return ResourceManager.GetString("ScanService_JobAutoCheckError", resourceCulture);
            }
        }

        public static string ScanService_RestartToContinue {
            get {
                return ResourceManager.GetString("ScanService_RestartToContinue", resourceCulture);
            }
        }

        public static string ScanService_UnableRefreshSettings {
            get {
                return ResourceManager.GetString("ScanService_UnableRefreshSettings", resourceCulture);
            }
        }

        public static string ScanServiceCommandError {
            get {
                return ResourceManager.GetString("ScanServiceCommandError", resourceCulture);
            }
        }

        public static string ScanServiceError {
            get {
                return ResourceManager.GetString("ScanServiceError", resourceCulture);
            }
        }

        public static string ScanServiceInstallError {
            get {
                return ResourceManager.GetString("ScanServiceInstallError", resourceCulture);
            }
        }

        public static string ScanServiceLogs {
            get {
                return ResourceManager.GetString("ScanServiceLogs", resourceCulture);
            }
        }

        public static string ScansWillBeShownHere {
            get {
                return ResourceManager.GetString("ScansWillBeShownHere", resourceCulture);
            }
        }

        public static string ScanType {
            get {
                return ResourceManager.GetString("ScanType", resourceCulture);
            }
        }

        public static string ScanTypes {
            get {
                return ResourceManager.GetString("ScanTypes", resourceCulture);
            }
        }

        public static string ScanTypesDesc {
            get {
                return ResourceManager.GetString("ScanTypesDesc", resourceCulture);
            }
        }

        public static string ScanWithIdNotExist {
            get {
                return ResourceManager.GetString("ScanWithIdNotExist", resourceCulture);
            }
        }

        public static string SCAPProcessorVersion {
            get {
                return ResourceManager.GetString("SCAPProcessorVersion", resourceCulture);
            }
        }

        public static string Schedule {
            get {
                return ResourceManager.GetString("Schedule", resourceCulture);
            }
        }

        public static string ScheduleColumn {
            get {
                return ResourceManager.GetString("ScheduleColumn", resourceCulture);
            }
        }

        public static string ScheduledStartTimeRunOut {
            get {
                return ResourceManager.GetString("ScheduledStartTimeRunOut", resourceCulture);
            }
        }

        public static string ScheduleType_Daily {
            get {
                return ResourceManager.GetString("ScheduleType_Daily", resourceCulture);
            }
        }

        public static string ScheduleType_Hourly {
            get {
                return ResourceManager.GetString("ScheduleType_Hourly", resourceCulture);
            }
        }

        public static string ScheduleType_Minutely {
            get {
                return ResourceManager.GetString("ScheduleType_Minutely", resourceCulture);
            }
        }

        public static string ScheduleType_Monthly {
            get {
                return ResourceManager.GetString("ScheduleType_Monthly", resourceCulture);
            }
        }

        public static string ScheduleType_OneTime {
            get {
                return ResourceManager.GetString("ScheduleType_OneTime", resourceCulture);
            }
        }

        public static string ScheduleType_Weekly {
            get {
                return ResourceManager.GetString("ScheduleType_Weekly", resourceCulture);
            }
        }

        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }

        public static string SearchList {
            get {
                return ResourceManager.GetString("SearchList", resourceCulture);
            }
        }

        public static string SearchLists {
            get {
                return ResourceManager.GetString("SearchLists", resourceCulture);
            }
        }

        public static string SearchOption_All {
            get {
                return ResourceManager.GetString("SearchOption_All", resourceCulture);
            }
        }

        public static string SearchOption_TopOnly {
            get {
                return ResourceManager.GetString("SearchOption_TopOnly", resourceCulture);
            }
        }

        public static string SearchPatterns {
            get {
                return ResourceManager.GetString("SearchPatterns", resourceCulture);
            }
        }

        public static string SearchType {
            get {
                return ResourceManager.GetString("SearchType", resourceCulture);
            }
        }

        public static string SecondScan {
            get {
                return ResourceManager.GetString("SecondScan", resourceCulture);
            }
        }

        public static string SecondsShort {
            get {
                return ResourceManager.GetString("SecondsShort", resourceCulture);
            }
        }

        public static string Security {
            get {
                return ResourceManager.GetString("Security", resourceCulture);
            }
        }

        public static string Security_types_name {
            get {
                return ResourceManager.GetString("Security types:name", resourceCulture);
            }
        }

        public static string Security_types_type {
            get {
                return ResourceManager.GetString("Security types:type", resourceCulture);
            }
        }

        public static string SecurityOptions {
            get {
                return ResourceManager.GetString("SecurityOptions", resourceCulture);
            }
        }

        public static string SecurityUpdates {
            get {
                return ResourceManager.GetString("SecurityUpdates", resourceCulture);
            }
        }

        public static string SeeCollectedItems {
            get {
                return ResourceManager.GetString("SeeCollectedItems", resourceCulture);
            }
        }

        public static string SelectADTreeNodeViewTitle {
            get {
                return ResourceManager.GetString("SelectADTreeNodeViewTitle", resourceCulture);
            }
        }

        public static string SelectAudit {
            get {
                return ResourceManager.GetString("SelectAudit", resourceCulture);
            }
        }

        public static string SelectDirForOfflineSync {
            get {
                return ResourceManager.GetString("SelectDirForOfflineSync", resourceCulture);
            }
        }

        public static string SelectDirForOfflineSyncDesc {
            get {
                return ResourceManager.GetString("SelectDirForOfflineSyncDesc", resourceCulture);
            }
        }

        public static string Selected {
            get {
                return ResourceManager.GetString("Selected", resourceCulture);
            }
        }

        public static string Selected0 {
            get {
                return ResourceManager.GetString("Selected0", resourceCulture);
            }
        }

        public static string SelectedFile0NotContainsDefinitions {
            get {
                return ResourceManager.GetString("SelectedFile0NotContainsDefinitions", resourceCulture);
            }
        }

        public static string SelectedFileNotContainsDefinitions {
            get {
                return ResourceManager.GetString("SelectedFileNotContainsDefinitions", resourceCulture);
            }
        }

        public static string SelectedProfileNotFound {
            get {
                return ResourceManager.GetString("SelectedProfileNotFound", resourceCulture);
            }
        }

        public static string SelectedResults {
            get {
                return ResourceManager.GetString("SelectedResults", resourceCulture);
            }
        }

        public static string SelectForDetails {
            get {
                return ResourceManager.GetString("SelectForDetails", resourceCulture);
            }
        }

        public static string SelectGroup {
            get {
                return ResourceManager.GetString("SelectGroup", resourceCulture);
            }
        }

        public static string SelectGroupWindowDesc {
            get {
                return ResourceManager.GetString("SelectGroupWindowDesc", resourceCulture);
            }
        }

        public static string SelectGroupWindowHeader {
            get {
                return ResourceManager.GetString("SelectGroupWindowHeader", resourceCulture);
            }
        }

        public static string SelectGroupWindowTitle {
            get {
                return ResourceManager.GetString("SelectGroupWindowTitle", resourceCulture);
            }
        }

        public static string SelectJobScanWindowDesc {
            get {
                return ResourceManager.GetString("SelectJobScanWindowDesc", resourceCulture);
            }
        }

        public static string SelectJobWindowDesc {
            get {
                return ResourceManager.GetString("SelectJobWindowDesc", resourceCulture);
            }
        }

        public static string SelectJobWindowHeader {
            get {
                return ResourceManager.GetString("SelectJobWindowHeader", resourceCulture);
            }
        }

        public static string SelectJobWindowTitle {
            get {
                return ResourceManager.GetString("SelectJobWindowTitle", resourceCulture);
            }
        }

        public static string SelectNone {
            get {
                return ResourceManager.GetString("SelectNone", resourceCulture);
            }
        }

        public static string SelectStripWindowDesc {
            get {
                return ResourceManager.GetString("SelectStripWindowDesc", resourceCulture);
            }
        }

        public static string SelectStripWindowHeader {
            get {
                return ResourceManager.GetString("SelectStripWindowHeader", resourceCulture);
            }
        }

        public static string SelectTargetWindowDesc {
            get {
                return ResourceManager.GetString("SelectTargetWindowDesc", resourceCulture);
            }
        }

        public static string SelectTargetWindowHeader {
            get {
                return ResourceManager.GetString("SelectTargetWindowHeader", resourceCulture);
            }
        }

        public static string SelectTargetWindowTitle {
            get {
                return ResourceManager.GetString("SelectTargetWindowTitle", resourceCulture);
            }
        }

        public static string SendByEmail {
            get {
                return ResourceManager.GetString("SendByEmail", resourceCulture);
            }
        }

        public static string SendEmailOnSyncComplete {
            get {
                return ResourceManager.GetString("SendEmailOnSyncComplete", resourceCulture);
            }
        }

        public static string SenderEmail {
            get {
                return ResourceManager.GetString("SenderEmail", resourceCulture);
            }
        }

        public static string SendingMail {
            get {
                return ResourceManager.GetString("SendingMail", resourceCulture);
            }
        }

        public static string SendingNmapRequest {
            get {
                return ResourceManager.GetString("SendingNmapRequest", resourceCulture);
            }
        }

        public static string SendingNmapRequests {
            get {
                return ResourceManager.GetString("SendingNmapRequests", resourceCulture);
            }
        }

        public static string SendingReport {
            get {
                return ResourceManager.GetString("SendingReport", resourceCulture);
            }
        }

        public static string SendingReportError {
            get {
                return ResourceManager.GetString("SendingReportError", resourceCulture);
            }
        }

        public static string SendingReportFailed {
            get {
                return ResourceManager.GetString("SendingReportFailed", resourceCulture);
            }
        }

        public static string SendReportByEmailAfterCreating {
            get {
                return ResourceManager.GetString("SendReportByEmailAfterCreating", resourceCulture);
            }
        }

        public static string SendTestEmail {
            get {
                return ResourceManager.GetString("SendTestEmail", resourceCulture);
            }
        }

        public static string SendTestLetter {
            get {
                return ResourceManager.GetString("SendTestLetter", resourceCulture);
            }
        }

        public static string Separator {
            get {
                return ResourceManager.GetString("Separator", resourceCulture);
            }
        }

        public static string SercerSvc_ErrorSendingCallback {
            get {
                return ResourceManager.GetString("SercerSvc_ErrorSendingCallback", resourceCulture);
            }
        }

        public static string SerialNumber {
            get {
                return ResourceManager.GetString("SerialNumber", resourceCulture);
            }
        }

        public static string Server {
            get {
                return ResourceManager.GetString("Server", resourceCulture);
            }
        }

        public static string server_host_key_algorithms {
            get {
                return ResourceManager.GetString("server_host_key_algorithms", resourceCulture);
            }
        }

        public static string Server_version {
            get {
                return ResourceManager.GetString("Server version", resourceCulture);
            }
        }

        public static string ServerConnectionAttempt {
            get {
                return ResourceManager.GetString("ServerConnectionAttempt", resourceCulture);
            }
        }

        public static string ServerConnectionLimitExhausted {
            get {
                return ResourceManager.GetString("ServerConnectionLimitExhausted", resourceCulture);
            }
        }

        public static string ServerEventHandlingError {
            get {
                return ResourceManager.GetString("ServerEventHandlingError", resourceCulture);
            }
        }

        public static string ServerFeature {
            get {
                return ResourceManager.GetString("ServerFeature", resourceCulture);
            }
        }

        public static string ServerFeatures {
            get {
                return ResourceManager.GetString("ServerFeatures", resourceCulture);
            }
        }

        public static string ServerHost_Closing {
            get {
                return ResourceManager.GetString("ServerHost_Closing", resourceCulture);
            }
        }

        public static string ServerHost_ClosingError {
            get {
                return ResourceManager.GetString("ServerHost_ClosingError", resourceCulture);
            }
        }

        public static string ServerHost_Opening {
            get {
                return ResourceManager.GetString("ServerHost_Opening", resourceCulture);
            }
        }

        public static string ServerHost_OpeningError {
            get {
                return ResourceManager.GetString("ServerHost_OpeningError", resourceCulture);
            }
        }

        public static string ServerNotAvailable {
            get {
                return ResourceManager.GetString("ServerNotAvailable", resourceCulture);
            }
        }

        public static string ServerProtocols {
            get {
                return ResourceManager.GetString("ServerProtocols", resourceCulture);
            }
        }

        public static string ServerResponceAdopted {
            get {
                return ResourceManager.GetString("ServerResponceAdopted", resourceCulture);
            }
        }

        public static string servers {
            get {
                return ResourceManager.GetString("servers", resourceCulture);
            }
        }

        public static string ServerSvc_CallbackChannelOpened {
            get {
                return ResourceManager.GetString("ServerSvc_CallbackChannelOpened", resourceCulture);
            }
        }

        public static string ServerSvc_CallbackChannelState {
            get {
                return ResourceManager.GetString("ServerSvc_CallbackChannelState", resourceCulture);
            }
        }

        public static string ServerSvc_CheckingDB {
            get {
                return ResourceManager.GetString("ServerSvc_CheckingDB", resourceCulture);
            }
        }

        public static string ServerSvc_ClosedState {
            get {
                return ResourceManager.GetString("ServerSvc_ClosedState", resourceCulture);
            }
        }

        public static string ServerSvc_DBSuccess {
            get {
                return ResourceManager.GetString("ServerSvc_DBSuccess", resourceCulture);
            }
        }
    }
}
