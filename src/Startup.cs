/*
 * Global holds one static Point3d shared across the process. Startup is the ASP.NET Core startup
 * class that Service.Initialize passes to UseStartup; it registers CoreWCF and exposes
 * JaltazoGstarCADService.
 */
using CoreWCF;
using CoreWCF.Channels;
using CoreWCF.Configuration;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Jaltazo.Common.Geometry;

namespace Jaltazo.GstarCAD.Managed
{
    public static class Global
    {
        public static Point3d MoveSliceCenter;
    }
}

namespace Jaltazo.GstarCAD.Managed.Services
{
    internal class Startup
    {
        public void ConfigureServices(IServiceCollection services)
        {
            _ = services
                .AddServiceModelServices()
                .AddServiceModelMetadata()
                .AddSingleton<CoreWCF.Description.IServiceBehavior, CoreWCF.Description.UseRequestHeadersForMetadataAddressBehavior>();
        }

        public void Configure(IApplicationBuilder app)
        {
            app.UseServiceModel(builder =>
            {
                builder.AddService<JaltazoGstarCADService>();
                // The empty address puts the endpoint at the net.pipe base address passed to
                // Listen in Service.Initialize.
                builder.AddServiceEndpoint<JaltazoGstarCADService, IJaltazoGstarCADService>(new NetNamedPipeBinding(), "");
            });
        }
    }
}
