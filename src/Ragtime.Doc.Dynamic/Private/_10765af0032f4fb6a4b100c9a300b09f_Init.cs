// Do not modify this file. Changes may cause incorrect behavior or compilation error and will be lost if the code is regenerated.

namespace Ragtime.Private
{
	/// <summary>
	/// Registers this package's presentation provider at startup and refreshes its content records,
	/// both under one package id.
	/// </summary>
	static class _10765af0032f4fb6a4b100c9a300b09f_Init
	{
		// Initialize static class variables.
		[global::Ragtime.Runtime.InitAttribute]
		static void Initialize()
		{
			Array<global::Ragtime.Doc.Dynamic.ContentType>.Initialize();
			// The same id is passed to the content update, so both must change together.
			global::Ragtime.Presentation.Service.RegisterProvider(new global::System.Guid( "10765af0-032f-4fb6-a4b1-00c9a300b09f" ), global::Ragtime.Enum.Presentation.Provider);
		}

		// Initialize content records.
		[global::Ragtime.Runtime.InitContentAttribute]
		static void InitializeContent()
		{
			global::Ragtime.Enum.Record.Update(new global::System.Guid( "10765af0-032f-4fb6-a4b1-00c9a300b09f" ));
		}
	}
}
