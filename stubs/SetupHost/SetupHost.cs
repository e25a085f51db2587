// Stand-in for the Windows Installer, which does not run here: it does the installer's part for the
// ConfigurePermission custom action and no more. Usage: SetupHost.exe [install folder]
using System.Collections;
using System.Configuration.Install;
using Ixrelor.Crm.ViewProxy.SetupCustomActions;

namespace SetupHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var action = new ConfigurePermission { Context = new InstallContext() };
            action.Context.Parameters["InstallDirectory"] = args.Length > 0 ? args[0] : null;
            action.Install(new Hashtable());
        }
    }
}
