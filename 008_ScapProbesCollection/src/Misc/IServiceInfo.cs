/*
 * Lists service names and returns details for one named service.
 */
namespace Scap.Probes.Collection.Misc
{
    interface IServiceInfo
    {
        string[] GetServicesList();

        ServiceInfoData GetServiceInfo(string svc);
    }
}
