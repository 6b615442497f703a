/*
 * Binds static Resource fields in a unit's assembly to content kept in a LiteDB-backed container.
 * The static Initialize first loads the files listed in the unit's manifest into the container. It
 * then walks the container's list for that unit, finds each named static field by reflection and
 * gives the Resource held there its id. The instance getters read by that id from
 * Application.Database, so they find content only after Initialize has run. SoapServiceAttribute
 * stores a service path that always starts with "/".
 */
using LiteDB;
using System; using System.Linq;
using System.IO;
using System.Text;
using System.Reflection;

namespace Ragtime.Runtime
{

    public sealed class Resource
    {

        #region Class fields

        public static void Initialize(LiteDatabase db, Unit unit)
        {
            var dbres = new Ragtime.Resource.Container(db);
            // The files that the unit's manifest lists (paths from the unit's folder) are loaded
            // into the store first; Upsert skips a file whose date is unchanged.
            foreach (var item in unit.Manifest.ResourceRefs ?? new Ragtime.Unit.ResourceRef[0])
                dbres.Upsert(unit.Name, item.ClassName, item.MemberName, Path.Combine(Path.GetDirectoryName(unit.Assembly.Location), item.FilePath));
            var list = dbres.GetList(unit.Name);
            foreach (var item in list)
            {
                // The listed class must exist, since GetType with true throws otherwise. The named
                // static field, public or not, must exist and hold a Resource.
                var t = unit.Assembly.GetType(item.ClassName, true);
                var f = t.GetField(item.MemberName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                var res = f.GetValue(null) as Resource;
                res.Initialize(item.Id);
            }
        }

        #endregion


        #region Class methods

        private String _Id;

        /// <summary>
        /// Set by the static Initialize; before that call _Id is null.
        /// </summary>
        public void Initialize(String id) => _Id = id;

        public Byte[] GetBytes() => GetBytes(true);

        /// <summary>
        /// With throwException false, a missing resource comes back as null instead of raising.
        /// </summary>
        public Byte[] GetBytes(Boolean throwException)
        {
            var container = new Ragtime.Resource.Container(Application.Database);
            var content = container.GetBytes(_Id);
            OperationError.ThrowIf(content == null && throwException, "1DB8C24277FD", "Resource not found: " + _Id);
            return content;
        }

        public Stream GetStream(Boolean throwException = true) 
        {
            var container = new Ragtime.Resource.Container(Application.Database);
            var content = container.GetStream(_Id);
            OperationError.ThrowIf(content == null && throwException, "1DB8C24277FD", "Resource not found: " + _Id);
            return content;
        }

        /// <summary>
        /// The bytes are passed to FromUtf8. A null result from GetBytes passes through as null.
        /// </summary>
        public String GetString(Boolean throwException = true)
        {
            var content = GetBytes(throwException);
            return content != null ? content.FromUtf8() : null;
        }


        #endregion

        public Resource(String fileName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class SoapServiceAttribute : Attribute
    {
        public readonly String Path;

        /// <summary>
        /// A path without a leading slash gets one, so "svc" becomes "/svc".
        /// </summary>
        public SoapServiceAttribute(String path)
        {
            Path = path;
            if (!Path.StartsWith("/"))
                Path = "/" + Path;
        }
    }
}
