/*
 * Generates the TypeScript module for an entity cloud: a form with one seed block and one block
 * per part. Internal clouds stop after the header. Otherwise it writes the type id, the metadata
 * getter, the GetHead and Get service calls, a show function per part and the CloudForm class. The
 * form's get loads the head for a seed reference to fill the seed model and the per-part counts.
 * Each part block builds a viewer that loads rows through Get and opens rows through that part's
 * show function.
 */
using System.Runtime.CompilerServices;
using Ragtime.Metadata;
using Ragtime.Dev.EntityCloud;
using Ragtime;
using System;

namespace Ragtime.Dev.EntityCloud
{
    class WebFileBuilder: WebBuilder<DevObject>
    {
        public WebFileBuilder(DevObject devObject): base(devObject) { }

        public override void Run()
        {
            Preamble();

            Header();

            if (@_.Metadata.Internal)
                return;

            TypeId(@_.Metadata);

            GetMetadata();

            Methods();

            Form();
        }

        void Methods()
        {
            // Both functions call the Ragtime.EntityCloud service with this cloud's id as typeId.
            // Get also passes the part name, which selects the rows to return.
            WriteLine($@"
        function GetHead(seedRef: string): Promise<{Lib.Ragtime.EntityCloud.HeadDto}> {{
          return {Lib.Ragtime.DataService.Call}<{Lib.Ragtime.EntityCloud.HeadDto}>('Ragtime.EntityCloud', 'GetHead', {{typeId: '{@_.Metadata.Id}', seedRef}}); 
        }}
        function Get(seedRef: string, partName: string): Promise< any[]> {{
          return {Lib.Ragtime.DataService.Call}<any[]>('Ragtime.EntityCloud', 'Get', {{typeId: '{@_.Metadata.Id}', seedRef, partName}});
        }}
      ");

            // A show function is emitted for every part, since the form's part markup always calls
            // show{part.Name}; only parts whose type is a reference object open the item, the
            // others get an empty function.
            foreach (var part in this.@_.Metadata.Parts)
            {
                var type = this.@_.PartType(part);
                if (type.IsRefObject)
                {
                    WriteLine($@"
            export async function show{part.Name}(row: any) {{
              await {Lib.Ragtime.Form.showItem}(`{type.MetadataId}`, row.Ref);
            }}
          ");
                }
                else
                {
                    WriteLine($@"
            export async function show{part.Name}(row: any) {{
            }}
          ");
                }
            }

        }

        void Form()
        {
            BlankLine();
            // When seedRef is missing or equals emptyGuid(), get clears the counts and the seed
            // model instead of calling GetHead; either way it then selects the first block. Block
            // ids are "Seed" and each part name. Captions come from withCount, so caption Orders
            // with count 3 reads "Orders (3)", and reads "Orders (-)" when the count is missing or
            // zero. Each part's markup method reads seedRef at render time.
            WriteLine($@"
        export class CloudForm extends {Lib.Ragtime.BlockForm.BlockForm_} {{
          path: string | `{this.@_.Metadata.FullName}` = `{this.@_.Metadata.FullName}`;
          title = ko.pureComputed(() => this.getTitle());
          icon = ko.observable(`{this.@_.Metadata.Ui.Icon}`);
          priority = '-1000';
          private readonly seedModel = new {new ImportSymbol(@_.SeedType().FullName, "*")}.ItemModel(this);
          private counts = ko.observable({{}} as {Lib.Ragtime.Types.IMap}<number>);

          params = {{ seedRef: ko.observable(null) as KnockoutObservable<string> }};
          setParams(seedRef: string) {{ this.get(seedRef); }}

          async get(seedRef: string) {{
            this.params.seedRef(seedRef);
            if(seedRef && seedRef !== {Lib.Ragtime.Utils.emptyGuid}()) {{
              let head = await GetHead(seedRef);
              this.counts(head.counts);
              this.seedModel.setDto(head.seedDto);
            }}
            else {{
              this.counts({{}});
              this.seedModel.setDto(null);
            }}
            this.selectFirstBlock();
          }}

          protected *getBlocks(): Iterable<{Lib.Ragtime.BlockForm.Block}> {{
            yield {{
              id: ""Seed"",
              type: {Lib.Ragtime.BlockForm.BlockType}.Important,
              markup: () => this.getSeedMarkup()
            }};
            {LINES(@_.Metadata.Parts, part => $@"
              yield {{
                id: `{part.Name}`,
                type: {Lib.Ragtime.BlockForm.BlockType}.Extra,
                caption: this.withCount(`{part.Name}`, `{Caption(part)}`),
                icon: `{Icon(part)}`,
                markup: () => this.get{part.Name}Markup()
              }};
            ")}
          }}

          protected getTitle() {{ return ""Связи: "" + (this.seedModel.Presentation.value() || `{@_.Metadata.Ui.Caption}`); }}

          protected getSeedMarkup() {{
            return (
              <{Lib.Ragtime.Ui.Panel} padding flexDirection=""row"">
                <{Lib.Ragtime.Ui.Title} text=""Документ: "" />
                <{Lib.Ragtime.Ui.Text} value={{this.seedModel.Presentation.value}} />
              </{Lib.Ragtime.Ui.Panel}>
            );
          }}

          {LINES(@_.Metadata.Parts, part => $@"
            protected get{part.Name}Markup(): {Lib.Ragtime.Ui.Control} {{
              let seedRef = this.params.seedRef && this.params.seedRef();
              return {Lib.Ragtime.EntityCloud.createViewer}(
                `{@_.Metadata.Id}`,               
                seedRef,                          
                `{@_.PartType(part).MetadataId}`,
                new {new ImportSymbol(@_.PartType(part).FullName, "*")}.ItemModel(null), 
                () => Get(seedRef, `{part.Name}`),
                (r: any) => show{part.Name}(r)  
              );
            }}
          ")}

          private withCount(partName: string, caption: string): KnockoutObservable<string> {{
            return ko.pureComputed(() => {{
              let counts = this.counts();
              let count = counts[partName];
              return `${{caption}} (${{count ? count : ""-""}})`;
            }});
          }}
        }}
      ");
        }

        /// <summary>
        /// When the part has no caption, falls back to the plural caption of the part's type, and
        /// returns an empty string instead of null.
        /// </summary>
        public string Caption(CloudPart part)
        {
            var result = part.Caption;
            if (result.IsNullOrEmpty())
                result = this.@_.PartType(part).GetMetadataItem<IMetadataObject>().Ui.CaptionPlural;
            return result ?? "";
        }

        /// <summary>
        /// Uses the same fallback for icons, taking the part type's UI icon.
        /// </summary>
        public string Icon(CloudPart part)
        {
            var result = part.Icon;
            if (result.IsNullOrEmpty())
                result = this.@_.PartType(part).GetMetadataItem<IMetadataObject>().Ui.Icon;
            return result ?? "";
        }
    }
}
