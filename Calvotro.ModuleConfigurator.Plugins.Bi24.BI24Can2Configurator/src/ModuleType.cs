/*
 * Describes one module type by name, byte code, offset and type string, and keeps an initially
 * empty list of parameters that AddParameter appends to and the indexer searches by byte code.
 */
using System.Collections.Generic;

namespace Calvotro.ModuleConfigurator.Plugins.Bi24.BI24Can2Configurator
{
    public class ModuleType
    {
        public ModuleType (string name, byte code, byte offset, string type)
        {
            Name = name;
            Code = code;
            Offset = offset;
            Type = type;
            Parameters = new List<Parameter>();
        }

        public string Name { get; }
        public byte Code { get; }
        public byte Offset { get; }
        public string Type { get; }
        public List<Parameter> Parameters { get; }

        /// <summary>
        /// Returns the first parameter with the given code, or null when none matches; AddParameter
        /// does not reject duplicate codes, so a later duplicate is never returned here.
        /// </summary>
        public Parameter this [byte code] =>
            Parameters.Find (param => param.Code == code);

        public void AddParameter (string name, byte code)
        {
            Parameters.Add (new Parameter (name, code));
        }
    }

    public class Parameter
    {
        public Parameter (string name, byte code)
        {
            Name = name;
            Code = code;
        }

        public string Name { get;}
        public byte Code { get; }
    }
}
