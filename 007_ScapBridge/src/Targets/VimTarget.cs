using System;
using Scap.Bridge.Oval.Probe;

namespace Scap.Bridge.Targets
{
    /// <summary>
    /// Enumerates operating system types of VMware vSphere hosts.
    /// </summary>
    public enum VimOsType
    {
        /// <summary>
        /// Only the two host kinds listed here are modelled, so any other apiVIMType value has no
        /// member.
        /// </summary>
        Esxi,

        VirtualCenter
    }

    /// <summary>
    /// VimTarget class describes a scap target, that is accessible via the VMware vSphere API. Instances are created from input scap xml file by
    /// <see cref="Parser.XccdfParser"/>.
    /// <code>
    /// <![CDATA[
    /// 	<Target id="scap_gov.nist_OOB_target-01" xmlns="urn:scap:cpe">
    ///        <LogicalTest apiVIMHostname="203.0.113.50" apiVIMProtocol="HTTPS" apiVIMPort="443" apiVIMLogin="root" apiVIMPassword="PASSWORD" apiVIMType="ESXi">
    ///			     <FactRef name="IFACE-01" />
    ///		    </LogicalTest>
    /// 	</Target>
    /// ]]>
    /// </code>
    /// </summary>
    public class VimTarget : ScapTarget
    {
        /// <summary>
        /// Every vSphere target reports the Vmware family whether its OperatingSystemType is Esxi
        /// or VirtualCenter.
        /// </summary>
        public override OsFamily OperatingSystemFamily
        {
            get { return OsFamily.Vmware; }
        }

        /// <summary>
        /// Returns Esxi or VirtualCenter depending on target type defined in scap processed xccdf file.
        /// </summary>
        public VimOsType OperatingSystemType { get; set; }

        /// <summary>
        /// Gets or sets a target port, that api connecting to.
        /// </summary>
        public int VimHostPort { get; set; }

        /// <summary>
        /// Describes whether host certificate validation enabled or disabled. This value is initialized from Xccdf Profile, defined
        /// by user
        /// </summary>
        public bool HostCertificateValidation { get; set; }

        /// <summary>
        /// The vSphere fields are appended after the base description, so the base fields always
        /// come first in the output.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + String.Format(", OperatingSystemType: {0}, VimHostPort: {1}, HostCertificateValidation: {2}", OperatingSystemType,
                VimHostPort, HostCertificateValidation);
        }
    }
}
