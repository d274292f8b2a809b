// Stand-in for the Welririx framework (the product's host, not to be had here): makes components by
// moniker (a full class name) or by the interface they implement, and loads an applet's strings by key
// from the .resx embedded with it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;

namespace Welririx.Core
{
    public static class ServerApplication
    {
        private static readonly StringTable s_Strings = new StringTable();

        public static StringTable Strings
        {
            get { return s_Strings; }
        }

        public static object NewComponent(string p_sMoniker, IAccessUser p_User)
        {
            Type lType = FindType(t => t.FullName == p_sMoniker);
            return lType == null ? null : Create(lType, p_User);
        }

        public static T NewComponent<T>(IAccessUser p_User)
        {
            Type lType = FindType(t => typeof(T).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);
            return lType == null ? default(T) : (T)Create(lType, p_User);
        }

        private static object Create(Type p_Type, IAccessUser p_User)
        {
            object lComponent = Activator.CreateInstance(p_Type);
            VisualApplet lApplet = lComponent as VisualApplet;
            if (lApplet != null)
            {
                lApplet.CurrentUser = p_User;
            }
            return lComponent;
        }

        private static Type FindType(Func<Type, bool> p_Match)
        {
            Type lType = Search(AppDomain.CurrentDomain.GetAssemblies(), p_Match);
            if (lType == null)
            {
                // Assemblies beside this one that nothing has loaded yet.
                string lsDir = Path.GetDirectoryName(new Uri(typeof(ServerApplication).Assembly.CodeBase).LocalPath);
                string lsBin = AppDomain.CurrentDomain.RelativeSearchPath ?? AppDomain.CurrentDomain.BaseDirectory;
                foreach (string lsFile in Directory.GetFiles(lsBin, "Welririx.*.dll").Concat(Directory.GetFiles(lsDir, "Welririx.*.dll")))
                {
                    Assembly.Load(AssemblyName.GetAssemblyName(lsFile));
                }
                lType = Search(AppDomain.CurrentDomain.GetAssemblies(), p_Match);
            }
            return lType;
        }

        private static Type Search(IEnumerable<Assembly> p_Assemblies, Func<Type, bool> p_Match)
        {
            foreach (Assembly lAssembly in p_Assemblies.Where(a => !a.IsDynamic && a.GetName().Name.StartsWith("Welririx")))
            {
                Type lType = lAssembly.GetTypes().FirstOrDefault(p_Match);
                if (lType != null)
                {
                    return lType;
                }
            }
            return null;
        }
    }

    public class StringTable
    {
        public Result LoadLocalString(ref string p_sText, object p_Applet, string p_sKey)
        {
            string lsText = LoadLocalString(p_sKey, p_Applet);
            if (lsText == null)
            {
                return new Result(this, 1, ResultSeverity.Error, "String " + p_sKey + " NOT FOUND for " + p_Applet.GetType().FullName + ".");
            }
            p_sText = lsText;
            return Result.Success;
        }

        public string LoadLocalString(string p_sKey, object p_Applet)
        {
            try
            {
                return new ResourceManager(p_Applet.GetType()).GetString(p_sKey);
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }
        }
    }
}
