/*
 * Holds named filter values for a balance query and turns them into SQL conditions and matching
 * LinqToDB parameters. Set stores or clears a value. GetExpression and GetParameters derive
 * parameter names the same way, so the names in the SQL text match the parameters passed at
 * execution, and an array expands to one parameter per element.
 */
using System.Collections.Generic;
using System.Linq;
using Ragtime.Data;
using Ragtime.Serialization;

namespace Ragtime.AccReg
{
    class Filter
    {
        /// <summary>
        /// GetExpression looks up column names here, so a filter name missing from this map throws
        /// KeyNotFoundException.
        /// </summary>
        IReadOnlyDictionary<string, IColumnDeclaration> _Columns;
        Dictionary<string, object> _Data = new Dictionary<string, object>();

        public Filter(IReadOnlyDictionary<string, IColumnDeclaration> columns)
        {
            _Columns = columns;
        }

        public void Set(string name, object value)
        {
            if (value != null)
            {
                // Enum values are stored as int so they bind as numbers.
                if (value.GetType().IsEnum) value = (int)value;
                _Data[name] = value;
            }
            else _Data.Remove(name);
        }

        public IEnumerable<string> Names => _Data.Keys;

        /// <summary>
        /// Throws if the name has not been set.
        /// </summary>
        public bool IsArray(string name) => _Data[name].GetType().IsArray;

        public string GetExpression(string name, string table)
        {
            if(!IsArray(name)) return table + "." + Ident(_Columns[name].Name) + " = " + Param(name);

            var values = (object[])_Data[name];
            // Example: [3, 7] under "Store" gives T.Store IN (Store0, Store1), with parameter
            // markers as the provider writes them. An empty array gives (1 = 1) and no parameters.
            return values.Length == 0 ? "(1 = 1)" : table + "." + Ident(_Columns[name].Name) + " IN (" + Utils.Join(values.Select((_, i) => $"{Param(name)}{i}"), ", ") + ")";
        }

        public IEnumerable<LinqToDB.Data.DataParameter> GetParameters()
        {
            return _Data.Keys.SelectMany(a => GetParameters(a));
        }

        public IEnumerable<LinqToDB.Data.DataParameter> GetParameters(string name)
        {
            if (!IsArray(name)) return new[]{new LinqToDB.Data.DataParameter(name, _Data[name])};

            var values = (object[]) _Data[name];
            return values.Select((a,i) => new LinqToDB.Data.DataParameter($"{name}{i}", a));
        }


        static string Ident(string value) => Database.Current.Provider.Ident(value);
        static string Param(string value) => Database.Current.Provider.Param(value);

    }
}
