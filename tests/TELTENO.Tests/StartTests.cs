/*
 * Checks that Program's assembly resolver returns a library embedded in the program by name, and
 * null for an unknown name.
 */
using System;
using System.Reflection;
using Xunit;

namespace TELTENO.Tests
{
    public class StartTests
    {
        [Fact]
        public void LibrariesAreLoadedFromTheEmbeddedResources()
        {
            MethodInfo resolve = typeof(Program).GetMethod("OnResolveAssembly", BindingFlags.NonPublic | BindingFlags.Static);
            // Invoked as the event handler would be, with no sender.
            Func<string, Assembly> load = name => (Assembly)resolve.Invoke(null, new object[] { null, new ResolveEventArgs(name) });
            Assert.Equal("Lib.Controls.MyControls", load("Lib.Controls.MyControls").GetName().Name);
            Assert.Null(load("Nothing.Here"));
        }
    }
}
