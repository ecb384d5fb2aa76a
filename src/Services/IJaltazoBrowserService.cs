/*
 * Declares, with System.ServiceModel attributes, the operations this process calls on the browser
 * process through a channel built by Service.GetService; Ping is the liveness probe.
 */
using System.ServiceModel;
using Jaltazo.Common.Services.Browser;
using Jaltazo.Common.Services.IContracts;

namespace Jaltazo.GstarCAD.Managed.Services
{
    [ServiceContract]
    public interface IJaltazoBrowserService
    {
        [OperationContract]
        void OpenScan(double[] eye, double[] x, double[] y, double[] z, int[] ids);

        [OperationContract]
        bool OpenProjectV2(string file);

        [OperationContract]
        ServiceType CurrentServiceType();

        [OperationContract]
        void Ping();
    }
}
