using System.ComponentModel;

namespace Scap.Probes.Collection.Misc
{
    /// <summary>
    /// One service as service_item reports it: each property is an entity, named by its
    /// [Description], in the order of the OVAL schema. Type, Controls and Dependencies hold
    /// comma-separated lists (never null).
    /// </summary>
    public class ServiceInfoData
    {
        [Description("service_name")]
        public string ServiceName { get; set; }

        [Description("display_name")]
        public string DisplayName { get; set; }

        [Description("description")]
        public string Description { get; set; }

        [Description("service_type")]
        public string Type { get; set; }

        [Description("start_type")]
        public string StartType { get; set; }

        [Description("current_state")]
        public string CurrentState { get; set; }

        [Description("controls_accepted")]
        public string Controls { get; set; }

        [Description("start_name")]
        public string StartName { get; set; }

        [Description("path")]
        public string Path { get; set; }

        [Description("pid")]
        public int Pid { get; set; }

        [Description("service_flag")]
        public bool ServiceFlag { get; set; }

        [Description("dependencies")]
        public string Dependencies { get; set; }
    }
}
