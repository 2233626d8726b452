/*
 * Command-line tool for managing the Windows service. The first argument picks a verb, and each
 * verb calls one ServiceHelper method and prints its result. The exit code is 0 on success and 1
 * for an unknown verb or for any exception, whose message is printed.
 */
using System;
using System.Collections;

namespace Ellalix.Service.Manager
{
    internal static class Program
    {
        static int Main(string[] args)
        {
            string verb = args.Length > 0 ? args[0].ToLower() : string.Empty;
            // The service name defaults to EllalixReaderService when no second argument is given.
            // Install and uninstall read args[1] directly instead, so with only the verb the index
            // throws and the catch below answers 1.
            string name = args.Length > 1 ? args[1] : "EllalixReaderService";
            try
            {
                switch (verb)
                {
                    case "install":
                        // For install, args[1] is the path of the exe, not a service name.
                        ServiceHelper.InstallService(new Hashtable(), args[1]);
                        break;
                    case "uninstall":
                        ServiceHelper.UnInstallService(args[1]);
                        break;
                    case "exists":
                        Console.WriteLine(ServiceHelper.ServiceIsExisted(name));
                        break;
                    case "start":
                        Console.WriteLine(ServiceHelper.StartService(name));
                        break;
                    case "stop":
                        Console.WriteLine(ServiceHelper.StopService(name));
                        break;
                    case "status":
                        Console.WriteLine(ServiceHelper.GetServiceStatusText(name));
                        break;
                    case "path":
                        Console.WriteLine(ServiceHelper.GetWindowsServiceInstallPath(name));
                        break;
                    case "version":
                        Console.WriteLine(ServiceHelper.GetServiceVersion(name));
                        break;
                    default:
                        // Also reached with no arguments at all, because verb is then the empty
                        // string.
                        Console.WriteLine("install|uninstall <exe path>, exists|start|stop|status|path|version [service name]");
                        return 1;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }
            return 0;
        }
    }
}
