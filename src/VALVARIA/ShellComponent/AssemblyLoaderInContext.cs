/*
 * Loads an assembly from a file path, returning null when no file exists there; deriving from
 * MarshalByRefObject lets another AppDomain call it through a proxy.
 */
using System.IO; 
using System.Reflection;
using System;
using Microsoft.Practices.Composite.Modularity;


namespace VALVARIA.ShellComponent
{
    public class AssemblyLoaderInContext :MarshalByRefObject
    {
        public Assembly LoadFrom(string path)
        {
            if (File.Exists(path))
            { 
                return Assembly.LoadFrom(path);
            }
            else
            {
                return null;
            }
        }

      
    }
}
