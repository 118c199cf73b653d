using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Finds the module types (portals, home-screen links, designers, services) in the program's
    /// module assemblies, the BRIVOVEX*.dll files beside the program.
    /// </summary>
    public static class Modules
    {
        private static List<Assembly> _assemblies;

        private static IEnumerable<Assembly> ModuleAssemblies
        {
            get
            {
                if (_assemblies == null)
                    _assemblies = LoadAssemblies(AppDomain.CurrentDomain.BaseDirectory).ToList();
                return _assemblies;
            }
        }

        private static IEnumerable<Assembly> LoadAssemblies(string folder)
        {
            foreach (var file in Directory.GetFiles(folder, "BRIVOVEX*.dll").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                Assembly assembly = null;
                try
                {
                    assembly = Assembly.LoadFrom(file);
                }
                catch (BadImageFormatException)
                {
                }
                if (assembly != null)
                    yield return assembly;
            }
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }

        /// <summary>The concrete types that implement every one of the given interfaces, ordered by name.</summary>
        public static Type[] GetModulesSupporting(params Type[] interfaces)
        {
            return ModuleAssemblies.SelectMany(GetLoadableTypes)
                .Where(t => t.IsClass && !t.IsAbstract && interfaces.All(i => i.IsAssignableFrom(t)))
                .OrderBy(t => t.FullName, StringComparer.Ordinal)
                .ToArray();
        }

        /// <summary>The types with the given full names found in the module assemblies of the folder.</summary>
        public static IEnumerable<Type> GetModuleTypesByName(string folder, string[] typeFullNames)
        {
            var types = LoadAssemblies(folder).SelectMany(GetLoadableTypes).ToList();
            return typeFullNames.Select(name => types.FirstOrDefault(t => t.FullName == name)).Where(t => t != null).ToList();
        }

        /// <summary>Reads a non-public instance property, e.g. the WebProxy behind WebRequest.DefaultWebProxy.</summary>
        public static T GetPrivatePropertyValue<T>(object obj, string propertyName)
        {
            var property = obj.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return (T)property.GetValue(obj, null);
        }
    }
}
