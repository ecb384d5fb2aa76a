/*
 * Implements the served contract by forwarding each call to the NativeAPI singleton. Every
 * operation except Ping first calls CanExecuteProjectDependant and returns without effect when it
 * yields 0; SetView and SetElevation pass false to it, the others pass true. SendStringToExecute
 * also rewrites its command template and fills in the coordinates before queueing it.
 */
using System.Linq;
using CoreWCF;
using Jaltazo.Common.Generics;
using static Jaltazo.Common.Mathematics;

namespace Jaltazo.GstarCAD.Managed.Services;

/// <summary>
/// InstanceContextMode.Single makes one instance answer all calls; the class has no fields, so any
/// state lives behind NativeAPI.
/// </summary>
[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
public class JaltazoGstarCADService : IJaltazoGstarCADService
{
    public void Ping()
    {
        // do nothing
    }

    public void SetView(
        double eyex, double eyey, double eyez,
        double fx, double fy, double fz,
        double ux, double uy, double uz,
        double fov)
    {
        if (SingletonBase<NativeAPI>.Instance.CanExecuteProjectDependant(false) == 0)
        {
            return;
        }

        SingletonBase<NativeAPI>.Instance.SetView(eyex, eyey, eyez, fx, fy, fz, ux, uy, uz, fov);
    }

    public void SendStringToExecute(string data, double x, double y, double z)
    {
        if (SingletonBase<NativeAPI>.Instance.CanExecuteProjectDependant(true) == 0)
        {
            return;
        }

        // The coordinates pass by ref through ToCloudCS before formatting, so the placeholders
        // receive whatever values it leaves in x, y and z.
        SingletonBase<NativeAPI>.Instance.ToCloudCS(ref x, ref y, ref z);

        data = data.Trim();
        // Tokens are taken before the first word is dropped, so commands[0] given to QueueExpr is
        // the original first token, such as "(command" for a parenthesised expression.
        string[] commands = data.Split(' ');

        if (!data.StartsWith('(') && !data.StartsWith('{') && commands.Length > 0)
        {
            // For "POINT {0},{1},{2}" this leaves "{0},{1},{2} " and QueueExpr later gets "POINT"
            // as its second argument; a single word such as "ZOOM" leaves just " ".
            data = string.Join(" ", commands.Skip(1).ToArray()) + " ";
        }

        if (!data.EndsWith(' '))
        {
            data += " ";
        }

        // Placeholders {0} to {2} take x, y and z with three decimals, so 1.5 becomes "1.500"; any
        // other brace in data makes string.Format throw FormatException.
        string toExecute = string.Format(data, x.ToString("0.000", NumberFormatInfoDecimalSeparatorPoint), y.ToString("0.000", NumberFormatInfoDecimalSeparatorPoint), z.ToString("0.000", NumberFormatInfoDecimalSeparatorPoint));

        SingletonBase<NativeAPI>.Instance.QueueExpr(toExecute, commands[0]);
    }

    public void MoveSlice(double x, double y, double z)
    {
        if (SingletonBase<NativeAPI>.Instance.CanExecuteProjectDependant(true) == 0)
        {
            return;
        }

        SingletonBase<NativeAPI>.Instance.MoveViewSectionCenter(x, y, z);
    }

    public void SetElevation(double z)
    {
        if (SingletonBase<NativeAPI>.Instance.CanExecuteProjectDependant(false) == 0)
        {
            return;
        }

        SingletonBase<NativeAPI>.Instance.SetElevation(z);
    }

    public void DrawPoint(double x, double y, double z, string href)
    {
        if (SingletonBase<NativeAPI>.Instance.CanExecuteProjectDependant(true) == 0)
        {
            return;
        }

        SingletonBase<NativeAPI>.Instance.DrawPoint(x, y, z, href);
    }
}
