namespace local_api.Service;

/// <summary>
/// Holds the program's service provider, so that static code and singletons can open a scope of
/// their own; Program.cs configures it right after the build.
/// </summary>
public static class ServiceActivator
{
    private static IServiceProvider? _serviceProvider;

    public static void Configure(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public static IServiceScope? GetScope()
    {
        return _serviceProvider?.GetRequiredService<IServiceScopeFactory>().CreateScope();
    }
}
