using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Ragtime.Client;

namespace Ragtime.DataService
{
    /// <summary>
    /// The registry of data service methods and the events raised around each request. A request
    /// raises OnAuthenticate, BeforeRequest, BeforeCalls, then BeforeCall/AfterCall around each
    /// call, and AfterRequest at the end.
    /// </summary>
    public static class Service
    {
        public class MethodEntry
        {
            public string Service;
            public string Name;
            public bool UseDb;
            public MethodInfo Info;
            public Action<Call> Invoke;
        }

        private static readonly Dictionary<string, MethodEntry> _Methods = new Dictionary<string, MethodEntry>(StringComparer.Ordinal);

        public static event Action<Context> OnAuthenticate;
        public static event Action<Context> BeforeRequest;
        public static event Action<Context> BeforeCalls;
        public static event Action<Call> BeforeCall;
        public static event Action<Call> AfterCall;
        public static event Action<Context> AfterRequest;

        internal static void RaiseOnAuthenticate(Context context) => OnAuthenticate?.Invoke(context);
        internal static void RaiseBeforeRequest(Context context) => BeforeRequest?.Invoke(context);
        internal static void RaiseBeforeCalls(Context context) => BeforeCalls?.Invoke(context);
        internal static void RaiseBeforeCall(Call call) => BeforeCall?.Invoke(call);
        internal static void RaiseAfterCall(Call call) => AfterCall?.Invoke(call);
        internal static void RaiseAfterRequest(Context context) => AfterRequest?.Invoke(context);

        /// <summary>
        /// Registers the [Method] statics of the unit's [Service] classes (named by the attribute or
        /// the method; they take a Call) and the [Ui] methods of every class (service = the class's
        /// full name, arguments bound by parameter name).
        /// </summary>
        public static void Initialize(Runtime.Unit unit)
        {
            const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            const BindingFlags all = statics | BindingFlags.Instance;

            // Open generic classes have no methods to call; a partial class may carry its
            // [Service] on several parts.
            foreach (var type in unit.NamedTypes.Where(t => !t.ContainsGenericParameters))
            {
                foreach (var service in type.GetCustomAttributes<ServiceAttribute>(false).Select(a => a.Name).Distinct())
                {
                    foreach (var method in type.GetMethods(statics))
                    {
                        var attribute = method.GetCustomAttribute<MethodAttribute>(false);
                        if (attribute == null)
                            continue;

                        var parameters = method.GetParameters();
                        OperationError.ThrowIf(
                            parameters.Length != 1 || parameters[0].ParameterType != typeof(Call),
                            "7F3D20A4C61B", () => $"{type.FullName}.{method.Name}: a data service method takes one {typeof(Call).FullName}");

                        Register(new MethodEntry
                        {
                            Service = service,
                            Name = attribute.Name ?? method.Name,
                            UseDb = attribute.UseDb,
                            Info = method,
                            Invoke = (Action<Call>)method.CreateDelegate(typeof(Action<Call>))
                        });
                    }
                }

                foreach (var method in type.GetMethods(all))
                {
                    var attribute = method.GetCustomAttribute<UiAttribute>(false);
                    if (attribute == null || method.IsGenericMethodDefinition)
                        continue;

                    Register(new MethodEntry
                    {
                        Service = type.FullName.Replace('+', '.'),
                        Name = method.Name,
                        UseDb = attribute.UseDb,
                        Info = method,
                        Invoke = call => InvokeUi(method, call)
                    });
                }
            }
        }

        public static bool TryGetMethod(string service, string method, out MethodEntry value) =>
            _Methods.TryGetValue(Key(service, method), out value);

        private static void Register(MethodEntry method)
        {
            lock (_Methods)
            {
                var key = Key(method.Service, method.Name);
                OperationError.ThrowIf(_Methods.ContainsKey(key),
                    "B25E0C9D7A41", () => $"Data service method registered twice: {method.Service}.{method.Name}");
                _Methods[key] = method;
            }
        }

        private static string Key(string service, string method) => service + "\n" + method;

        /// <summary>
        /// Binds the arguments by name (a missing one gets its default), calls the method (on "this"
        /// for an instance method, which is sent back changed), waits for a task, and sets its value
        /// as the result.
        /// </summary>
        private static void InvokeUi(MethodInfo method, Call call)
        {
            var args = method.GetParameters()
                .Select(p => call.HasParam(p.Name) ? call.GetParam(p.Name, p.ParameterType)
                    : p.HasDefaultValue ? p.DefaultValue
                    : p.ParameterType.IsValueType ? System.Activator.CreateInstance(p.ParameterType) : null)
                .ToArray();

            object target = method.IsStatic ? null : call.GetThis(method.DeclaringType);
            OperationError.ThrowIf(!method.IsStatic && target == null,
                "E1A4C7735B08", () => $"{call.Service}.{call.Method}: no \"this\" given");

            object result;
            try
            {
                result = method.Invoke(target, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }

            if (result is Task task)
            {
                task.GetAwaiter().GetResult();
                result = method.ReturnType.IsGenericType ? method.ReturnType.GetProperty("Result").GetValue(task) : null;
            }

            if (method.ReturnType != typeof(void) && method.ReturnType != typeof(Task))
                call.SetResult(result);
            if (target != null)
                call.SetThis(target);
        }
    }
}
