namespace Ragtime.Rm.Pd.Ragtime.Private
{
    using global::Ragtime.Runtime;
    using System;
    using System.CodeDom.Compiler;

    /// <summary>
    /// Инициализация для <see cref="Doc"/>
    /// </summary>
    [GeneratedCode("Ragtime", "0")]
    internal static class _4b2dcc8e3afe48ccac98c5005908b954_Init
    {
        /// <summary>
        /// Инициализация
        /// </summary>
        [InitAttribute]
        static void Initialize()
        {
            global::Ragtime.Presentation.Service.RegisterProvider(Guid.Parse("4b2dcc8e-3afe-48cc-ac98-c5005908b954"), Doc.PresentationProvider.Provider);
        }
    }
}
