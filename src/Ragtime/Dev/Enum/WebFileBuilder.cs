/*
 * Writes the web module for an enum. Internal enums stop after the header, while others also get
 * the type id, metadata, icon and the enum TypeScript from Helper.
 */
using System;
namespace Ragtime.Dev.Enum {
  class WebFileBuilder: WebBuilder<DevObject> {
    public WebFileBuilder(DevObject devObject): base(devObject) { }
    public override void Run()
    {
      Preamble();
      Header();
      if (_.Metadata.Internal) return;
      TypeId(_.Metadata);
      GetMetadata();
      Icon(_.Metadata.Ui);
      Helper.NewEnumBuilder(this, _.Metadata).Run();
    }
  }
}
