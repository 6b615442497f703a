namespace Ragtime.Rm.Pd.Ragtime.Private
{
    using global::Ragtime.Runtime;
    using System;
    using System.CodeDom.Compiler;

    /// <summary>
    /// Инициализация для <see cref="DocType"/>
    /// </summary>
    [GeneratedCode("Ragtime", "0")]
    internal static class _9a5df5a6f0234c76a7ad48de76605403_Init
    {
        /// <summary>
        /// Инициализация
        /// </summary>
        [InitAttribute]
        static void Initialize()
        {
            global::Ragtime.Presentation.Service.RegisterProvider(Guid.Parse("9a5df5a6-f023-4c76-a7ad-48de76605403"), DocType.PresentationProvider.Provider);
        }
    }
}
