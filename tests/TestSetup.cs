/*
 * Runs once when the test assembly loads: the add-in's secure-send address points at this machine
 * (a closed port unless a test starts the stand-in server), so no test calls the service's fixed name.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}

static class TestSetup
{
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void PointTheServiceAtThisMachine()
    {
        Environment.SetEnvironmentVariable("MESSAGELOCK_SERVICE_URL", "http://127.0.0.1:9/");
    }
}
