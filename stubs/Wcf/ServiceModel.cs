// Stand-in for WCF's named-pipe client, and the pipe transport of both sides.
using System;
using System.IO;
using System.IO.Pipes;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace System.ServiceModel
{
    public class ServiceContractAttribute : Attribute { }
    public class OperationContractAttribute : Attribute { }
    [Serializable]
    public class EndpointNotFoundException : Exception { }

    public class NetNamedPipeBinding
    {
        /// <summary>
        /// Stored but never read, whereas WCF fails a call that runs longer than SendTimeout.
        /// </summary>
        public TimeSpan SendTimeout { get; set; }
    }

    public class EndpointAddress
    {
        public Uri Uri { get; }

        public EndpointAddress(string uri) => Uri = new Uri(uri);
    }

    public class ChannelFactory<TChannel>
    {
        readonly Uri address;

        public ChannelFactory(NetNamedPipeBinding binding, EndpointAddress address) => this.address = address.Uri;

        public TChannel CreateChannel() => (TChannel)new PipeProxy(typeof(TChannel), address).GetTransparentProxy();
    }

    class PipeProxy : RealProxy
    {
        readonly Uri address;

        public PipeProxy(Type contract, Uri address) : base(contract) => this.address = address;

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            using var pipe = new NamedPipeClientStream(".", PipeServer.Name(address), PipeDirection.InOut);
            try
            {
                pipe.Connect(0);
            }
            catch (Exception e) when (e is TimeoutException || e is IOException)
            {
                return new ReturnMessage(new EndpointNotFoundException(), call);
            }
            var formatter = new BinaryFormatter();
            formatter.Serialize(pipe, new object[] { call.MethodName, call.Args });
            var reply = ((object?[])formatter.Deserialize(pipe))[0];
            return reply is Exception error
                ? new ReturnMessage(error, call)
                : new ReturnMessage(reply, null, 0, call.LogicalCallContext, call);
        }
    }

    public static class PipeServer
    {
        public static string Name(Uri address) => address.AbsolutePath.Trim('/');

        public static void Serve(Type contract, object instance, Uri address)
        {
            NamedPipeServerStream Listen() => new(Name(address), PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances);
            var listening = Listen();
            new Thread(() =>
            {
                while (true)
                {
                    var pipe = listening;
                    pipe.WaitForConnection();
                    listening = Listen();
                    ThreadPool.QueueUserWorkItem(_ => Answer(pipe, contract, instance));
                }
            }) { IsBackground = true }.Start();
        }

        static void Answer(Stream pipe, Type contract, object instance)
        {
            using (pipe)
            {
                var formatter = new BinaryFormatter();
                var call = (object[])formatter.Deserialize(pipe);
                object? result;
                try
                {
                    result = contract.GetMethod((string)call[0]).Invoke(instance, (object[])call[1]);
                }
                catch (Exception e)
                {
                    result = e.InnerException ?? e;
                }
                formatter.Serialize(pipe, new[] { result });
            }
        }
    }
}
