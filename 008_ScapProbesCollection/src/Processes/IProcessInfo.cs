namespace Scap.Probes.Collection.Processes
{
    /// <summary>
    /// This interface declares methods and properties what needs to be realized by every OS in
    /// specific way
    /// </summary>
    public interface IProcessInfo
    {
        int PID { get; set; }

        int PPID { get; set; }

        int Priority { get; set; }

        string ImagePath { get; set; }

        string CurrentDir { get; set; }

        string Name { get; set; }
    }
}
