/*
 * Runs at runtime init to prepare Array for DocumentType and register the enum presentation
 * provider under a fixed GUID, then at content init updates enum records keyed by that GUID.
 */
using Ragtime;
using System;
using System.Data.Common;
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Linq;

using System.CodeDom.Compiler;
namespace Ragtime.Private {
  internal static class _838351c9c51f41e4b2e6a63a9732494d_Init {
    [Ragtime.Runtime.InitAttribute]
    static void Initialize() {
      Array<Ragtime.BusinessAnalisys.DocumentType>.Initialize();
      Ragtime.Presentation.Service.RegisterProvider(Guid.Parse("838351c9-c51f-41e4-b2e6-a63a9732494d"), Ragtime.Enum.Presentation.Provider);
    }
    [Ragtime.Runtime.InitContentAttribute]
    static void InitializeContent() {
      // This GUID must match the one registered in Initialize so that both calls refer to the same
      // enum.
      Ragtime.Enum.Record.Update(Guid.Parse("838351c9-c51f-41e4-b2e6-a63a9732494d"));
    }
  }
}
