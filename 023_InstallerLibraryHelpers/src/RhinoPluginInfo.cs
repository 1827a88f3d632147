using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace InstallerLibrary.Helpers
{
    public class RhinoPluginInfo
    {
        public Guid PlugInId { get; private set; }
        public RegistryHive Hive { get; private set; }

        public RhinoPluginInfo(Guid guid, RegistryHive registryHive)
        {
            PlugInId = guid;
            Organization = "Unknown";
            FolderPath = string.Empty;
            RegPath = string.Empty;
            CommandList = new string[0];
            Name = string.Empty;
            Hive = registryHive;
            PluginOptions = new Dictionary<string, string>();
            PlugIn = new Dictionary<string, string>();
        }

        public bool IsDisabled
        {
            get
            {
                foreach (var s in PluginOptions)
                {
                    if (s.Key.Equals("LoadProtection"))
                    {
                        // LoadProtection value "2" means disabled; any other value or no entry
                        // means enabled.
                        return s.Value == "2";
                    }
                }
                return false; // Not found, this plugin is not disabled
            }
        }

        public bool IsTelteRa => Organization != null && Organization.Contains("TelteRa");
        /// <summary>
        /// Installer must asign this variable if the current PlugIn is JusMe
        /// </summary>
        public bool JusMe { get; set; }
        public bool IsNorviren { get => checkNorviren(); }
        /// <summary>
        /// True only when no Organization value was read from the registry.
        /// </summary>
        public bool ReadyToBeInstalled => Organization == null;

        public string RegPath { get; set; }
        /// <summary>
        /// Installed full path
        /// </summary>
        public string FolderPath { get; set; }
        /// <summary>
        /// Plugin organization
        /// </summary>
        public string Organization { get; set; }
        /// <summary>
        /// Plugin name
        /// </summary>
        public string Name { get; set; }
        public string[] CommandList { get; set; }

        /// <summary>
        /// Check Organization - Must contains 'norviren'
        /// Otherwise checks the Name
        /// - Must starts with RD_ or S3D_ or contains norviren
        /// Otherwise checks the commands - Must start with RD_ or S3D_
        /// </summary>
        /// <returns></returns>
        bool checkNorviren()
        {
            try
            {
                // Checks run in order and stop at the first match, all case-insensitive; any
                // exception counts as not Norviren.
                if (!string.IsNullOrEmpty(Organization))
                {
                    if (Organization.ToLower().Contains("norviren"))
                        return true;
                }

                if (!string.IsNullOrEmpty(Name))
                {
                    if (Name.ToLower().StartsWith("s3d_"))
                        return true;
                }

                if (!string.IsNullOrEmpty(Name))
                {
                    if (Name.ToLower().StartsWith("rd_"))
                        return true;
                }

                if (!string.IsNullOrEmpty(Name))
                {
                    if (Name.ToLower().Contains("norviren"))
                        return true;
                }

                if (CommandList != null)
                {
                    foreach (string command in CommandList)
                    {
                        if (command.ToLower().StartsWith("s3d_"))
                            return true;

                        if (command.ToLower().StartsWith("rd_"))
                            return true;
                    }
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        public bool LoadProtectionEnabled { get; set; }

        public Dictionary<string, string> PluginOptions { get; set; }

        public Dictionary<string, string> PlugIn { get; set; }
    }
}
