namespace Check.R.Lanlerix.Properties {
    public partial class Resources {
        
        public static string RebootOptions_Description {
            get {
                return ResourceManager.GetString("RebootOptions_Description", resourceCulture);
            }
        }
        
        public static string RebootRequired {
            get {
                return ResourceManager.GetString("RebootRequired", resourceCulture);
            }
        }
        
        public static string RebuildInventoryCacheCompleted {
            get {
                return ResourceManager.GetString("RebuildInventoryCacheCompleted", resourceCulture);
            }
        }
        
        public static string ReceiveEmailReason {
            get {
                return ResourceManager.GetString("ReceiveEmailReason", resourceCulture);
            }
        }
        
        public static string RecipientEmail {
            get {
                return ResourceManager.GetString("RecipientEmail", resourceCulture);
            }
        }
        
        public static string RecipientEmails {
            get {
                return ResourceManager.GetString("RecipientEmails", resourceCulture);
            }
        }
        
        public static string RecipientEmailsToolTip {
            get {
                return ResourceManager.GetString("RecipientEmailsToolTip", resourceCulture);
            }
        }
        
        public static string RecipientTestEmails {
            get {
                return ResourceManager.GetString("RecipientTestEmails", resourceCulture);
            }
        }
        
        public static string RecursiveTraversal {
            get {
                return ResourceManager.GetString("RecursiveTraversal", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap RED_CHECK_LOGO {
            get {
                object obj = ResourceManager.GetObject("RED_CHECK_LOGO", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string RedCheckGroupsSecurityPermissionsMessage {
            get {
                return ResourceManager.GetString("RedCheckGroupsSecurityPermissionsMessage", resourceCulture);
            }
        }
        
        public static string RedCheckGroupsUserSecurityPermissionsMessage {
            get {
                return ResourceManager.GetString("RedCheckGroupsUserSecurityPermissionsMessage", resourceCulture);
            }
        }
        
        public static string redirect_url {
            get {
                return ResourceManager.GetString("redirect_url", resourceCulture);
            }
        }
        
        public static string Reference {
            get {
                return ResourceManager.GetString("Reference", resourceCulture);
            }
        }
        
        public static string ReferenceComparingTool {
            get {
                return ResourceManager.GetString("ReferenceComparingTool", resourceCulture);
            }
        }
        
        public static string ReferenceData {
            get {
                return ResourceManager.GetString("ReferenceData", resourceCulture);
            }
        }
        
        public static string References {
            get {
                return ResourceManager.GetString("References", resourceCulture);
            }
        }
        
        public static string ReferenceScan {
            get {
                return ResourceManager.GetString("ReferenceScan", resourceCulture);
            }
        }
        
        public static string region {
            get {
                return ResourceManager.GetString("region", resourceCulture);
            }
        }
        
        public static string Registry {
            get {
                return ResourceManager.GetString("Registry", resourceCulture);
            }
        }
        
        public static string RegistryFixation {
            get {
                return ResourceManager.GetString("RegistryFixation", resourceCulture);
            }
        }
        
        public static string RegistryKeyOf {
            get {
                return ResourceManager.GetString("RegistryKeyOf", resourceCulture);
            }
        }
        
        public static string RegistryParameterNameOf {
            get {
                return ResourceManager.GetString("RegistryParameterNameOf", resourceCulture);
            }
        }
        
        public static string RegistryValueNotFound {
            get {
                return ResourceManager.GetString("RegistryValueNotFound", resourceCulture);
            }
        }
        
        public static string RegistryValueReadingError {
            get {
                return ResourceManager.GetString("RegistryValueReadingError", resourceCulture);
            }
        }
        
        public static string RegistryValueWritingError {
            get {
                return ResourceManager.GetString("RegistryValueWritingError", resourceCulture);
            }
        }
        
        public static string RegKeyExist {
            get {
                return ResourceManager.GetString("RegKeyExist", resourceCulture);
            }
        }
        
        public static string RegKeyExistForUser {
            get {
                return ResourceManager.GetString("RegKeyExistForUser", resourceCulture);
            }
        }
        
        public static string ReinstallNmap {
            get {
                return ResourceManager.GetString("ReinstallNmap", resourceCulture);
            }
        }
        
        public static string Relation {
            get {
                return ResourceManager.GetString("Relation", resourceCulture);
            }
        }
        
        public static string Release {
            get {
                return ResourceManager.GetString("Release", resourceCulture);
            }
        }
        
        public static string ReleaseDate {
            get {
                return ResourceManager.GetString("ReleaseDate", resourceCulture);
            }
        }
        
        public static string ReleaseType {
            get {
                return ResourceManager.GetString("ReleaseType", resourceCulture);
            }
        }
        
        public static string ReloadSettings {
            get {
                return ResourceManager.GetString("ReloadSettings", resourceCulture);
            }
        }
        
        public static string RemediatedShe {
            get {
                return ResourceManager.GetString("RemediatedShe", resourceCulture);
            }
        }
        
        public static string RemediatedVulnerabilities {
            get {
                return ResourceManager.GetString("RemediatedVulnerabilities", resourceCulture);
            }
        }
        
        public static string Remediation {
            get {
                return ResourceManager.GetString("Remediation", resourceCulture);
            }
        }
        
        public static string Remediation_HandlingExclusive {
            get {
                return ResourceManager.GetString("Remediation_HandlingExclusive", resourceCulture);
            }
        }
        
        public static string Remediation_IgnoreExclusive {
            get {
                return ResourceManager.GetString("Remediation_IgnoreExclusive", resourceCulture);
            }
        }
        
        public static string Remediation_InstallExclusiveOnly {
            get {
                return ResourceManager.GetString("Remediation_InstallExclusiveOnly", resourceCulture);
            }
        }
        
        public static string Remediation_RebootUserMessage {
            get {
                return ResourceManager.GetString("Remediation_RebootUserMessage", resourceCulture);
            }
        }
        
        public static string Remediation_UpdateWu {
            get {
                return ResourceManager.GetString("Remediation_UpdateWu", resourceCulture);
            }
        }
        
        public static string Remediation_WindowsUpdate {
            get {
                return ResourceManager.GetString("Remediation_WindowsUpdate", resourceCulture);
            }
        }
        
        public static string Remediation_WuRebootNeeded {
            get {
                return ResourceManager.GetString("Remediation_WuRebootNeeded", resourceCulture);
            }
        }
        
        public static string RemediationDesc {
            get {
                return ResourceManager.GetString("RemediationDesc", resourceCulture);
            }
        }
        
        public static string RemediationDesc2 {
            get {
                return ResourceManager.GetString("RemediationDesc2", resourceCulture);
            }
        }
        
        public static string RemediationState_Error {
            get {
                return ResourceManager.GetString("RemediationState_Error", resourceCulture);
            }
        }
        
        public static string RemediationState_Ok {
            get {
                return ResourceManager.GetString("RemediationState_Ok", resourceCulture);
            }
        }
        
        public static string RemediationState_Progress {
            get {
                return ResourceManager.GetString("RemediationState_Progress", resourceCulture);
            }
        }
        
        public static string RemediationState_Unknown {
            get {
                return ResourceManager.GetString("RemediationState_Unknown", resourceCulture);
            }
        }
        
        public static string RemediationState_Warn {
            get {
                return ResourceManager.GetString("RemediationState_Warn", resourceCulture);
            }
        }
        
        public static string RemoteCredentials {
            get {
                return ResourceManager.GetString("RemoteCredentials", resourceCulture);
            }
        }
        
        public static string RemoteHost {
            get {
                return ResourceManager.GetString("RemoteHost", resourceCulture);
            }
        }
        
        public static string RemoteHostNotRespond {
            get {
                return ResourceManager.GetString("RemoteHostNotRespond", resourceCulture);
            }
        }
        
        public static string RemoteMode {
            get {
                return ResourceManager.GetString("RemoteMode", resourceCulture);
            }
        }
        
        public static string RemoteOfflineSyncPath {
            get {
                return ResourceManager.GetString("RemoteOfflineSyncPath", resourceCulture);
            }
        }
        
        public static string RemotePath {
            get {
                return ResourceManager.GetString("RemotePath", resourceCulture);
            }
        }
        
        public static string RemoteScanServiceRefreshDisabled {
            get {
                return ResourceManager.GetString("RemoteScanServiceRefreshDisabled", resourceCulture);
            }
        }
        
        public static string RemoteScanServiceRefreshEnabled {
            get {
                return ResourceManager.GetString("RemoteScanServiceRefreshEnabled", resourceCulture);
            }
        }
        
        public static string RemoteSyncServiceRefreshDisabled {
            get {
                return ResourceManager.GetString("RemoteSyncServiceRefreshDisabled", resourceCulture);
            }
        }
        
        public static string RemoteSyncServiceRefreshEnabled {
            get {
                return ResourceManager.GetString("RemoteSyncServiceRefreshEnabled", resourceCulture);
            }
        }
        
        public static string RemotetargetNotRespond {
            get {
                return ResourceManager.GetString("RemotetargetNotRespond", resourceCulture);
            }
        }
        
        public static string RemoteTargets {
            get {
                return ResourceManager.GetString("RemoteTargets", resourceCulture);
            }
        }
        
        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        
        public static string RemoveControl {
            get {
                return ResourceManager.GetString("RemoveControl", resourceCulture);
            }
        }
        
        public static string RemoveCorruptedDef {
            get {
                return ResourceManager.GetString("RemoveCorruptedDef", resourceCulture);
            }
        }
        
        public static string RemoveCredential {
            get {
                return ResourceManager.GetString("RemoveCredential", resourceCulture);
            }
        }
        
        public static string Removed {
            get {
                return ResourceManager.GetString("Removed", resourceCulture);
            }
        }
        
        public static string RemovedCredentials {
            get {
                return ResourceManager.GetString("RemovedCredentials", resourceCulture);
            }
        }
        
        public static string RemovedProducts {
            get {
                return ResourceManager.GetString("RemovedProducts", resourceCulture);
            }
        }
        
        public static string RemoveDublicateFromXml {
            get {
                return ResourceManager.GetString("RemoveDublicateFromXml", resourceCulture);
            }
        }
        
        public static string RemoveGroups {
            get {
                return ResourceManager.GetString("RemoveGroups", resourceCulture);
            }
        }
        
        public static string RemoveHosts {
            get {
                return ResourceManager.GetString("RemoveHosts", resourceCulture);
            }
        }
        
        public static string RemoveJobsError {
            get {
                return ResourceManager.GetString("RemoveJobsError", resourceCulture);
            }
        }
        
        public static string RemoveTargetFromLicense {
            get {
                return ResourceManager.GetString("RemoveTargetFromLicense", resourceCulture);
            }
        }
        
        public static string Removing {
            get {
                return ResourceManager.GetString("Removing", resourceCulture);
            }
        }
        
        public static string Report {
            get {
                return ResourceManager.GetString("Report", resourceCulture);
            }
        }
        
        public static string ReportAdding {
            get {
                return ResourceManager.GetString("ReportAdding", resourceCulture);
            }
        }
        
        public static string ReportBlockHead {
            get {
                return ResourceManager.GetString("ReportBlockHead", resourceCulture);
            }
        }
        
        public static string ReportByJobExportingError {
            get {
                return ResourceManager.GetString("ReportByJobExportingError", resourceCulture);
            }
        }
        
        public static string ReportByJobGeneratingError {
            get {
                return ResourceManager.GetString("ReportByJobGeneratingError", resourceCulture);
            }
        }
        
        public static string ReportByJobNoResultsForSelectedBenchmarks {
            get {
                return ResourceManager.GetString("ReportByJobNoResultsForSelectedBenchmarks", resourceCulture);
            }
        }
        
        public static string ReportByJobSendingError {
            get {
                return ResourceManager.GetString("ReportByJobSendingError", resourceCulture);
            }
        }
        
        public static string ReportComplianceFilterWarning {
            get {
                return ResourceManager.GetString("ReportComplianceFilterWarning", resourceCulture);
            }
        }
        
        public static string ReportContainsNoData {
            get {
                return ResourceManager.GetString("ReportContainsNoData", resourceCulture);
            }
        }
        
        public static string ReportCreationGenitive {
            get {
                return ResourceManager.GetString("ReportCreationGenitive", resourceCulture);
            }
        }
        
        public static string ReportDataSelectionMode_ByJob {
            get {
                return ResourceManager.GetString("ReportDataSelectionMode_ByJob", resourceCulture);
            }
        }
        
        public static string ReportDataSelectionMode_ByTarget {
            get {
                return ResourceManager.GetString("ReportDataSelectionMode_ByTarget", resourceCulture);
            }
        }
        
        public static string ReportDataSelectionMode_ByTargets {
            get {
                return ResourceManager.GetString("ReportDataSelectionMode_ByTargets", resourceCulture);
            }
        }
        
        public static string ReportDataType_AuditIbmDb2 {
            get {
                return ResourceManager.GetString("ReportDataType_AuditIbmDb2", resourceCulture);
            }
        }
        
        public static string ReportDataType_AuditMsSql {
            get {
                return ResourceManager.GetString("ReportDataType_AuditMsSql", resourceCulture);
            }
        }
        
        public static string ReportDataType_AuditMsSqlNorsaNia {
            get {
                return ResourceManager.GetString("ReportDataType_AuditMsSqlNorsaNia", resourceCulture);
            }
        }
        
        public static string ReportDataType_AuditMySql {
            get {
                return ResourceManager.GetString("ReportDataType_AuditMySql", resourceCulture);
            }
        }
        
        public static string ReportDataType_AuditMySqlNorsaNia {
            get {
                return ResourceManager.GetString("ReportDataType_AuditMySqlNorsaNia", resourceCulture);
            }
        }
        
        public static string ReportDataType_AuditOracle {
            get {
                return ResourceManager.GetString("ReportDataType_AuditOracle", resourceCulture);
            }
        }
        
        public static string ReportDataType_AuditOracleNorsaNia {
            get {
                return ResourceManager.GetString("ReportDataType_AuditOracleNorsaNia", resourceCulture);
            }
        }
        
        public static string ReportDataType_AuditPostgreSQL {
            get {
                return ResourceManager.GetString("ReportDataType_AuditPostgreSQL", resourceCulture);
            }
        }
        
        public static string ReportDataType_AuditPostgreSQLNorsaNia {
            get {
                return ResourceManager.GetString("ReportDataType_AuditPostgreSQLNorsaNia", resourceCulture);
            }
        }
        
        public static string ReportDataType_AuditSapHana {
            get {
                return ResourceManager.GetString("ReportDataType_AuditSapHana", resourceCulture);
            }
        }
        
        public static string ReportDataType_Bruteforce {
            get {
                return ResourceManager.GetString("ReportDataType_Bruteforce", resourceCulture);
            }
        }
        
        public static string ReportDataType_Compliance {
            get {
                return ResourceManager.GetString("ReportDataType_Compliance", resourceCulture);
            }
        }
        
        public static string ReportDataType_ComplianceIndexAnalytical {
            get {
                return ResourceManager.GetString("ReportDataType_ComplianceIndexAnalytical", resourceCulture);
            }
        }
        
        public static string ReportDataType_ComplianceNorsaNia {
            get {
                return ResourceManager.GetString("ReportDataType_ComplianceNorsaNia", resourceCulture);
            }
        }
        
        public static string ReportDataType_DockerVulnerabilities {
            get {
                return ResourceManager.GetString("ReportDataType_DockerVulnerabilities", resourceCulture);
            }
        }
        
        public static string ReportDataType_Fixation {
            get {
                return ResourceManager.GetString("ReportDataType_Fixation", resourceCulture);
            }
        }
        
        public static string ReportDataType_HostDiscovery {
            get {
                return ResourceManager.GetString("ReportDataType_HostDiscovery", resourceCulture);
            }
        }
        
        public static string ReportDataType_Inventory {
            get {
                return ResourceManager.GetString("ReportDataType_Inventory", resourceCulture);
            }
        }
        
        public static string ReportDataType_Nmap {
            get {
                return ResourceManager.GetString("ReportDataType_Nmap", resourceCulture);
            }
        }
        
        public static string ReportDataType_Patch {
            get {
                return ResourceManager.GetString("ReportDataType_Patch", resourceCulture);
            }
        }
        
        public static string ReportDataType_Ping {
            get {
                return ResourceManager.GetString("ReportDataType_Ping", resourceCulture);
            }
        }
        
        public static string ReportDataType_PortScan {
            get {
                return ResourceManager.GetString("ReportDataType_PortScan", resourceCulture);
            }
        }
        
        public static string ReportDataType_Remediation {
            get {
                return ResourceManager.GetString("ReportDataType_Remediation", resourceCulture);
            }
        }
        
        public static string ReportDataType_Scada {
            get {
                return ResourceManager.GetString("ReportDataType_Scada", resourceCulture);
            }
        }
        
        public static string ReportDataType_Total {
            get {
                return ResourceManager.GetString("ReportDataType_Total", resourceCulture);
            }
        }
        
        public static string ReportDataType_Vulnerability {
            get {
                return ResourceManager.GetString("ReportDataType_Vulnerability", resourceCulture);
            }
        }
        
        public static string ReportDeleting {
            get {
                return ResourceManager.GetString("ReportDeleting", resourceCulture);
            }
        }
        
        public static string ReportFix_AddedFiles {
            get {
                return ResourceManager.GetString("ReportFix_AddedFiles", resourceCulture);
            }
        }
        
        public static string ReportFix_AddedKeys {
            get {
                return ResourceManager.GetString("ReportFix_AddedKeys", resourceCulture);
            }
        }
        
        public static string ReportFix_ChangedFiles {
            get {
                return ResourceManager.GetString("ReportFix_ChangedFiles", resourceCulture);
            }
        }
        
        public static string ReportFix_ChangedKeys {
            get {
                return ResourceManager.GetString("ReportFix_ChangedKeys", resourceCulture);
            }
        }
        
        public static string ReportFix_CS {
            get {
                return ResourceManager.GetString("ReportFix_CS", resourceCulture);
            }
        }
        
        public static string ReportFix_CSCurrent {
            get {
                return ResourceManager.GetString("ReportFix_CSCurrent", resourceCulture);
            }
        }
        
        public static string ReportFix_CSNew {
            get {
                return ResourceManager.GetString("ReportFix_CSNew", resourceCulture);
            }
        }
        
        public static string ReportFix_CSOld {
            get {
                return ResourceManager.GetString("ReportFix_CSOld", resourceCulture);
            }
        }
        
        public static string ReportFix_CSReference {
            get {
                return ResourceManager.GetString("ReportFix_CSReference", resourceCulture);
            }
        }
        
        public static string ReportFix_CSStandard {
            get {
                return ResourceManager.GetString("ReportFix_CSStandard", resourceCulture);
            }
        }
        
        public static string ReportFix_CurrentValue {
            get {
                return ResourceManager.GetString("ReportFix_CurrentValue", resourceCulture);
            }
        }
        
        public static string ReportFix_File {
            get {
                return ResourceManager.GetString("ReportFix_File", resourceCulture);
            }
        }
        
        public static string ReportFix_FileExtensions {
            get {
                return ResourceManager.GetString("ReportFix_FileExtensions", resourceCulture);
            }
        }
        
        public static string ReportFix_FileSystem {
            get {
                return ResourceManager.GetString("ReportFix_FileSystem", resourceCulture);
            }
        }
        
        public static string ReportFix_FSExcludedPaths {
            get {
                return ResourceManager.GetString("ReportFix_FSExcludedPaths", resourceCulture);
            }
        }
        
        public static string ReportFix_FSFileExtensions {
            get {
                return ResourceManager.GetString("ReportFix_FSFileExtensions", resourceCulture);
            }
        }
        
        public static string ReportFix_FSIncludedPaths {
            get {
                return ResourceManager.GetString("ReportFix_FSIncludedPaths", resourceCulture);
            }
        }
        
        public static string ReportFix_FSIncludeSubDirs {
            get {
                return ResourceManager.GetString("ReportFix_FSIncludeSubDirs", resourceCulture);
            }
        }
        
        public static string ReportFix_Key {
            get {
                return ResourceManager.GetString("ReportFix_Key", resourceCulture);
            }
        }
        
        public static string ReportFix_Parameters {
            get {
                return ResourceManager.GetString("ReportFix_Parameters", resourceCulture);
            }
        }
        
        public static string ReportFix_ReferenceValue {
            get {
                return ResourceManager.GetString("ReportFix_ReferenceValue", resourceCulture);
            }
        }
        
        public static string ReportFix_RegExcludedPaths {
            get {
                return ResourceManager.GetString("ReportFix_RegExcludedPaths", resourceCulture);
            }
        }
        
        public static string ReportFix_RegIncludedPaths {
            get {
                return ResourceManager.GetString("ReportFix_RegIncludedPaths", resourceCulture);
            }
        }
        
        public static string ReportFix_RegIncludeSubKeys {
            get {
                return ResourceManager.GetString("ReportFix_RegIncludeSubKeys", resourceCulture);
            }
        }
        
        public static string ReportFix_Registry {
            get {
                return ResourceManager.GetString("ReportFix_Registry", resourceCulture);
            }
        }
        
        public static string ReportFix_RegistryExcludedPaths {
            get {
                return ResourceManager.GetString("ReportFix_RegistryExcludedPaths", resourceCulture);
            }
        }
        
        public static string ReportFix_RegistryIncludedPaths {
            get {
                return ResourceManager.GetString("ReportFix_RegistryIncludedPaths", resourceCulture);
            }
        }
        
        public static string ReportFix_RemovedFiles {
            get {
                return ResourceManager.GetString("ReportFix_RemovedFiles", resourceCulture);
            }
        }
        
        public static string ReportFix_RemovedKeys {
            get {
                return ResourceManager.GetString("ReportFix_RemovedKeys", resourceCulture);
            }
        }
        
        public static string ReportFix_StandardValue {
            get {
                return ResourceManager.GetString("ReportFix_StandardValue", resourceCulture);
            }
        }
        
        public static string ReportFix_Value {
            get {
                return ResourceManager.GetString("ReportFix_Value", resourceCulture);
            }
        }
        
        public static string ReportFooter {
            get {
                return ResourceManager.GetString("ReportFooter", resourceCulture);
            }
        }
        
        public static string ReportGeneration {
            get {
                return ResourceManager.GetString("ReportGeneration", resourceCulture);
            }
        }
        
        public static string ReportInv_CurrentValue {
            get {
                return ResourceManager.GetString("ReportInv_CurrentValue", resourceCulture);
            }
        }
        
        public static string ReportInv_Parameter {
            get {
                return ResourceManager.GetString("ReportInv_Parameter", resourceCulture);
            }
        }
        
        public static string ReportInv_ReferenceValue {
            get {
                return ResourceManager.GetString("ReportInv_ReferenceValue", resourceCulture);
            }
        }
        
        public static string ReportInv_StandardValue {
            get {
                return ResourceManager.GetString("ReportInv_StandardValue", resourceCulture);
            }
        }
        
        public static string ReportNumber {
            get {
                return ResourceManager.GetString("ReportNumber", resourceCulture);
            }
        }
        
        public static string ReportOpenError {
            get {
                return ResourceManager.GetString("ReportOpenError", resourceCulture);
            }
        }
        
        public static string Reports {
            get {
                return ResourceManager.GetString("Reports", resourceCulture);
            }
        }
        
        public static string ReportSaved {
            get {
                return ResourceManager.GetString("ReportSaved", resourceCulture);
            }
        }
        
        public static string ReportSaveError {
            get {
                return ResourceManager.GetString("ReportSaveError", resourceCulture);
            }
        }
        
        public static string ReportScanName {
            get {
                return ResourceManager.GetString("ReportScanName", resourceCulture);
            }
        }
        
        public static string ReportsControl_ApplyFilter {
            get {
                return ResourceManager.GetString("ReportsControl_ApplyFilter", resourceCulture);
            }
        }
        
        public static string ReportsControl_DataType {
            get {
                return ResourceManager.GetString("ReportsControl_DataType", resourceCulture);
            }
        }
        
        public static string ReportsControl_GeneralRemovingErrorMessage {
            get {
                return ResourceManager.GetString("ReportsControl_GeneralRemovingErrorMessage", resourceCulture);
            }
        }
        
        public static string ReportsControl_Interval {
            get {
                return ResourceManager.GetString("ReportsControl_Interval", resourceCulture);
            }
        }
        
        public static string ReportsControl_NameAndDescription {
            get {
                return ResourceManager.GetString("ReportsControl_NameAndDescription", resourceCulture);
            }
        }
        
        public static string ReportsControl_RemovingReport {
            get {
                return ResourceManager.GetString("ReportsControl_RemovingReport", resourceCulture);
            }
        }
        
        public static string ReportsControl_Reports {
            get {
                return ResourceManager.GetString("ReportsControl_Reports", resourceCulture);
            }
        }
        
        public static string ReportsControl_ReportType {
            get {
                return ResourceManager.GetString("ReportsControl_ReportType", resourceCulture);
            }
        }
        
        public static string ReportsControl_Saved {
            get {
                return ResourceManager.GetString("ReportsControl_Saved", resourceCulture);
            }
        }
        
        public static string ReportsControl_SavingReport {
            get {
                return ResourceManager.GetString("ReportsControl_SavingReport", resourceCulture);
            }
        }
        
        public static string ReportsControl_Selected {
            get {
                return ResourceManager.GetString("ReportsControl_Selected", resourceCulture);
            }
        }
        
        public static string ReportsControl_SpecificRemovingErrorMessage {
            get {
                return ResourceManager.GetString("ReportsControl_SpecificRemovingErrorMessage", resourceCulture);
            }
        }
        
        public static string ReportsControl_StartingWith {
            get {
                return ResourceManager.GetString("ReportsControl_StartingWith", resourceCulture);
            }
        }
        
        public static string ReportsControl_Stopping {
            get {
                return ResourceManager.GetString("ReportsControl_Stopping", resourceCulture);
            }
        }
        
        public static string ReportsControl_Total {
            get {
                return ResourceManager.GetString("ReportsControl_Total", resourceCulture);
            }
        }
        
        public static string ReportsControl_ViewingCreating {
            get {
                return ResourceManager.GetString("ReportsControl_ViewingCreating", resourceCulture);
            }
        }
        
        public static string ReportsCtrlCreated {
            get {
                return ResourceManager.GetString("ReportsCtrlCreated", resourceCulture);
            }
        }
        
        public static string ReportsCtrlDataType {
            get {
                return ResourceManager.GetString("ReportsCtrlDataType", resourceCulture);
            }
        }
        
        public static string ReportsCtrlDescription {
            get {
                return ResourceManager.GetString("ReportsCtrlDescription", resourceCulture);
            }
        }
        
        public static string ReportsCtrlExceptionNoReport {
            get {
                return ResourceManager.GetString("ReportsCtrlExceptionNoReport", resourceCulture);
            }
        }
        
        public static string ReportsCtrlExceptionUnableToSave {
            get {
                return ResourceManager.GetString("ReportsCtrlExceptionUnableToSave", resourceCulture);
            }
        }
        
        public static string ReportsCtrlName {
            get {
                return ResourceManager.GetString("ReportsCtrlName", resourceCulture);
            }
        }
        
        public static string ReportsCtrlTotalReports {
            get {
                return ResourceManager.GetString("ReportsCtrlTotalReports", resourceCulture);
            }
        }
        
        public static string ReportsCtrlType {
            get {
                return ResourceManager.GetString("ReportsCtrlType", resourceCulture);
            }
        }
        
        public static string ReportSentToNetworkResource {
            get {
                return ResourceManager.GetString("ReportSentToNetworkResource", resourceCulture);
            }
        }
        
        public static string ReportsNumLoaded {
            get {
                return ResourceManager.GetString("ReportsNumLoaded", resourceCulture);
            }
        }
        
        public static string ReportStartSendToNetworkResource {
            get {
                return ResourceManager.GetString("ReportStartSendToNetworkResource", resourceCulture);
            }
        }
        
        public static string ReportType_Differentiated {
            get {
                return ResourceManager.GetString("ReportType_Differentiated", resourceCulture);
            }
        }
        
        public static string ReportType_Simple {
            get {
                return ResourceManager.GetString("ReportType_Simple", resourceCulture);
            }
        }
        
        public static string ReportVersionsIncompartible {
            get {
                return ResourceManager.GetString("ReportVersionsIncompartible", resourceCulture);
            }
        }
        
        public static string Repositories {
            get {
                return ResourceManager.GetString("Repositories", resourceCulture);
            }
        }
        
        public static string Repository {
            get {
                return ResourceManager.GetString("Repository", resourceCulture);
            }
        }
        
        public static string RequiredUpdatesCount {
            get {
                return ResourceManager.GetString("RequiredUpdatesCount", resourceCulture);
            }
        }
        
        public static string RequiredUpdatesWereNotFound {
            get {
                return ResourceManager.GetString("RequiredUpdatesWereNotFound", resourceCulture);
            }
        }
        
        public static string RequiredUpdatesWereNotInstalled {
            get {
                return ResourceManager.GetString("RequiredUpdatesWereNotInstalled", resourceCulture);
            }
        }
        
        public static string ResetFilter {
            get {
                return ResourceManager.GetString("ResetFilter", resourceCulture);
            }
        }
        
        public static string ResetSshKeyAndPassPhrase {
            get {
                return ResourceManager.GetString("ResetSshKeyAndPassPhrase", resourceCulture);
            }
        }
        
        public static string ResetStripsFilter {
            get {
                return ResourceManager.GetString("ResetStripsFilter", resourceCulture);
            }
        }
        
        public static string Resource {
            get {
                return ResourceManager.GetString("Resource", resourceCulture);
            }
        }
        
        public static string RestartApplication {
            get {
                return ResourceManager.GetString("RestartApplication", resourceCulture);
            }
        }
        
        public static string RestartingServerDesc {
            get {
                return ResourceManager.GetString("RestartingServerDesc", resourceCulture);
            }
        }
        
        public static string RestartProgramToApplyChanges {
            get {
                return ResourceManager.GetString("RestartProgramToApplyChanges", resourceCulture);
            }
        }
        
        public static string RestartServerQuestion {
            get {
                return ResourceManager.GetString("RestartServerQuestion", resourceCulture);
            }
        }
        
        public static string RestartServers {
            get {
                return ResourceManager.GetString("RestartServers", resourceCulture);
            }
        }
        
        public static string RestartServersDescription {
            get {
                return ResourceManager.GetString("RestartServersDescription", resourceCulture);
            }
        }
        
        public static string RestrictFileSize {
            get {
                return ResourceManager.GetString("RestrictFileSize", resourceCulture);
            }
        }
        
        public static string Result {
            get {
                return ResourceManager.GetString("Result", resourceCulture);
            }
        }
        
        public static string ResultEnumeration_Error {
            get {
                return ResourceManager.GetString("ResultEnumeration_Error", resourceCulture);
            }
        }
        
        public static string ResultEnumeration_False {
            get {
                return ResourceManager.GetString("ResultEnumeration_False", resourceCulture);
            }
        }
        
        public static string ResultEnumeration_NotApplicable {
            get {
                return ResourceManager.GetString("ResultEnumeration_NotApplicable", resourceCulture);
            }
        }
        
        public static string ResultEnumeration_NotEvaluated {
            get {
                return ResourceManager.GetString("ResultEnumeration_NotEvaluated", resourceCulture);
            }
        }
        
        public static string ResultEnumeration_True {
            get {
                return ResourceManager.GetString("ResultEnumeration_True", resourceCulture);
            }
        }
        
        public static string ResultEnumeration_Unknown {
            get {
                return ResourceManager.GetString("ResultEnumeration_Unknown", resourceCulture);
            }
        }
        
        public static string ResultingScan {
            get {
                return ResourceManager.GetString("ResultingScan", resourceCulture);
            }
        }
        
        public static string ResultOfQuery {
            get {
                return ResourceManager.GetString("ResultOfQuery", resourceCulture);
            }
        }
        
        public static string Results {
            get {
                return ResourceManager.GetString("Results", resourceCulture);
            }
        }
        
        public static string ResultsColon {
            get {
                return ResourceManager.GetString("ResultsColon", resourceCulture);
            }
        }
        
        public static string ResultsFileStoredOnServer {
            get {
                return ResourceManager.GetString("ResultsFileStoredOnServer", resourceCulture);
            }
        }
        
        public static string ResultsLoadingError {
            get {
                return ResourceManager.GetString("ResultsLoadingError", resourceCulture);
            }
        }
        
        public static string RetrievingLogFromRemoteTarget {
            get {
                return ResourceManager.GetString("RetrievingLogFromRemoteTarget", resourceCulture);
            }
        }
        
        public static string ReturnedIncorrectResult {
            get {
                return ResourceManager.GetString("ReturnedIncorrectResult", resourceCulture);
            }
        }
        
        public static string Rights {
            get {
                return ResourceManager.GetString("Rights", resourceCulture);
            }
        }
    }
}
