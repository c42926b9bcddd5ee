using System;

namespace R2API.Utils
{
    /// <summary>
    /// Put this attribute above a class that has <see cref="R2API.Networking.NetworkModuleAttribute" /> to manually handle network module registration.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ManualNetworkRegistrationAttribute : Attribute
    {

    }
}
