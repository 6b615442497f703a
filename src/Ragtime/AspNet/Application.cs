using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Loader;
using LiteDB;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Ragtime.AspNet
{
    /// <summary>
    /// The ASP.NET Core host of a Ragtime application: reads the configuration (appsettings.json
    /// beside the program, then the command line), starts the trace service when ragtime:trace:Enabled
    /// is set, starts Ragtime.Application with the handler of CreateApplicationHandler, serves HTTP
    /// with Kestrel until shut down, then stops both.
    /// </summary>
    public abstract class Application
    {
        public IReadOnlyList<Runtime.Unit> Units => Ragtime.Application.Units;

        public LiteDatabase Database => Ragtime.Application.Database;

        public void Run(string[] args)
        {
            var baseDirectory = AppContext.BaseDirectory;
            // Units load by name (Runtime.Unit); one the program does not reference is looked for beside it.
            AssemblyLoadContext.Default.Resolving += (context, name) =>
            {
                var file = Path.Combine(baseDirectory, name.Name + ".dll");
                return File.Exists(file) ? context.LoadFromAssemblyPath(file) : null;
            };
            Ragtime.Configuration.Set(new ConfigurationBuilder()
                .SetBasePath(baseDirectory)
                .AddJsonFile("appsettings.json", optional: true)
                .AddEnvironmentVariables()
                .AddCommandLine(args));

            var trace = Ragtime.Configuration.Current.Get<Trace.Config>(Trace.Config.Section);
            if (trace.Enabled)
                Trace.Service.Start(Ragtime.Application.PrivateDirectory, trace);

            Ragtime.Application.SetHandler(CreateApplicationHandler());
            Ragtime.Application.Start();
            try
            {
                var builder = WebApplication.CreateBuilder(new WebApplicationOptions
                {
                    Args = args,
                    ContentRootPath = baseDirectory
                });
                ConfigureServices(builder.Services);

                var app = builder.Build();
                ConfigureApplication(app);
                app.Run();
            }
            finally
            {
                Ragtime.Application.Stop().GetAwaiter().GetResult();
                Trace.Service.Stop();
            }
        }

        protected virtual IApplicationHandler CreateApplicationHandler() => new Ragtime.Application.DefaultHandler();

        /// <summary>
        /// Handlers write answers (blobs, documentation content, XML services) to the response
        /// stream synchronously, which Kestrel refuses unless allowed.
        /// </summary>
        protected virtual void ConfigureServices(IServiceCollection services)
        {
            services.Configure<KestrelServerOptions>(options => options.AllowSynchronousIO = true);
        }

        /// <summary>By default the main page and the data service.</summary>
        protected virtual void ConfigureApplication(IApplicationBuilder app)
        {
            var mainPageHandler = new MainPageHandler(this);
            app.MapWhen(mainPageHandler.ShouldUse, mainPageHandler.Use);

            var dataServiceHandler = new DataServiceHandler();
            app.Map(dataServiceHandler.Path, dataServiceHandler.Use);
        }
    }
}
