/*
 * Runs the ConfigurePermission setup action's Install on a fresh temporary folder where the
 * accounts cannot be granted. It expects the call to end without throwing and the folder to still
 * exist.
 */
using System.Collections;
using System.Configuration.Install;
using System.IO;
using Ixrelor.Crm.ViewProxy.SetupCustomActions;
using Xunit;

namespace Tests
{
    public class ConfigurePermissionTests
    {
        [Fact]
        public void InstallEndsNormallyWhereTheAccountsCannotBeGranted()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var action = new ConfigurePermission { Context = new InstallContext() };
            action.Context.Parameters["InstallDirectory"] = folder;

            action.Install(new Hashtable());

            Assert.True(Directory.Exists(folder));
            Directory.Delete(folder);
        }
    }
}
