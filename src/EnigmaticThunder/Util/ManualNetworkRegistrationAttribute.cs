using System;

namespace EnigmaticThunder.Util
{
    /// <summary>
    /// Put this attribute above a class that has <see cref="NetworkModuleAttribute"/> to manually
    /// handle network module registration
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ManualNetworkRegistrationAttribute : Attribute
    {

    }
}
