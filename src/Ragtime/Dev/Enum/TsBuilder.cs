/*
 * Writes three TypeScript declarations for an enum: an enum of values, an object mapping each
 * value to its name, and one mapping each value to its caption. For a member Red with value 1 and
 * caption Scarlet, the lines are "Red = 1,", "1: `Red`," and "1: `Scarlet`,". Callers can rename
 * the declarations by changing the public name fields before Run.
 */
using System;
using Ragtime;
using Ragtime.Metadata;
namespace Ragtime.Dev.Enum {
  using f = Utils;
  public class TsBuilder<T>: Ragtime.Dev.TsBuilder<T> where T: Ragtime.Dev.DevObject {
    public readonly Ragtime.Metadata.Enum Entity;
    public string Name = "Values";
    public string Captions = "Captions";
    public string Names = "Names";
    public TsBuilder(Ragtime.Dev.TsBuilder<T> owner, Ragtime.Metadata.Enum entity): base(owner) => Entity = entity;
    public override void Run()
    {
      BlankLine();
      using (WriteBlock($"export enum {Name}", " {", "}"))
        WriteLines(Entity.Members, m => $@"{m.Name} = {m.Value},");
      BlankLine();
      using (WriteBlock($"export const {Names} =", " {", "}"))
        WriteLines(Entity.Members, m => $@"{m.Value}: `{m.Name}`,");
      BlankLine();
      using (WriteBlock($"export const {Captions} =", " {", "}"))
        WriteLines(Entity.Members, m => $@"{m.Value}: `{m.Caption}`,");
    }
  }
}
