// Stand-in for CoreWCF, served by PipeServer.
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using System.ServiceModel;

namespace CoreWCF
{
    public class ServiceContractAttribute : Attribute { }
    public class OperationContractAttribute : Attribute { }
    public enum InstanceContextMode { Single }
    public class ServiceBehaviorAttribute : Attribute
    {
        public InstanceContextMode InstanceContextMode { get; set; }
    }
    public class NetNamedPipeBinding : Channels.Binding { }
}

namespace CoreWCF.Channels
{
    public abstract class Binding { }
}

namespace CoreWCF.Description
{
    public interface IServiceBehavior { }
    public class UseRequestHeadersForMetadataAddressBehavior : IServiceBehavior { }
}

namespace CoreWCF.Configuration
{
    public class NetNamedPipeOptions
    {
        internal static string BaseAddress = "";
        public void Listen(string address) => BaseAddress = address;
    }

    public class ServiceModelBuilder
    {
        readonly Dictionary<Type, object> services = new();

        public ServiceModelBuilder AddService<TService>() where TService : class, new()
        {
            services[typeof(TService)] = new TService();
            return this;
        }

        public ServiceModelBuilder AddServiceEndpoint<TService, TContract>(Channels.Binding binding, string address)
        {
            PipeServer.Serve(typeof(TContract), services[typeof(TService)], new Uri(new Uri(NetNamedPipeOptions.BaseAddress), address));
            return this;
        }
    }

    public static class ServiceModelExtensions
    {
        /// <summary>
        /// Returns the collection unchanged, whereas CoreWCF registers its service-model types
        /// here.
        /// </summary>
        public static IServiceCollection AddServiceModelServices(this IServiceCollection services) => services;

        public static IServiceCollection AddServiceModelMetadata(this IServiceCollection services) => services;

        public static IWebHostBuilder UseNetNamedPipe(this IWebHostBuilder builder, Action<NetNamedPipeOptions> configure)
        {
            configure(new NetNamedPipeOptions());
            return builder;
        }

        public static IApplicationBuilder UseServiceModel(this IApplicationBuilder app, Action<ServiceModelBuilder> configure)
        {
            configure(new ServiceModelBuilder());
            return app;
        }
    }
}
