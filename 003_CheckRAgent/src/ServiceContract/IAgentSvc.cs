/*
 * Defines the WCF contract the agent's endpoints expose: a ping, version information, XML command
 * execution in plain and compressed form, job cancellation, and file upload and download.
 */
using System.ServiceModel;
using System.Xml.Linq;

namespace Check.R.Agent.ServiceContract
{
    [ServiceContract]
    internal interface IAgentSvc
    {
        [OperationContract]
        byte[] Ping();

        [OperationContract]
        XElement GetAgentInformation();

        [OperationContract]
        XElement GetDataElements(string rqst);

        [OperationContract]
        byte[] GetDataElementsCompressed(byte[] rqst);

        [OperationContract]
        void UploadFileEx(string folder, string fileName, byte[] file);

        [OperationContract]
        void CancelFrom(int jobId);

        [OperationContract]
        byte[] DownloadFile(string folder, string fileName);

        [OperationContract]
        byte[] DownloadFileCompressed(string folder, string fileName);
    }
}
