/*
 * Resolves methods, properties and fields by name at runtime and turns them into delegates. Each
 * delegate is cached in one process-wide dictionary, keyed by a string built from the type, the
 * member name, the value or delegate type and the access kind. The public entry points fetch or
 * build the cached accessor and invoke it at once. The private builders find members with
 * reflection and bind them through Delegate.CreateDelegate or emitted IL. They then wrap the
 * result in Func or Action lambdas typed on object and T, so callers need not know the declaring
 * type at compile time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace Ragtime
{
    public static class StaticReflection
    {
        /// <summary>
        /// Shared by every accessor builder below; under a race, GetOrAdd may run a factory more
        /// than once for the same key, but only one result is stored and returned to all callers.
        /// </summary>
        private static ConcurrentDictionary<string, Delegate> _Delegates = new ConcurrentDictionary<string, Delegate>();

        public static TDelegate GetDelegate<TDelegate>(Type type, string methodName, bool @static = true, params Type[] typeArgs) where TDelegate : class
        {
            // The as-cast yields null rather than throwing if the cached delegate is not a
            // TDelegate.
            return GetDelegate(type, typeof(TDelegate), methodName, @static, typeArgs) as TDelegate;
        }

        public static Delegate GetDelegate(Type type, Type delegateType, string methodName, bool @static = true, params Type[] typeArgs)
        {
            // The key includes every input that affects which method is chosen, so the same name
            // resolved as static and as instance, or with different generic arguments, gets
            // separate entries; type arguments are joined with semicolons.
            var cacheKey = string.Format("{0}*{1}*{2}*{3}*{4}",
                type.FullName,
                methodName,
                delegateType.FullName,
                @static,
                Utils.Join(typeArgs.Select(a => a.FullName), ";"));

            // Lookup and binding run only on a cache miss; if GetMethod throws because nothing
            // matches, GetOrAdd stores nothing for that key and the next call retries.
            return _Delegates.GetOrAdd(cacheKey, _ => {

                var method = GetMethod(type, delegateType, methodName, @static, typeArgs);
                return Delegate.CreateDelegate(delegateType, method);
            });
        }

        public static T GetValue<T>(object target, string memberName)
        {
            // The cast holds because the builder stores a Func<object, T>; members are resolved on
            // the runtime type of target, so a null target throws before any lookup.
            var getAccessor = (Func<object, T>)GetInstancePropertyGetter<T>(target.GetType(), memberName);
            return getAccessor(target);
        }

        public static T GetStaticValue<T>(Type type, string memberName)
        {
            var getAccessor = (Func<T>)GetStaticPropertyGetter<T>(type, memberName);
            return getAccessor();
        }

        public static T GetStaticFieldValue<T>(Type type, string memberName)
        {
            // Unlike the property paths, this reads through an emitted method that loads the field
            // directly, built once per key.
            var getAccessor = (Func<T>)GetStaticFieldGetter<T>(type, memberName);
            return getAccessor();
        }

        public static void SetValue<T>(object target, string memberName, T value)
        {
            // The setter is cached per runtime type, member name and T, so the same property
            // written with a different T builds a second accessor.
            var setAccessor = (Action<object, T>)GetInstancePropertySetter<T>(target.GetType(), memberName);
            setAccessor(target, value);
        }

        private static object GetInstancePropertyGetter<T>(Type type, string memberName)
        {
            var valueType = typeof(T);
            var cacheKey = type.FullName + "*" + memberName + "*" + valueType.FullName + "*" + "Get" + "*" + "Instance";
            return _Delegates.GetOrAdd(cacheKey, _ => {

                // Binding with a null target produces an open instance delegate whose first
                // argument is the object whose getter runs, e.g. Func<Foo, int> for an int
                // property on Foo.
                var delegateType = typeof(Func<,>).MakeGenericType(type, valueType);
                var property = GetProperty(type, memberName);
                var accessor = Delegate.CreateDelegate(delegateType, null, property.GetGetMethod());
                // The wrapper converts its object argument to the declaring type with
                // Convert.ChangeType, then dispatches through dynamic so Invoke binds at runtime
                // against the concrete types; the result is cast back to T.
                Func<object, T> getter = (_target) => {
                    var target = Convert.ChangeType(_target, type);
                    dynamic value = ((dynamic)accessor).Invoke((dynamic)target);
                    return (T)value;
                };
                return getter;
            });
        }

        private static object GetStaticFieldGetter<T>(Type type, string memberName)
        {
            var valueType = typeof(T);
            var cacheKey = type.FullName + "*" + memberName + "*" + valueType.FullName + "*" + "Get" + "*" + "Static";
            return _Delegates.GetOrAdd(cacheKey, _ => {

                var delegateType = typeof(Func<>).MakeGenericType(valueType);
                var field = GetField(type, memberName);
                // The emitted method returns the field value; a static field gives a parameterless
                // method, so it fits Func<T>.
                var getter = CreateGetterMethod(field);
                // For a static field the emitted method declares no parameters, matching Func<T>.
                var accessor = getter.CreateDelegate(delegateType);
                Func<T> getter2 = () => {
                    dynamic value = ((dynamic)accessor).Invoke();
                    return (T)value;
                };
                return getter2;
            });
        }

        private static object GetStaticPropertyGetter<T>(Type type, string memberName)
        {
            var valueType = typeof(T);
            var cacheKey = type.FullName + "*" + memberName + "*" + valueType.FullName + "*" + "Get" + "*" + "Static";
            return _Delegates.GetOrAdd(cacheKey, _ => {

                var delegateType = typeof(Func<>).MakeGenericType(valueType);
                var property = GetProperty(type, memberName);
                // A static getter has no instance, so the delegate is bound with a null target and
                // typed as a parameterless Func.
                var accessor = Delegate.CreateDelegate(delegateType, null, property.GetGetMethod());
                Func<T> getter = () => {
                    dynamic value = ((dynamic)accessor).Invoke();
                    return (T)value;
                };
                return getter;
            });
        }

        private static object GetInstancePropertySetter<T>(Type type, string memberName)
        {
            var valueType = typeof(T);
            var cacheKey = type.FullName + "*" + memberName + "*" + valueType.FullName + "*" + "Set" + "*" + "Instance";
            return _Delegates.GetOrAdd(cacheKey, _ => {

                var delegateType = typeof(Action<,>).MakeGenericType(type, valueType);
                var property = GetProperty(type, memberName);
                // GetSetMethod returns only a public setter; for a property without one it returns
                // null and CreateDelegate throws, so nothing is cached.
                var accessor = Delegate.CreateDelegate(delegateType, null, property.GetSetMethod());
                Action<object, T> setter = (instance, value) => {
                    var _instance = Convert.ChangeType(instance, type);
                    ((dynamic)accessor).Invoke((dynamic)_instance, value);
                };
                return setter;
            });
        }

        private static MethodInfo GetMethod(Type type, Type delegateType, string name, bool @static, Type[] typeArgs)
        {
            // Public and non-public members are both searched; the flag restricts the search to
            // either static or instance methods, never both.
            var bindings = BindingFlags.Public | BindingFlags.NonPublic;
            if (@static) bindings |= BindingFlags.Static;
            else bindings |= BindingFlags.Instance;

            IEnumerable<MethodInfo> methods = type.GetMethods(bindings)
                .Where(a => a.Name == name && a.IsStatic == @static);

            // With no type arguments, only non-generic methods qualify; otherwise, methods with
            // the same generic arity are closed over typeArgs, e.g. Foo<A,B> with {int, string}
            // becomes Foo<int,string> before its parameters are compared.
            if (typeArgs == null || typeArgs.Length == 0)
                methods = methods.Where(a => a.GetGenericArguments().Length == 0);
            else
                methods = methods.Where(a => a.GetGenericArguments().Length == typeArgs.Length)
                    .Select(a => a.MakeGenericMethod(typeArgs));

            // The expected parameter types come from the delegate's Invoke signature; for an
            // instance method, the first delegate parameter is the target, so it is dropped, e.g.
            // Func<Foo, int, string> matches an instance method taking one int.
            var delegateParamTypes = delegateType.GetMethod("Invoke")
                .GetParameters()
                .Select(a => a.ParameterType)
                .ToArray();
            if (!@static) delegateParamTypes = delegateParamTypes.Skip(1).ToArray();

            if (delegateParamTypes == null || delegateParamTypes.Length == 0)
                methods = methods.Where(a => a.GetParameters().Length == 0);
            else
            {
                // Parameter types must match exactly and in order; the return type is not compared
                // here and is left for Delegate.CreateDelegate to check.
                methods = methods.Where(a =>
                {
                    var parameters = a.GetParameters();
                    if (parameters.Length != delegateParamTypes.Length) return false;

                    for (var i = 0; i < parameters.Length; i++)
                    {
                        if (parameters[i].ParameterType != delegateParamTypes[i])
                            return false;
                    }

                    return true;
                });
            }

            // If several overloads still qualify, the first one GetMethods returned is used.
            var method = methods.FirstOrDefault();
            OperationError.ThrowIf(method == null, "EE294DB6B03E", "Method not found: " + name);
            return method;
        }

        private static PropertyInfo GetProperty(Type type, string name)
        {
            // GetProperties with no flags returns only public properties, instance and static; the
            // first with a matching name wins.
            var property = type.GetProperties().Where(a => a.Name == name).FirstOrDefault();
            OperationError.ThrowIf(property == null, "B67A148D3A1F", "Property not found: " + name);
            return property;
        }

        private static FieldInfo GetField(Type type, string name)
        {
            // Like GetProperty, only public fields are searched and the first match is used.
            var field = type.GetFields().Where(a => a.Name == name).FirstOrDefault();
            OperationError.ThrowIf(field == null, "D3FF974CE003", "Field not found: " + name);
            return field;
        }

        private static MethodInfo CreateGetterMethod(FieldInfo field)
        {
            var name = field.ReflectedType.FullName + ".get_" + field.Name;
            // The dynamic method returns the field type and takes the declaring instance as its
            // only argument, unless the field is static; restrictedSkipVisibility lets the IL skip
            // JIT visibility checks on the field.
            var method = new DynamicMethod(name, field.FieldType, field.IsStatic ? Type.EmptyTypes : new Type[] { field.ReflectedType }, restrictedSkipVisibility: true);
            ILGenerator gen = method.GetILGenerator();

            if (field.IsStatic)
            { 
                gen = method.GetILGenerator();
                
                // Ldsfld pushes the static field's value without loading any argument.
                gen.Emit(OpCodes.Ldsfld, field);
            }
            else
            {
                // Loads the instance argument, then reads the field from it.
                gen.Emit(OpCodes.Ldarg_0);
                gen.Emit(OpCodes.Ldfld, field);
            }
            
            gen.Emit(OpCodes.Ret);

            return method;
        }

        private static DynamicMethod CreateSetterMethod(FieldInfo field)
        {
            var name = field.ReflectedType.FullName + ".set_" + field.Name;
            // Both kinds of field share the signature (instance, value); for a static field, only
            // argument 1 is read and argument 0 is ignored.
            var method = new DynamicMethod(name, null, new Type[] { field.ReflectedType, field.FieldType }, restrictedSkipVisibility: true);
            ILGenerator gen = method.GetILGenerator();

            if(field.IsStatic)
            {
                gen.Emit(OpCodes.Ldarg_1);
                gen.Emit(OpCodes.Stsfld, field);

            }
            else
            {
                gen = method.GetILGenerator();
                gen.Emit(OpCodes.Ldarg_0);
                gen.Emit(OpCodes.Ldarg_1);
                gen.Emit(OpCodes.Stfld, field);
            }

            gen.Emit(OpCodes.Ret);

            return method;
        }

        public static bool HasStaticProperty(Type type, string name)
        {
            // True when any public property, instance or static, has this name.
            return type.GetProperties().Any(a => a.Name == name);
        }
    }
}
