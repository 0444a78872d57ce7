using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

namespace Common.Network.Formatters
{
    /// <summary>
    /// Restricts a BinaryFormatter that reads network data to the types the messages carry: this
    /// library's serializable types, primitives, strings, enums, System.Drawing images and value
    /// types (Point, Color, RectangleF...), arrays of these and lists and dictionaries of them.
    /// Any other type is refused with a SerializationException.
    /// </summary>
    internal sealed class NetworkTypeBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(string.IsNullOrEmpty(assemblyName) ? typeName : typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("The type " + typeName + " is not allowed in a network message.");
            }
            return type;
        }

        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                Type[] arguments = type.GetGenericArguments();
                foreach (Type argument in arguments)
                {
                    if (!IsAllowed(argument))
                    {
                        return false;
                    }
                }
                Type definition = type.GetGenericTypeDefinition();
                // A dictionary carries its key comparer; only the default one is admitted.
                return definition == typeof(List<>) || definition == typeof(Dictionary<,>) || definition == typeof(KeyValuePair<,>)
                    || definition.Assembly == typeof(NetworkTypeBinder).Assembly
                    || (arguments.Length == 1 && type == typeof(EqualityComparer<>).MakeGenericType(arguments).GetProperty("Default").GetValue(null, null).GetType());
            }
            return type.Assembly == typeof(NetworkTypeBinder).Assembly
                || type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid)
                || typeof(Image).IsAssignableFrom(type)
                || (type.IsValueType && type.Assembly == typeof(Point).Assembly);
        }
    }
}
