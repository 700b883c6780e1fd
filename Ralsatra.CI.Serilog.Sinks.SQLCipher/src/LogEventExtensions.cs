/*
 * Turns a Serilog property map into a JSON string. Each property value is reduced recursively to
 * plain CLR values: scalars become their raw value, dictionaries and structures become
 * string-keyed maps, and sequences become arrays. Newtonsoft.Json then serializes the result.
 * Values that cannot be reduced become null.
 */
using Newtonsoft.Json;
using Serilog.Events;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CI.Serilog.Sinks.SQLCipher
{
    [ExcludeFromCodeCoverageAttribute]
    internal static class LogEventExtensions
    {
        public static string Json(this IReadOnlyDictionary<string, LogEventPropertyValue> properties)
        {
            return JsonConvert.SerializeObject(ConvertToDictionary(properties));
        }

        /// <summary>
        /// Uses an ExpandoObject viewed as a dictionary, so each property name becomes a JSON
        /// member name. Serilog property keys are unique, so Add does not hit a duplicate key here.
        /// </summary>
        private static object ConvertToDictionary(IReadOnlyDictionary<string, LogEventPropertyValue> properties)
        {
            IDictionary<string, object?> eo = new ExpandoObject();
            foreach (var(name, value) in properties)
            {
                eo.Add(name, Simplify(value));
            }
            return eo;
        }

        private static object? Simplify(LogEventPropertyValue data)
        {
            if (data is ScalarValue primitive)
                return primitive.Value;

            if (data is DictionaryValue dictionary)
            {
                IDictionary<string, object?> exo = new ExpandoObject();
                foreach (var (key, value) in dictionary.Elements)
                {
                    // Entries whose key is not a string are dropped silently, so a dictionary
                    // keyed by the integer 5 serializes without that entry.
                    if (key.Value is string name)
                    {
                        exo.Add(name, Simplify(value));
                    }
                }
                return exo;
            }
            // Each element is simplified on its own; elements that reduce to null stay as null
            // slots in the array.
            if (data is SequenceValue sequence)
                return sequence.Elements.Select(Simplify).ToArray();

            if (data is StructureValue structure)
            {
                try
                {
                    // A structure with no type tag becomes a name-to-value map. Duplicate property
                    // names make ToDictionary throw, which the catch below turns into null.
                    if (structure.TypeTag == null)
                        return structure.Properties.ToDictionary(p => p.Name, p => Simplify(p.Value));


                    // Tagged pairs become a single-member object using the first property as key
                    // and the second as value, so Key "a" with Value 1 gives {"a":1}. A structure
                    // with fewer than two properties throws an index error, which is caught.
                    if (structure.TypeTag.StartsWith("DictionaryEntry") || structure.TypeTag.StartsWith("KeyValuePair"))
                    {
                        var key = Simplify(structure.Properties[0].Value) as string;
                        if (string.IsNullOrWhiteSpace(key))
                        {
                            return null;
                        }
                        var d = new ExpandoObject();
                        ((IDictionary<string, object?>)d).Add(key, Simplify(structure.Properties[1].Value));
                        return d;
                    }

                    return structure.Properties.ToDictionary(p => p.Name, p => Simplify(p.Value));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }

            // Unrecognised value kinds and failed structures end here and serialize as JSON null.
            return null;
        }
    }
}
