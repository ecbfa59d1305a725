using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace CannonCracker.Tests
{
    // A second player in the test process: the game, the engine stand-in and these tests loaded once more in a load
    // context of their own, so that its statics (the game's singletons, the engine's objects and frames) are its own.
    // Call runs a static method of these tests on its side; the test thread drives both players' frames.
    class SecondClient : AssemblyLoadContext
    {
        Assembly m_Tests;

        public SecondClient() : base("SecondClient")
        {
            // This test assembly again, from its own file, into this context.
            m_Tests = LoadFromAssemblyPath(typeof(SecondClient).Assembly.Location);
        }

        protected override Assembly Load(AssemblyName _Name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, _Name.Name + ".dll");
            // Returning null for xunit and for assemblies not beside the tests lets the default
            // context resolve them, so both sides share one xunit and one Assert.
            return _Name.Name.StartsWith("xunit") || !File.Exists(path) ? null : LoadFromAssemblyPath(path);
        }

        public object Call(Type _Class, string _Method, params object[] _Args)
        {
            // The type is looked up by name in the second copy, since _Class belongs to the
            // default context.
            MethodInfo method = m_Tests.GetType(_Class.FullName).GetMethod(_Method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                return method.Invoke(null, _Args);
            }
            catch (TargetInvocationException e)
            {
                // Unwrapped so the test sees the method's own exception.
                throw e.InnerException;
            }
        }
    }
}
