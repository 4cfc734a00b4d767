// Stand-in for the ArcObjects .NET helpers (ESRI.ArcGIS.ADF): the component categories that the
// plug-in's classes register in, and the base class of commands.
using System;
using Microsoft.Win32;
using ESRI.ArcGIS.Framework;

namespace ESRI.ArcGIS.ADF.CATIDs
{
    /// <summary>
    /// Writes and removes "Implemented Categories\{category}" under a class's registry key.
    /// </summary>
    internal static class CategoryRegistration
    {
        private const string ROOT = "HKEY_CLASSES_ROOT\\";

        public static void Register(string regKey, string category)
        {
            using (RegistryKey pKey = Registry.ClassesRoot.CreateSubKey(SubKey(regKey, category)))
            {
            }
        }

        public static void Unregister(string regKey, string category)
        {
            Registry.ClassesRoot.DeleteSubKeyTree(SubKey(regKey, category), false);
        }

        private static string SubKey(string regKey, string category)
        {
            string sKey = regKey.StartsWith(ROOT, StringComparison.OrdinalIgnoreCase) ? regKey.Substring(ROOT.Length) : regKey;
            return sKey + "\\Implemented Categories\\" + category;
        }
    }

    /// <summary>
    /// ArcMap extensions.
    /// </summary>
    public static class MxExtension
    {
        public const string CATID = "{4f5b8a91-2c1e-4d6b-9a1f-0b7e3c2d5a61}";
        public static void Register(string regKey) { CategoryRegistration.Register(regKey, CATID); }
        public static void Unregister(string regKey) { CategoryRegistration.Unregister(regKey, CATID); }
    }

    /// <summary>
    /// ArcMap commands.
    /// </summary>
    public static class MxCommands
    {
        public const string CATID = "{8c2d7e14-5b3a-4f09-8e6d-1a4c9b7f2e30}";
        public static void Register(string regKey) { CategoryRegistration.Register(regKey, CATID); }
        public static void Unregister(string regKey) { CategoryRegistration.Unregister(regKey, CATID); }
    }

    /// <summary>
    /// ArcMap dockable windows.
    /// </summary>
    public static class MxDockableWindows
    {
        public const string CATID = "{d3e9a6b2-7f41-4c85-b0d2-6e5f8a1c3b47}";
        public static void Register(string regKey) { CategoryRegistration.Register(regKey, CATID); }
        public static void Unregister(string regKey) { CategoryRegistration.Unregister(regKey, CATID); }
    }

    /// <summary>
    /// Plug-in workspace factory helpers.
    /// </summary>
    public static class PlugInWorkspaceFactoryHelpers
    {
        public const string CATID = "{1b7f4c3e-9d2a-4e68-a5c1-7f0e2d9b4a86}";
        public static void Register(string regKey) { CategoryRegistration.Register(regKey, CATID); }
        public static void Unregister(string regKey) { CategoryRegistration.Unregister(regKey, CATID); }
    }

    /// <summary>
    /// ArcCatalog tab views.
    /// </summary>
    public static class GxTabViews
    {
        public const string CATID = "{6a0c2f85-e3b7-4d19-8c4a-2b9d5e7f1c03}";
        public static void Register(string regKey) { CategoryRegistration.Register(regKey, CATID); }
        public static void Unregister(string regKey) { CategoryRegistration.Unregister(regKey, CATID); }
    }
}

namespace ESRI.ArcGIS.ADF.BaseClasses
{
    /// <summary>
    /// Base of a command: the texts and bitmap its constructor sets, and Enabled from m_enabled.
    /// </summary>
    public abstract class BaseCommand : ICommand
    {
        protected string m_category;
        protected string m_caption;
        protected string m_message;
        protected string m_toolTip;
        protected string m_name;
        protected System.Drawing.Bitmap m_bitmap;
        protected bool m_enabled = true;

        public virtual string Caption
        {
            get { return m_caption; }
        }

        public virtual bool Enabled
        {
            get { return m_enabled; }
        }

        public abstract void OnCreate(object hook);

        public virtual void OnClick()
        {
        }
    }
}
