/*
 * At startup, initializes the Log.Lifetime array and registers the enum presentation provider
 * under a fixed GUID; content initialization then updates enum records for that same GUID.
 */
using Ragtime.Runtime;
using LinqToDB;
using System;
using Ragtime.Presentation;
using Ragtime.Enum;
namespace Ragtime.Private
{
  internal static class _47f0726cd05846368786e5f966093b3f_Init
  {
    [Init]
    private static void Initialize()
    {
      Array<Log.Lifetime>.Initialize();
      Service.RegisterProvider(Guid.Parse("47f0726c-d058-4636-8786-e5f966093b3f"), Ragtime.Enum.Presentation.Provider);
    }

    [InitContent]
    private static void InitializeContent()
    {
      // Uses the same GUID string as the provider registration in Initialize, so keep the two in
      // step.
      Ragtime.Enum.Record.Update(Guid.Parse("47f0726c-d058-4636-8786-e5f966093b3f"));
    }
  }
}
