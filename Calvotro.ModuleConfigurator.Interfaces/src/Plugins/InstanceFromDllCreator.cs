/*
 * Loads every .dll in the top level of a directory and creates one instance of each class that
 * implements T. Each instance is made with its parameterless constructor. A file or type that
 * fails is written to debug output and skipped, so the result holds whatever succeeded and can be
 * empty.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Plugins
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Diagnostics;
    public static class InstanceFromDllCreator<T> where T : class
    {
        public static IEnumerable<T> GetInstancesFromFile(string directory)
        {
            // A missing directory is the one failure that reaches the caller.
            if (!Directory.Exists(directory))
            {
                throw new InvalidDataException("Directory is not exists");
            }

            string[] pluginsFiles = Directory.GetFiles(directory, "*.dll", SearchOption.TopDirectoryOnly);

            var pluginInstanceList = new List<T>();

            if (pluginsFiles.Length > 0)
            {
                foreach (var plugin in pluginsFiles)
                {
                    try
                    {
                        Assembly assembly = Assembly.LoadFile(plugin);
                        // If GetTypes throws, for example because a dependency cannot be loaded,
                        // the outer catch drops the whole file.
                        foreach (Type type in assembly.GetTypes())
                        {
                            try
                            {
                                if (type.IsClass)
                                {
                                    // The type must list exactly T among its interfaces, including
                                    // inherited ones, so T must be an interface for anything to
                                    // match.
                                    Type pluginInterface = type.GetInterfaces().FirstOrDefault(x => x == typeof(T));
                                    if (pluginInterface != null)
                                    {
                                        // Abstract classes and classes without a parameterless
                                        // constructor throw here and are skipped by the inner
                                        // catch.
                                        pluginInstanceList.Add((T)Activator.CreateInstance(type));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Debug.WriteLine(type.Name + " " + ex.Message);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(plugin + " " + ex.Message);
                    }
                }
            }
            return pluginInstanceList;
        }
    }
}
