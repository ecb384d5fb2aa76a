/*
 * Declares, with CoreWCF attributes, the operations this process serves over the named pipe set up
 * in Startup: view and elevation changes, slice moves, point drawing, queued command strings and a
 * no-op Ping.
 */
using CoreWCF;

namespace Jaltazo.GstarCAD.Managed.Services;

[ServiceContract]
public interface IJaltazoGstarCADService
{
    [OperationContract]
    void Ping();

    [OperationContract]
    void SetElevation(double z);

    [OperationContract]
    void MoveSlice(double x, double y, double z);

    [OperationContract]
    void DrawPoint(double x, double y, double z, string href);

    [OperationContract]
    void SendStringToExecute(string data, double x, double y, double z);

    [OperationContract]
    void SetView(double eyex, double eyey, double eyez, double fx, double fy, double fz, double ux, double uy, double uz, double fov);
}
