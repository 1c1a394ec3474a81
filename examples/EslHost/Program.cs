// Does the native host's part and no more: passes the XML request given on the command line to
// the export RequestManagedDll of ESLInftDLL and prints the return code and the output XML.
using System;
using System.Reflection;

namespace EslHost
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Aufruf: EslHost.exe '<request function=\"ReadLicenseset\"><params/></request>'");
                return 2;
            }

            // UnmanagedExports is internal: the export is reached by its name, as the host does.
            MethodInfo export = typeof(ESLInftDLL.CallsUnmanagedDll).Assembly
                .GetType("ESLInftDLL.UnmanagedExports")
                .GetMethod("RequestManagedDll", BindingFlags.Public | BindingFlags.Static);
            object[] arguments = { args[0], null };
            int ret = (int)export.Invoke(null, arguments);

            Console.WriteLine("Rückgabe: {0}", ret);
            Console.WriteLine(arguments[1]);
            return 0;
        }
    }
}
