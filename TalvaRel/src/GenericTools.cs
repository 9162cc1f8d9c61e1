using System;
using System.Collections.Generic;
using System.Reflection;
using TalvaRel.Generic;


namespace TalvaRel {
    public static class GenericTools {


        /// <summary>
        /// For Nullable&lt;T&gt; this returns null, since an empty nullable boxes to null.
        /// </summary>
        public static Object GetDefaultValue(Type type) {
            if (type.IsValueType)
                return Activator.CreateInstance(type);
            else
                return null;
        }

        public static Type GetEntityType<T>() where T : System.Collections.IList {

            Type entityType = null;

            // Needs a public parameterless constructor; returns null when no IList<> is
            // implemented.
            T listObject = Activator.CreateInstance<T>();

            foreach (var iFace in listObject.GetType().GetInterfaces()) {
                if (iFace.IsGenericType && iFace.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IList<>)) {
                    entityType = iFace.GetGenericArguments()[0];
                    break;
                }                
            }
            return entityType;
        }

        /// <summary>
        /// /
        /// /Converts this object to another type of object by manually casting it to the input type.
        /// /
        /// </summary>
        /// <returns>The converted object type.</returns>
        public static T ChangeType<T>(Object value) {
            Type conversion = typeof(T);
            // Convert.ChangeType cannot target Nullable<T>, so the underlying type is used and
            // null gives default. Double to int rounds to even: 3.5 gives 4, 2.5 gives 2.
            if (conversion.IsGenericType && conversion.GetGenericTypeDefinition().Equals(typeof(Nullable<>))) {
                if (value == null) {
                    return default(T);
                }

                conversion = Nullable.GetUnderlyingType(conversion);
            }
            return (T)Convert.ChangeType(value, conversion);
        }

        /// <summary>
        /// /
        /// /Change the specificed instance to the new type, 
        /// /can change a float value to int value
        /// /
        /// </summary>
        /// <param name="value">The instance need to change</param>
        /// <param name="conversion">The type to change to</param>
        public static Object ChangeType(Object value, Type conversion) {
            Type nullableType = conversion;
            // Same unwrapping as the generic form; value must implement IConvertible unless
            // already the target type.
            if (nullableType.IsGenericType && nullableType.GetGenericTypeDefinition().Equals(typeof(Nullable<>))) {
                if (value == null) {
                    return null;
                }

                nullableType = Nullable.GetUnderlyingType(nullableType);
            }
            return Convert.ChangeType(value, nullableType);
        }

        public static Type GetInterfaceImplementation(Type interfaceType) {
            return InterfaceImplementer.GetImplementation(interfaceType);
        }
    }
}
