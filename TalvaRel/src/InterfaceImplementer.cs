using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace TalvaRel {
    /// <summary>
    /// Builds (once per interface) a concrete class implementing an interface: each property gets
    /// a backing field, every other method returns the default value of its return type.
    /// </summary>
    public static class InterfaceImplementer {

        private static readonly Dictionary<Type, Type> implementations = new Dictionary<Type, Type>();
        private static ModuleBuilder moduleBuilder;

        public static Type GetImplementation(Type interfaceType) {
            // The lock also covers moduleBuilder and the Count used in type names, both used
            // inside BuildImplementation.
            lock (implementations) {
                Type implementation;
                if (!implementations.TryGetValue(interfaceType, out implementation)) {
                    implementation = BuildImplementation(interfaceType);
                    // If the build throws, nothing is cached and the next call tries again.
                    implementations.Add(interfaceType, implementation);
                }
                return implementation;
            }
        }

        private static Type BuildImplementation(Type interfaceType) {
            if (moduleBuilder == null) {
                AssemblyBuilder assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("TalvaRel.InterfaceImplementations"), AssemblyBuilderAccess.Run);
                moduleBuilder = assemblyBuilder.DefineDynamicModule("TalvaRel.InterfaceImplementations");
            }

            // The suffix is the number of types built so far, so the third build ends in
            // "Implementation_2".
            TypeBuilder typeBuilder = moduleBuilder.DefineType(interfaceType.FullName + "Implementation_" + implementations.Count,
                TypeAttributes.Public | TypeAttributes.Class | TypeAttributes.Sealed, typeof(object), new Type[] { interfaceType });
            typeBuilder.DefineDefaultConstructor(MethodAttributes.Public);

            // Each method takes a new sealed slot and is bound to the interface member only
            // through DefineMethodOverride, so its name need not match.
            const MethodAttributes methodAttributes = MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.HideBySig | MethodAttributes.NewSlot;
            // GetProperties and GetMethods on an interface leave out members of the interfaces it
            // inherits, so each of those is implemented in its own pass.
            IEnumerable<Type> interfaces = new Type[] { interfaceType }.Concat(interfaceType.GetInterfaces());

            foreach (Type type in interfaces) {
                // Accessors of properties read and write a backing field.
                HashSet<MethodInfo> accessors = new HashSet<MethodInfo>();
                foreach (PropertyInfo property in type.GetProperties()) {
                    // The interface name in the field name keeps same-named properties of two
                    // interfaces in separate fields.
                    FieldBuilder field = typeBuilder.DefineField("_" + type.Name + "_" + property.Name, property.PropertyType, FieldAttributes.Private);
                    MethodInfo getter = property.GetGetMethod();
                    MethodInfo setter = property.GetSetMethod();

                    // Indexer accessors take parameters, so they fail these checks and get a
                    // default-returning body in the loop below.
                    if (getter != null && getter.GetParameters().Length == 0) {
                        MethodBuilder method = typeBuilder.DefineMethod(type.Name + "." + getter.Name, methodAttributes | MethodAttributes.SpecialName, property.PropertyType, Type.EmptyTypes);
                        ILGenerator il = method.GetILGenerator();
                        il.Emit(OpCodes.Ldarg_0);
                        il.Emit(OpCodes.Ldfld, field);
                        il.Emit(OpCodes.Ret);
                        typeBuilder.DefineMethodOverride(method, getter);
                        accessors.Add(getter);
                    }
                    if (setter != null && setter.GetParameters().Length == 1) {
                        MethodBuilder method = typeBuilder.DefineMethod(type.Name + "." + setter.Name, methodAttributes | MethodAttributes.SpecialName, typeof(void), new Type[] { property.PropertyType });
                        ILGenerator il = method.GetILGenerator();
                        il.Emit(OpCodes.Ldarg_0);
                        il.Emit(OpCodes.Ldarg_1);
                        il.Emit(OpCodes.Stfld, field);
                        il.Emit(OpCodes.Ret);
                        typeBuilder.DefineMethodOverride(method, setter);
                        accessors.Add(setter);
                    }
                }

                // Every other method (indexers, events, plain methods) returns a default value.
                foreach (MethodInfo interfaceMethod in type.GetMethods()) {
                    if (accessors.Contains(interfaceMethod))
                        continue;

                    Type[] parameterTypes = interfaceMethod.GetParameters().Select(p => p.ParameterType).ToArray();
                    MethodBuilder method = typeBuilder.DefineMethod(type.Name + "." + interfaceMethod.Name, methodAttributes, interfaceMethod.ReturnType, parameterTypes);
                    if (interfaceMethod.IsGenericMethodDefinition)
                        method.DefineGenericParameters(interfaceMethod.GetGenericArguments().Select(a => a.Name).ToArray());

                    ILGenerator il = method.GetILGenerator();
                    if (interfaceMethod.ReturnType != typeof(void)) {
                        // A new local starts zeroed, so loading it returns null or zero for any
                        // return type, value or reference.
                        LocalBuilder result = il.DeclareLocal(interfaceMethod.ReturnType);
                        il.Emit(OpCodes.Ldloc, result);
                    }
                    il.Emit(OpCodes.Ret);
                    typeBuilder.DefineMethodOverride(method, interfaceMethod);
                }
            }

            return typeBuilder.CreateType();
        }
    }
}
