namespace Check.R.Lanlerix.Properties {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    public partial class Resources {
        
        public static string UnableToSyncLicenseWithDb {
            get {
                return ResourceManager.GetString("UnableToSyncLicenseWithDb", resourceCulture);
            }
        }
        
        public static string UnableToTransferOrSaveRemediationLog {
            get {
                return ResourceManager.GetString("UnableToTransferOrSaveRemediationLog", resourceCulture);
            }
        }
        
        public static string UnableToUpdateWua {
            get {
                return ResourceManager.GetString("UnableToUpdateWua", resourceCulture);
            }
        }
        
        public static string Unacceptable {
            get {
                return ResourceManager.GetString("Unacceptable", resourceCulture);
            }
        }
        
        public static string UnapprovedUpdatesFound {
            get {
                return ResourceManager.GetString("UnapprovedUpdatesFound", resourceCulture);
            }
        }
        
        public static string UnexpectedError {
            get {
                return ResourceManager.GetString("UnexpectedError", resourceCulture);
            }
        }
        
        public static string UnexpectedErrorWarning {
            get {
                return ResourceManager.GetString("UnexpectedErrorWarning", resourceCulture);
            }
        }
        
        public static string UnexpectedServerResponce {
            get {
                return ResourceManager.GetString("UnexpectedServerResponce", resourceCulture);
            }
        }
        
        public static string UnhandledServiceException {
            get {
                return ResourceManager.GetString("UnhandledServiceException", resourceCulture);
            }
        }
        
        public static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        public static string UnknownAgentCommandResultFormat {
            get {
                return ResourceManager.GetString("UnknownAgentCommandResultFormat", resourceCulture);
            }
        }
        
        public static string UnknownBenchmark {
            get {
                return ResourceManager.GetString("UnknownBenchmark", resourceCulture);
            }
        }
        
        public static string UnknownLicenseEdition {
            get {
                return ResourceManager.GetString("UnknownLicenseEdition", resourceCulture);
            }
        }
        
        public static string UnknownLicenseType {
            get {
                return ResourceManager.GetString("UnknownLicenseType", resourceCulture);
            }
        }
        
        public static string UnknownProblem {
            get {
                return ResourceManager.GetString("UnknownProblem", resourceCulture);
            }
        }
        
        public static string UnknownProblemDescription {
            get {
                return ResourceManager.GetString("UnknownProblemDescription", resourceCulture);
            }
        }
        
        public static string UnknownProduct {
            get {
                return ResourceManager.GetString("UnknownProduct", resourceCulture);
            }
        }
        
        public static string UnknownReportType {
            get {
                return ResourceManager.GetString("UnknownReportType", resourceCulture);
            }
        }
        
        public static string UnknownShort {
            get {
                return ResourceManager.GetString("UnknownShort", resourceCulture);
            }
        }
        
        public static string UnknownVersion {
            get {
                return ResourceManager.GetString("UnknownVersion", resourceCulture);
            }
        }
        
        public static string Unload {
            get {
                return ResourceManager.GetString("Unload", resourceCulture);
            }
        }
        
        public static string UnpatchedTargets {
            get {
                return ResourceManager.GetString("UnpatchedTargets", resourceCulture);
            }
        }
        
        public static string UnrecognizedCs {
            get {
                return ResourceManager.GetString("UnrecognizedCs", resourceCulture);
            }
        }
        
        public static string UnrecognizedParameters {
            get {
                return ResourceManager.GetString("UnrecognizedParameters", resourceCulture);
            }
        }
        
        public static string Unsatisfactory {
            get {
                return ResourceManager.GetString("Unsatisfactory", resourceCulture);
            }
        }
        
        public static string UnsatisfactoryShort {
            get {
                return ResourceManager.GetString("UnsatisfactoryShort", resourceCulture);
            }
        }
        
        public static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }
        
        public static string UpdateBenchmarksCacheException {
            get {
                return ResourceManager.GetString("UpdateBenchmarksCacheException", resourceCulture);
            }
        }
        
        public static string UpdateBenchmarksCacheStarted {
            get {
                return ResourceManager.GetString("UpdateBenchmarksCacheStarted", resourceCulture);
            }
        }
        
        public static string UpdateBenchmarksCacheStopped {
            get {
                return ResourceManager.GetString("UpdateBenchmarksCacheStopped", resourceCulture);
            }
        }
        
        public static string UpdateCompleted {
            get {
                return ResourceManager.GetString("UpdateCompleted", resourceCulture);
            }
        }
        
        public static string UpdateDate {
            get {
                return ResourceManager.GetString("UpdateDate", resourceCulture);
            }
        }
        
        public static string UpdateInstallationResult_Failed {
            get {
                return ResourceManager.GetString("UpdateInstallationResult_Failed", resourceCulture);
            }
        }
        
        public static string UpdateInstallationResult_None {
            get {
                return ResourceManager.GetString("UpdateInstallationResult_None", resourceCulture);
            }
        }
        
        public static string UpdateInstallationResult_NotApplicable {
            get {
                return ResourceManager.GetString("UpdateInstallationResult_NotApplicable", resourceCulture);
            }
        }
        
        public static string UpdateInstallationResult_NotGivenToInstall {
            get {
                return ResourceManager.GetString("UpdateInstallationResult_NotGivenToInstall", resourceCulture);
            }
        }
        
        public static string UpdateInstallationResult_NotStarted {
            get {
                return ResourceManager.GetString("UpdateInstallationResult_NotStarted", resourceCulture);
            }
        }
        
        public static string UpdateInstallationResult_Succeeded {
            get {
                return ResourceManager.GetString("UpdateInstallationResult_Succeeded", resourceCulture);
            }
        }
        
        public static string UpdateInstallationResult_SucceededWithErrors {
            get {
                return ResourceManager.GetString("UpdateInstallationResult_SucceededWithErrors", resourceCulture);
            }
        }
        
        public static string UpdateLinkedScanWithId {
            get {
                return ResourceManager.GetString("UpdateLinkedScanWithId", resourceCulture);
            }
        }
        
        public static string UpdatePerformingMethod {
            get {
                return ResourceManager.GetString("UpdatePerformingMethod", resourceCulture);
            }
        }
        
        public static string UpdateRollups {
            get {
                return ResourceManager.GetString("UpdateRollups", resourceCulture);
            }
        }
        
        public static string Updates {
            get {
                return ResourceManager.GetString("Updates", resourceCulture);
            }
        }
        
        public static string UpdatesDistributionByTargets {
            get {
                return ResourceManager.GetString("UpdatesDistributionByTargets", resourceCulture);
            }
        }
        
        public static string UpdatesFound {
            get {
                return ResourceManager.GetString("UpdatesFound", resourceCulture);
            }
        }
        
        public static string UpdatesList {
            get {
                return ResourceManager.GetString("UpdatesList", resourceCulture);
            }
        }
        
        public static string UpdatesNotRequired {
            get {
                return ResourceManager.GetString("UpdatesNotRequired", resourceCulture);
            }
        }
        
        public static string UpdatesRequiredUserInput {
            get {
                return ResourceManager.GetString("UpdatesRequiredUserInput", resourceCulture);
            }
        }
        
        public static string UpdatingFileOf {
            get {
                return ResourceManager.GetString("UpdatingFileOf", resourceCulture);
            }
        }
        
        public static string Uptime {
            get {
                return ResourceManager.GetString("Uptime", resourceCulture);
            }
        }
        
        public static string UriOvaldb {
            get {
                return ResourceManager.GetString("UriOvaldb", resourceCulture);
            }
        }
        
        public static string Url {
            get {
                return ResourceManager.GetString("Url", resourceCulture);
            }
        }
        
        public static string USBDevice {
            get {
                return ResourceManager.GetString("USBDevice", resourceCulture);
            }
        }
        
        public static string USBDevices {
            get {
                return ResourceManager.GetString("USBDevices", resourceCulture);
            }
        }
        
        public static string UsbFlash {
            get {
                return ResourceManager.GetString("UsbFlash", resourceCulture);
            }
        }
        
        public static string UseAllJobExecutionsInPeriod {
            get {
                return ResourceManager.GetString("UseAllJobExecutionsInPeriod", resourceCulture);
            }
        }
        
        public static string UseAsGuiLogFolder {
            get {
                return ResourceManager.GetString("UseAsGuiLogFolder", resourceCulture);
            }
        }
        
        public static string UseDeliveryService {
            get {
                return ResourceManager.GetString("UseDeliveryService", resourceCulture);
            }
        }
        
        public static string UseEnablePrivilege {
            get {
                return ResourceManager.GetString("UseEnablePrivilege", resourceCulture);
            }
        }
        
        public static string UseInventoriesCache {
            get {
                return ResourceManager.GetString("UseInventoriesCache", resourceCulture);
            }
        }
        
        public static string UseMenuToCreateJob {
            get {
                return ResourceManager.GetString("UseMenuToCreateJob", resourceCulture);
            }
        }
        
        public static string UseMenuToCreateReport {
            get {
                return ResourceManager.GetString("UseMenuToCreateReport", resourceCulture);
            }
        }
        
        public static string UseNameGenerator {
            get {
                return ResourceManager.GetString("UseNameGenerator", resourceCulture);
            }
        }
        
        public static string UseNameGeneratorByDefault {
            get {
                return ResourceManager.GetString("UseNameGeneratorByDefault", resourceCulture);
            }
        }
        
        public static string UsePingJobForDetails {
            get {
                return ResourceManager.GetString("UsePingJobForDetails", resourceCulture);
            }
        }
        
        public static string UseProxyImpersonationDesc {
            get {
                return ResourceManager.GetString("UseProxyImpersonationDesc", resourceCulture);
            }
        }
        
        public static string User {
            get {
                return ResourceManager.GetString("User", resourceCulture);
            }
        }
        
        public static string UserAddedToGroup {
            get {
                return ResourceManager.GetString("UserAddedToGroup", resourceCulture);
            }
        }
        
        public static string UserBenchmarkImported {
            get {
                return ResourceManager.GetString("UserBenchmarkImported", resourceCulture);
            }
        }
        
        public static string UserConfigurationRequired {
            get {
                return ResourceManager.GetString("UserConfigurationRequired", resourceCulture);
            }
        }
        
        public static string UserCredentialType_CheckPoint {
            get {
                return ResourceManager.GetString("UserCredentialType_CheckPoint", resourceCulture);
            }
        }
        
        public static string UserCredentialType_CiscoIOS {
            get {
                return ResourceManager.GetString("UserCredentialType_CiscoIOS", resourceCulture);
            }
        }
        
        public static string UserCredentialType_CiscoNXOS {
            get {
                return ResourceManager.GetString("UserCredentialType_CiscoNXOS", resourceCulture);
            }
        }
        
        public static string UserCredentialType_Eltex {
            get {
                return ResourceManager.GetString("UserCredentialType_Eltex", resourceCulture);
            }
        }
        
        public static string UserCredentialType_FortiOs {
            get {
                return ResourceManager.GetString("UserCredentialType_FortiOs", resourceCulture);
            }
        }
        
        public static string UserCredentialType_FreeBsd {
            get {
                return ResourceManager.GetString("UserCredentialType_FreeBsd", resourceCulture);
            }
        }
        
        public static string UserCredentialType_Huawei {
            get {
                return ResourceManager.GetString("UserCredentialType_Huawei", resourceCulture);
            }
        }
        
        public static string UserCredentialType_Solaris {
            get {
                return ResourceManager.GetString("UserCredentialType_Solaris", resourceCulture);
            }
        }
        
        public static string UserCredentialType_Sql {
            get {
                return ResourceManager.GetString("UserCredentialType_Sql", resourceCulture);
            }
        }
        
        public static string UserCredentialType_Ssh {
            get {
                return ResourceManager.GetString("UserCredentialType_Ssh", resourceCulture);
            }
        }
        
        public static string UserCredentialType_UserGate {
            get {
                return ResourceManager.GetString("UserCredentialType_UserGate", resourceCulture);
            }
        }
        
        public static string UserCredentialType_VMwareESXi {
            get {
                return ResourceManager.GetString("UserCredentialType_VMwareESXi", resourceCulture);
            }
        }
        
        public static string UserCredentialType_VMwareNSX {
            get {
                return ResourceManager.GetString("UserCredentialType_VMwareNSX", resourceCulture);
            }
        }
        
        public static string UserCredentialType_VMwarevCenter {
            get {
                return ResourceManager.GetString("UserCredentialType_VMwarevCenter", resourceCulture);
            }
        }
        
        public static string UserCredentialType_Windows {
            get {
                return ResourceManager.GetString("UserCredentialType_Windows", resourceCulture);
            }
        }
        
        public static string UserExist {
            get {
                return ResourceManager.GetString("UserExist", resourceCulture);
            }
        }
        
        public static string UserFailedToLogon {
            get {
                return ResourceManager.GetString("UserFailedToLogon", resourceCulture);
            }
        }
        
        public static string UserGroupCheckedSourceType_Both {
            get {
                return ResourceManager.GetString("UserGroupCheckedSourceType_Both", resourceCulture);
            }
        }
        
        public static string UserGroupCheckedSourceType_Domain {
            get {
                return ResourceManager.GetString("UserGroupCheckedSourceType_Domain", resourceCulture);
            }
        }
        
        public static string UserGroupCheckedSourceType_Localhost {
            get {
                return ResourceManager.GetString("UserGroupCheckedSourceType_Localhost", resourceCulture);
            }
        }
        
        public static string UserMustBeInGroup {
            get {
                return ResourceManager.GetString("UserMustBeInGroup", resourceCulture);
            }
        }
        
        public static string UserName {
            get {
                return ResourceManager.GetString("UserName", resourceCulture);
            }
        }
        
        public static string UsernameOrPassIsIncorrect {
            get {
                return ResourceManager.GetString("UsernameOrPassIsIncorrect", resourceCulture);
            }
        }
        
        public static string UserNotAddedToGroup {
            get {
                return ResourceManager.GetString("UserNotAddedToGroup", resourceCulture);
            }
        }
        
        public static string Users {
            get {
                return ResourceManager.GetString("Users", resourceCulture);
            }
        }
        
        public static string UserSecurityGroupPermissions {
            get {
                return ResourceManager.GetString("UserSecurityGroupPermissions", resourceCulture);
            }
        }
        
        public static string UserSecurityGroupPermissionsDesc {
            get {
                return ResourceManager.GetString("UserSecurityGroupPermissionsDesc", resourceCulture);
            }
        }
        
        public static string UserSuccessfullyLoggedOn {
            get {
                return ResourceManager.GetString("UserSuccessfullyLoggedOn", resourceCulture);
            }
        }
        
        public static string UserUnableToLogon {
            get {
                return ResourceManager.GetString("UserUnableToLogon", resourceCulture);
            }
        }
        
        public static string UseSavedCredentials {
            get {
                return ResourceManager.GetString("UseSavedCredentials", resourceCulture);
            }
        }
        
        public static string UseSuperPrivilege {
            get {
                return ResourceManager.GetString("UseSuperPrivilege", resourceCulture);
            }
        }
        
        public static string UseTemplate {
            get {
                return ResourceManager.GetString("UseTemplate", resourceCulture);
            }
        }
        
        public static string UseWinAuthImpersonation {
            get {
                return ResourceManager.GetString("UseWinAuthImpersonation", resourceCulture);
            }
        }
        
        public static string UseWindowsAuthentication {
            get {
                return ResourceManager.GetString("UseWindowsAuthentication", resourceCulture);
            }
        }
        
        public static string UseWsusService {
            get {
                return ResourceManager.GetString("UseWsusService", resourceCulture);
            }
        }
        
        public static string Validation_NoSelectedElements {
            get {
                return ResourceManager.GetString("Validation_NoSelectedElements", resourceCulture);
            }
        }
        
        public static string validity_notAfter {
            get {
                return ResourceManager.GetString("validity:notAfter", resourceCulture);
            }
        }
        
        public static string validity_notBefore {
            get {
                return ResourceManager.GetString("validity:notBefore", resourceCulture);
            }
        }
        
        public static string ValidityPeriod {
            get {
                return ResourceManager.GetString("ValidityPeriod", resourceCulture);
            }
        }
        
        public static string Value {
            get {
                return ResourceManager.GetString("Value", resourceCulture);
            }
        }
        
        public static string ValueOfEnvironmentVariable {
            get {
                return ResourceManager.GetString("ValueOfEnvironmentVariable", resourceCulture);
            }
        }
        
        public static string ValueOfKernelParameter {
            get {
                return ResourceManager.GetString("ValueOfKernelParameter", resourceCulture);
            }
        }
        
        public static string ValueOfKey {
            get {
                return ResourceManager.GetString("ValueOfKey", resourceCulture);
            }
        }
        
        public static string ValueOfParameter {
            get {
                return ResourceManager.GetString("ValueOfParameter", resourceCulture);
            }
        }
        
        public static string ValueOfVariable {
            get {
                return ResourceManager.GetString("ValueOfVariable", resourceCulture);
            }
        }
        
        public static string ValuePositiveError {
            get {
                return ResourceManager.GetString("ValuePositiveError", resourceCulture);
            }
        }
        
        public static string ValueRateError {
            get {
                return ResourceManager.GetString("ValueRateError", resourceCulture);
            }
        }
        
        public static string Variable {
            get {
                return ResourceManager.GetString("Variable", resourceCulture);
            }
        }
        
        public static string Variable2 {
            get {
                return ResourceManager.GetString("Variable2", resourceCulture);
            }
        }
        
        public static string Variables {
            get {
                return ResourceManager.GetString("Variables", resourceCulture);
            }
        }
        
        public static string Vc {
            get {
                return ResourceManager.GetString("Vc", resourceCulture);
            }
        }
        
        public static string Vector {
            get {
                return ResourceManager.GetString("Vector", resourceCulture);
            }
        }
        
        public static string Vendor {
            get {
                return ResourceManager.GetString("Vendor", resourceCulture);
            }
        }
        
        public static string VendorOfficial {
            get {
                return ResourceManager.GetString("VendorOfficial", resourceCulture);
            }
        }
        
        public static string VendorSite {
            get {
                return ResourceManager.GetString("VendorSite", resourceCulture);
            }
        }
        
        public static string Verified {
            get {
                return ResourceManager.GetString("Verified", resourceCulture);
            }
        }
        
        public static string VerifyHostIdentificationAgentVersion {
            get {
                return ResourceManager.GetString("VerifyHostIdentificationAgentVersion", resourceCulture);
            }
        }
        
        public static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        
        public static string VersionOfPackage {
            get {
                return ResourceManager.GetString("VersionOfPackage", resourceCulture);
            }
        }
        
        public static string Vid {
            get {
                return ResourceManager.GetString("Vid", resourceCulture);
            }
        }
        
        public static string VideoController {
            get {
                return ResourceManager.GetString("VideoController", resourceCulture);
            }
        }
        
        public static string VideoControllers {
            get {
                return ResourceManager.GetString("VideoControllers", resourceCulture);
            }
        }
        
        public static string VideoModeDescription {
            get {
                return ResourceManager.GetString("VideoModeDescription", resourceCulture);
            }
        }
        
        public static string VideoProcessor {
            get {
                return ResourceManager.GetString("VideoProcessor", resourceCulture);
            }
        }
        
        public static string VirtualCenter {
            get {
                return ResourceManager.GetString("VirtualCenter", resourceCulture);
            }
        }
        
        public static string VirtualMachine {
            get {
                return ResourceManager.GetString("VirtualMachine", resourceCulture);
            }
        }
        
        public static string VirtualMachines {
            get {
                return ResourceManager.GetString("VirtualMachines", resourceCulture);
            }
        }
        
        public static string VirtualNetworkInterface {
            get {
                return ResourceManager.GetString("VirtualNetworkInterface", resourceCulture);
            }
        }
        
        public static string VirtualNetworkInterfaces {
            get {
                return ResourceManager.GetString("VirtualNetworkInterfaces", resourceCulture);
            }
        }
        
        public static string vmware_version {
            get {
                return ResourceManager.GetString("vmware-version", resourceCulture);
            }
        }
        
        public static string vnc_info {
            get {
                return ResourceManager.GetString("vnc-info", resourceCulture);
            }
        }
        
        public static string Volume {
            get {
                return ResourceManager.GetString("Volume", resourceCulture);
            }
        }
        
        public static string VolumePlugins {
            get {
                return ResourceManager.GetString("VolumePlugins", resourceCulture);
            }
        }
        
        public static string VulnDistributionByLevel {
            get {
                return ResourceManager.GetString("VulnDistributionByLevel", resourceCulture);
            }
        }
        
        public static string VulnerabilitesFound {
            get {
                return ResourceManager.GetString("VulnerabilitesFound", resourceCulture);
            }
        }
        
        public static string Vulnerabilities {
            get {
                return ResourceManager.GetString("Vulnerabilities", resourceCulture);
            }
        }
        
        public static string VulnerabilitiesDistributionByLevel {
            get {
                return ResourceManager.GetString("VulnerabilitiesDistributionByLevel", resourceCulture);
            }
        }
        
        public static string VulnerabilitiesDistributionByProducts {
            get {
                return ResourceManager.GetString("VulnerabilitiesDistributionByProducts", resourceCulture);
            }
        }
        
        public static string VulnerabilitiesDistributionByTargets {
            get {
                return ResourceManager.GetString("VulnerabilitiesDistributionByTargets", resourceCulture);
            }
        }
        
        public static string VulnerabilitiesGenitive {
            get {
                return ResourceManager.GetString("VulnerabilitiesGenitive", resourceCulture);
            }
        }
        
        public static string VulnerabilitiesList {
            get {
                return ResourceManager.GetString("VulnerabilitiesList", resourceCulture);
            }
        }
        
        public static string VulnerabilitySourceType_CVE {
            get {
                return ResourceManager.GetString("VulnerabilitySourceType_CVE", resourceCulture);
            }
        }
        
        public static string VulnerabilitySourceType_FSTEC {
            get {
                return ResourceManager.GetString("VulnerabilitySourceType_FSTEC", resourceCulture);
            }
        }
        
        public static string VulnerabilitySourceType_NKCKI {
            get {
                return ResourceManager.GetString("VulnerabilitySourceType_NKCKI", resourceCulture);
            }
        }
        
        public static string VulnerableTargets {
            get {
                return ResourceManager.GetString("VulnerableTargets", resourceCulture);
            }
        }
        
        public static string WaitForSyncStart {
            get {
                return ResourceManager.GetString("WaitForSyncStart", resourceCulture);
            }
        }
        
        public static string WaitingForRcWsusProcessUpdates {
            get {
                return ResourceManager.GetString("WaitingForRcWsusProcessUpdates", resourceCulture);
            }
        }
        
        public static string WaitingForTargetAvailability {
            get {
                return ResourceManager.GetString("WaitingForTargetAvailability", resourceCulture);
            }
        }
        
        public static string WaitingNmapResponse {
            get {
                return ResourceManager.GetString("WaitingNmapResponse", resourceCulture);
            }
        }
        
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        public static string Warnings {
            get {
                return ResourceManager.GetString("Warnings", resourceCulture);
            }
        }
        
        public static string WebUiPermissions {
            get {
                return ResourceManager.GetString("WebUiPermissions", resourceCulture);
            }
        }
        
        public static string Wednesday {
            get {
                return ResourceManager.GetString("Wednesday", resourceCulture);
            }
        }
        
        public static string Weight {
            get {
                return ResourceManager.GetString("Weight", resourceCulture);
            }
        }
        
        public static string WelcErrUnableGetData {
            get {
                return ResourceManager.GetString("WelcErrUnableGetData", resourceCulture);
            }
        }
        
        public static string WelcNbGoto {
            get {
                return ResourceManager.GetString("WelcNbGoto", resourceCulture);
            }
        }
        
        public static string WelcNbGraphsErr {
            get {
                return ResourceManager.GetString("WelcNbGraphsErr", resourceCulture);
            }
        }
        
        public static string WelcNoData {
            get {
                return ResourceManager.GetString("WelcNoData", resourceCulture);
            }
        }
        
        public static string Welcome {
            get {
                return ResourceManager.GetString("Welcome", resourceCulture);
            }
        }
        
        public static string WelcomeControl_DataUsed {
            get {
                return ResourceManager.GetString("WelcomeControl_DataUsed", resourceCulture);
            }
        }
        
        public static string WelcomeControl_PatchDistribution {
            get {
                return ResourceManager.GetString("WelcomeControl_PatchDistribution", resourceCulture);
            }
        }
        
        public static string WelcomeControl_Refresh {
            get {
                return ResourceManager.GetString("WelcomeControl_Refresh", resourceCulture);
            }
        }
        
        public static string WelcomeControl_RefreshedAt {
            get {
                return ResourceManager.GetString("WelcomeControl_RefreshedAt", resourceCulture);
            }
        }
        
        public static string WelcomeControl_StatRefresh {
            get {
                return ResourceManager.GetString("WelcomeControl_StatRefresh", resourceCulture);
            }
        }
        
        public static string WelcomeControl_TargetDistribution {
            get {
                return ResourceManager.GetString("WelcomeControl_TargetDistribution", resourceCulture);
            }
        }
        
        public static string WelcomeControl_TargetPatchDistribution {
            get {
                return ResourceManager.GetString("WelcomeControl_TargetPatchDistribution", resourceCulture);
            }
        }
        
        public static string WelcomeControl_VulnDistribution {
            get {
                return ResourceManager.GetString("WelcomeControl_VulnDistribution", resourceCulture);
            }
        }
        
        public static string WelcomeToHelper {
            get {
                return ResourceManager.GetString("WelcomeToHelper", resourceCulture);
            }
        }
        
        public static string WelcUbDesc {
            get {
                return ResourceManager.GetString("WelcUbDesc", resourceCulture);
            }
        }
        
        public static string WelcUbTitle {
            get {
                return ResourceManager.GetString("WelcUbTitle", resourceCulture);
            }
        }
        
        public static string WelcVbDesc {
            get {
                return ResourceManager.GetString("WelcVbDesc", resourceCulture);
            }
        }
        
        public static string WelcVbTitle {
            get {
                return ResourceManager.GetString("WelcVbTitle", resourceCulture);
            }
        }
        
        public static string WhatToInstall {
            get {
                return ResourceManager.GetString("WhatToInstall", resourceCulture);
            }
        }
        
        public static string whois_ip {
            get {
                return ResourceManager.GetString("whois-ip", resourceCulture);
            }
        }
        
        public static string WindowsSvc_UnableToSetCurrentDir {
            get {
                return ResourceManager.GetString("WindowsSvc_UnableToSetCurrentDir", resourceCulture);
            }
        }
        
        public static string WinrmOverHttps {
            get {
                return ResourceManager.GetString("WinrmOverHttps", resourceCulture);
            }
        }
        
        public static string WinScanResultCompErrorMessage {
            get {
                return ResourceManager.GetString("WinScanResultCompErrorMessage", resourceCulture);
            }
        }
        
        public static string WinScanResultCompPlatfromMissMessage {
            get {
                return ResourceManager.GetString("WinScanResultCompPlatfromMissMessage", resourceCulture);
            }
        }
        
        public static string WinScanResultCreateQReport {
            get {
                return ResourceManager.GetString("WinScanResultCreateQReport", resourceCulture);
            }
        }
        
        public static string WinScanResultCreatingQReportStatus {
            get {
                return ResourceManager.GetString("WinScanResultCreatingQReportStatus", resourceCulture);
            }
        }
        
        public static string WinScanResultOpenQReport {
            get {
                return ResourceManager.GetString("WinScanResultOpenQReport", resourceCulture);
            }
        }
        
        public static string WinScanResultQReportCreated {
            get {
                return ResourceManager.GetString("WinScanResultQReportCreated", resourceCulture);
            }
        }
        
        public static string WinScanResultQReportCreatingError {
            get {
                return ResourceManager.GetString("WinScanResultQReportCreatingError", resourceCulture);
            }
        }
        
        public static string WinScanResultQReportFailed {
            get {
                return ResourceManager.GetString("WinScanResultQReportFailed", resourceCulture);
            }
        }
        
        public static string WinScanResultQReportSavingError {
            get {
                return ResourceManager.GetString("WinScanResultQReportSavingError", resourceCulture);
            }
        }
        
        public static string WinScanResultQReportUnable {
            get {
                return ResourceManager.GetString("WinScanResultQReportUnable", resourceCulture);
            }
        }
        
        public static string WinScanResultSavingErrorQReportStatus {
            get {
                return ResourceManager.GetString("WinScanResultSavingErrorQReportStatus", resourceCulture);
            }
        }
        
        public static string WinScanResultSavingQReportStatus {
            get {
                return ResourceManager.GetString("WinScanResultSavingQReportStatus", resourceCulture);
            }
        }
        
        public static string WithError {
            get {
                return ResourceManager.GetString("WithError", resourceCulture);
            }
        }
        
        public static string WithoutCredentials {
            get {
                return ResourceManager.GetString("WithoutCredentials", resourceCulture);
            }
        }
        
        public static string Workgroup {
            get {
                return ResourceManager.GetString("Workgroup", resourceCulture);
            }
        }
        
        public static string WriteErrorSettingsInDB {
            get {
                return ResourceManager.GetString("WriteErrorSettingsInDB", resourceCulture);
            }
        }
        
        public static string WrongCredentials {
            get {
                return ResourceManager.GetString("WrongCredentials", resourceCulture);
            }
        }
        
        public static string WrongNmapTimeoutFormat {
            get {
                return ResourceManager.GetString("WrongNmapTimeoutFormat", resourceCulture);
            }
        }
        
        public static string WsusAvailable {
            get {
                return ResourceManager.GetString("WsusAvailable", resourceCulture);
            }
        }
        
        public static string WsusConsoleHashInvalid {
            get {
                return ResourceManager.GetString("WsusConsoleHashInvalid", resourceCulture);
            }
        }
        
        public static string WsusLocalConnection {
            get {
                return ResourceManager.GetString("WsusLocalConnection", resourceCulture);
            }
        }
        
        public static string WsusName {
            get {
                return ResourceManager.GetString("WsusName", resourceCulture);
            }
        }
        
        public static string WsusNotAvailable {
            get {
                return ResourceManager.GetString("WsusNotAvailable", resourceCulture);
            }
        }
        
        public static string WsusPort {
            get {
                return ResourceManager.GetString("WsusPort", resourceCulture);
            }
        }
        
        public static string WsusRemoteConnection {
            get {
                return ResourceManager.GetString("WsusRemoteConnection", resourceCulture);
            }
        }
        
        public static string WsusSslConnection {
            get {
                return ResourceManager.GetString("WsusSslConnection", resourceCulture);
            }
        }
        
        public static string WsusSvc {
            get {
                return ResourceManager.GetString("WsusSvc", resourceCulture);
            }
        }
        
        public static string WsusSvcDisabled {
            get {
                return ResourceManager.GetString("WsusSvcDisabled", resourceCulture);
            }
        }
        
        public static string WsusSvcDisabledDesc {
            get {
                return ResourceManager.GetString("WsusSvcDisabledDesc", resourceCulture);
            }
        }
        
        public static string WsusSvcEnabled {
            get {
                return ResourceManager.GetString("WsusSvcEnabled", resourceCulture);
            }
        }
        
        public static string WsusSvcIsBusy {
            get {
                return ResourceManager.GetString("WsusSvcIsBusy", resourceCulture);
            }
        }
        
        public static string WsusSvcIsIdle {
            get {
                return ResourceManager.GetString("WsusSvcIsIdle", resourceCulture);
            }
        }
        
        public static string WsusSvcNotAvailable {
            get {
                return ResourceManager.GetString("WsusSvcNotAvailable", resourceCulture);
            }
        }
        
        public static string WsusSvcVersion {
            get {
                return ResourceManager.GetString("WsusSvcVersion", resourceCulture);
            }
        }
        
        public static string WsusUpdatesInProcessing {
            get {
                return ResourceManager.GetString("WsusUpdatesInProcessing", resourceCulture);
            }
        }
        
        public static string WsusUpdatesNotFound {
            get {
                return ResourceManager.GetString("WsusUpdatesNotFound", resourceCulture);
            }
        }
        
        public static string WsusUpdatesPresentAndApproved {
            get {
                return ResourceManager.GetString("WsusUpdatesPresentAndApproved", resourceCulture);
            }
        }
        
        public static string WsusUpdatesPresentButNotApproved {
            get {
                return ResourceManager.GetString("WsusUpdatesPresentButNotApproved", resourceCulture);
            }
        }
        
        public static string WsusUrl {
            get {
                return ResourceManager.GetString("WsusUrl", resourceCulture);
            }
        }
        
        public static string Wua3RdPartyWontBeInstalled {
            get {
                return ResourceManager.GetString("Wua3RdPartyWontBeInstalled", resourceCulture);
            }
        }
    }
}
