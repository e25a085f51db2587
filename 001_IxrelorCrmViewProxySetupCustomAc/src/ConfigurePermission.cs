/*
 * Runs as an installer custom action that, after the base install, grants three Windows accounts
 * Modify and Write rights on the folder named by the "InstallDirectory" context parameter. Each
 * account has its own try block, so any exception for one account is swallowed and the remaining
 * accounts are still processed. AddDirectorySecurity reads the folder's access control list,
 * appends one inheritable allow rule and writes the list back.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Security.AccessControl;

namespace Ixrelor.Crm.ViewProxy.SetupCustomActions
{
    /// <summary>
    /// RunInstaller(true) lets installer tooling discover and run this class.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class ConfigurePermission : Installer
    {
        public ConfigurePermission()
        {
            this.InitializeComponent();
        }

        public override void Install(IDictionary stateSaver)
        {
            // The base installer's work runs before any permission changes.
            base.Install(stateSaver);


            // If the parameter is absent this is null, DirectoryInfo then throws inside each try
            // block, and the install finishes without changing any rights.
            var folderName = Context.Parameters["InstallDirectory"];

            #region ASPNET for 32 bit

            try
            {
                // If the Modify rule throws, the Write rule below is skipped for this account.
                AddDirectorySecurity(folderName, Environment.MachineName + "\\ASPNET",
                    FileSystemRights.Modify, AccessControlType.Allow);

                AddDirectorySecurity(folderName, Environment.MachineName + "\\ASPNET",
                    FileSystemRights.Write, AccessControlType.Allow);
            }
            catch (Exception)
            {
                //It throws an exception when account will not exist, but we don't care
            }

            #endregion

            #region NETWORK SERVICE

            try
            {
                AddDirectorySecurity(folderName, "NT AUTHORITY\\NETWORK SERVICE",
                    FileSystemRights.Modify, AccessControlType.Allow);

                AddDirectorySecurity(folderName, "NT AUTHORITY\\NETWORK SERVICE",
                    FileSystemRights.Write, AccessControlType.Allow);
            }
            catch (Exception)
            {
                //It throws an exception when account will not exist, but we don't care
            }

            #endregion

            #region DefaultAppPool for IIS 7

            try
            {
                AddDirectorySecurity(folderName, "IIS AppPool\\DefaultAppPool",
                    FileSystemRights.Modify, AccessControlType.Allow);

                AddDirectorySecurity(folderName, "IIS AppPool\\DefaultAppPool",
                    FileSystemRights.Write, AccessControlType.Allow);
            }
            catch (Exception)
            {
                //It throws an exception when account will not exist, but we don't care
            }
            #endregion
        }

        private static void AddDirectorySecurity(string folderName, string account,
            FileSystemRights rights, AccessControlType controlType)
        {
            var dInfo = new DirectoryInfo(folderName);
            var dSecurity = dInfo.GetAccessControl();
            // ContainerInherit plus ObjectInherit with no propagation flags applies the rule to
            // the folder, its subfolders and its files.
            dSecurity.AddAccessRule(new FileSystemAccessRule(account, rights,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None, controlType));
            // Nothing changes on disk until the modified list is written back here.
            dInfo.SetAccessControl(dSecurity);
        }

        protected override void Dispose(bool disposing)
        {
            // The container is created by InitializeComponent in the constructor.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
