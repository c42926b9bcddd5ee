/*
 * Checks that one class can carry the manual network registration marker from both R2API and
 * EnigmaticThunder at once, with each read back by reflection.
 */
using System.Reflection;
using Xunit;

public class ManualNetworkRegistrationTests
{
    /// <summary>
    /// C# resolves each short name to its class ending in Attribute.
    /// </summary>
    [R2API.Utils.ManualNetworkRegistration, EnigmaticThunder.Util.ManualNetworkRegistration]
    private class NetworkModule
    {
    }

    [Fact]
    public void BothLibrariesMarkAClassForManualRegistration()
    {
        Assert.NotNull(typeof(NetworkModule).GetCustomAttribute<R2API.Utils.ManualNetworkRegistrationAttribute>());
        Assert.NotNull(typeof(NetworkModule).GetCustomAttribute<EnigmaticThunder.Util.ManualNetworkRegistrationAttribute>());
    }
}
