// Stand-in for the desktop's registration tool (ESRIRegAsm.exe): registers or unregisters the COM-visible
// classes of an assembly by calling their registration functions, as regasm does.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ESRIRegAsm
{
    /// <summary>
    /// ESRIRegAsm &lt;assembly&gt; /p:Desktop [/u] [/s]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string sAssembly = args.FirstOrDefault(a => !IsSwitch(a));
            bool bUnregister = args.Any(a => a.Equals("/u", StringComparison.OrdinalIgnoreCase));
            bool bSilent = args.Any(a => a.Equals("/s", StringComparison.OrdinalIgnoreCase));
            if (sAssembly == null)
            {
                Console.Error.WriteLine("Usage: ESRIRegAsm <assembly> /p:Desktop [/u] [/s]");
                return 2;
            }

            try
            {
                Assembly pAssembly = Assembly.LoadFrom(sAssembly);
                Type attributeType = bUnregister ? typeof(ComUnregisterFunctionAttribute) : typeof(ComRegisterFunctionAttribute);
                foreach (Type pType in pAssembly.GetTypes().Where(IsComVisibleClass))
                {
                    foreach (MethodInfo pMethod in pType.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!pMethod.IsDefined(attributeType, false))
                            continue;
                        // Registration functions take the class's Type or its registry key.
                        object argument = pMethod.GetParameters()[0].ParameterType == typeof(string)
                            ? (object)string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", pType.GUID)
                            : pType;
                        pMethod.Invoke(null, new object[] { argument });
                    }
                    if (!bSilent)
                        Console.WriteLine((bUnregister ? "Unregistered " : "Registered ") + pType.FullName);
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("ESRIRegAsm: " + e.GetBaseException().Message);
                return 1;
            }
        }

        /// <summary>
        /// /p:Desktop, /u and /s; anything else, such as an absolute path, is the assembly.
        /// </summary>
        private static bool IsSwitch(string arg)
        {
            return arg.StartsWith("/p:", StringComparison.OrdinalIgnoreCase) ||
                arg.Equals("/u", StringComparison.OrdinalIgnoreCase) || arg.Equals("/s", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Public, creatable classes that are not marked ComVisible(false).
        /// </summary>
        private static bool IsComVisibleClass(Type pType)
        {
            if (!pType.IsClass || !pType.IsPublic || pType.IsAbstract)
                return false;
            ComVisibleAttribute pVisible = (ComVisibleAttribute)Attribute.GetCustomAttribute(pType, typeof(ComVisibleAttribute));
            return pVisible == null || pVisible.Value;
        }
    }
}
