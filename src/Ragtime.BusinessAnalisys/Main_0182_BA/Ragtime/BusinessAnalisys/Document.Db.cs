/*
 * Gives Document a database tool derived from RefObjectTool<Document>, and gives each of its table
 * parts, State and Transition, a tool derived from TablePartTool. Each Document.DbTool creates one
 * of each table-part tool and exposes them through its State and Transition fields.
 */
using LinqToDB;
using LinqToDB.SchemaProvider;
using LinqToDB.DataProvider;
using LinqToDB.Data;

namespace Main_0182_BA.Ragtime.BusinessAnalisys
{
    public partial class Document
    {
        /// <summary>Средство,
        /// обслуживающее базу данных сервиса для объекта</summary>
        public class DbTool : global::Ragtime.Data.DbUpgrade.RefObjectTool<Document>
        {
            public State.DbTool State = new State.DbTool();
            public Transition.DbTool Transition = new Transition.DbTool();
        }

        public partial class State
        {
            /// <summary>Средство,
            /// обслуживающее базу данных сервиса для табличной части</summary>
            public class DbTool : global::Ragtime.Data.DbUpgrade.TablePartTool<State>
            {
            }
        }

        public partial class Transition
        {
            /// <summary>
            /// Like State.DbTool, this declares no members, so all of its behaviour comes from
            /// TablePartTool&lt;Transition&gt;.
            /// </summary>
            public class DbTool : global::Ragtime.Data.DbUpgrade.TablePartTool<Transition>
            {
            }
        }
    }
}
