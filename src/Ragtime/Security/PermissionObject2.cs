
namespace Ragtime.Security
{
    /// <summary>
    /// أوبجكت صلاحيات إصدار 2
    /// </summary>
    /// <remarks>
    /// إضافة خاصية الإجراءات على عنصر الصلاحيات
    /// </remarks>
    public class PermissionObject2 : PermissionObject
    {
        /// <summary>العنوان</summary>
        public string Caption;

        /// <summary>الوصف</summary>
        public string Description;

        /// <summary>قائمة المجلدات</summary>
        public string[] Folders;

        /// <summary>قائمة الإجراءات</summary>
        public IAction[] Actions;

        /// <summary>أنشئ</summary>
        /// <param name="fullName">الاسم الكامل</param>
        public PermissionObject2(string fullName) : base(fullName)
        { }

        /// <summary>أنشئ</summary>
        /// <param name="name">الاسم</param>
        /// <param name="param">البارامترات</param>
        public PermissionObject2(string name, string param) : base(name, param)
        { }
    }
}
