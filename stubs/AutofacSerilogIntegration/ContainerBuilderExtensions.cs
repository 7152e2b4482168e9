// Stand-in for the AutofacSerilogIntegration package, which NuGet does not serve here:
// only the RegisterLogger extension that Logger.InitLogger calls.
namespace AutofacSerilogIntegration
{
    using Autofac;
    using Serilog;

    /// <summary>
    /// ContainerBuilderExtensions
    /// </summary>
    public static class ContainerBuilderExtensions
    {
        /// <summary>
        /// Registers Serilog's Log.Logger as the container's ILogger.
        /// </summary>
        /// <param name="builder">builder</param>
        public static void RegisterLogger(this ContainerBuilder builder)
        {
            builder.Register(c => Log.Logger).As<ILogger>();
        }
    }
}
