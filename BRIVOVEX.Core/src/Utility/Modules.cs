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
                .Where(t => Implements(t, interfaces))
                .OrderBy(t => t.FullName, StringComparer.Ordinal)
                .ToArray();
        }

        /// <summary>A type whose base types or interfaces cannot be loaded implements nothing.</summary>
        private static bool Implements(Type type, Type[] interfaces)
        {
            try
            {
                return type.IsClass && !type.IsAbstract && interfaces.All(i => i.IsAssignableFrom(type));
            }
            catch (TypeLoadException)
            {
                return false;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }

        /// <summary>The types with the given full names found in the module assemblies of the folder.</summary>
        public static IEnumerable<Type> GetModuleTypesByName(string folder, string[] typeFullNames)
        {
            var types = LoadAssemblies(folder).SelectMany(GetLoadableTypes).ToList();
            return typeFullNames.Select(name => types.FirstOrDefault(t => t.FullName == name)).Where(t => t != null).ToList();
        }

        /// <summary>
        /// Reads a non-public instance property, e.g. the WebProxy behind WebRequest.DefaultWebProxy;
        /// an object without that property that is itself a T (a runtime whose default proxy is the
        /// WebProxy) is returned as it is.
        /// </summary>
        public static T GetPrivatePropertyValue<T>(object obj, string propertyName)
        {
            var property = obj.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (property == null && obj is T)
                return (T)obj;
            return (T)property.GetValue(obj, null);
        }
    }
}
