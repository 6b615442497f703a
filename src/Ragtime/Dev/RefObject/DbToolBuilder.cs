/*
 * Configures the shared table-like database tool builder for reference objects by supplying two
 * callbacks. One writes a state enum next to the class, and the other adds one DbTool field per
 * table part.
 */
using Ragtime.Metadata;
using Ragtime.Dev.RuleSet;
using Ragtime.Dev.TableViewer;

namespace Ragtime.Dev.RefObject {
  public class DbToolBuilder: Ragtime.Dev.TableLike.DbToolBuilder<DevObject> {
    public DbToolBuilder(DevObject devObject, string tranId) : base(devObject, devObject.Metadata, tranId) {
      ClassSatellite = e => {
        if(e is Ragtime.Metadata.RefObject) {
          BlankLine();
          using(WriteBlock($"public enum {@_.Metadata.Name}State")) {
            foreach(var member in @_.Metadata.StateModel.StateEnum.Members) {
              XmlDoc(member.Doc);
              WriteLine($"{member.Name} = {member.Value},");
            }
          }
          // The enum is written here, so its full name is removed from Dependencies.
          Dependencies.Remove(@_.Metadata.FullName+"State");
        }
      };
      ToolMethods = e => {
        if(e is Ragtime.Metadata.RefObject) {
          BlankLine();
          foreach(var tablePart in @_.Metadata.TableParts) {
            WriteLine($"public {tablePart.Name}.DbTool {tablePart.Name} = new {tablePart.Name}.DbTool();");
          }
        }
      };
    }
  }
}
