/*
 * Builds a trait's database tool code. For the trait itself, not its table parts, it adds one
 * DbTool field per table part, each named after its part.
 */
using Ragtime.Metadata;

namespace Ragtime.Dev.Trait {
  public class DbToolBuilder: TableLike.DbToolBuilder<DevObject> {

    public DbToolBuilder(DevObject devObject, string tranId) : base(devObject, devObject.Metadata, tranId) {
      ToolMethods = (ITableLike e) => {
        if(e is Metadata.Trait) {
          BlankLine();
          foreach (var part in _.Metadata.TableParts) {
            WriteLine($"public {part.Name}.DbTool {part.Name} = new {part.Name}.DbTool();");
          }
        }
      };
    }

  }
}
