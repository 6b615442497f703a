/*
 * Plain data holder with a description, C# definition text, a ComDeclaration string function and
 * ComBody text.
 */
using System;

namespace Ragtime.Dev
{
  public class CliMethod
	{
    // ----------------------------------------------------------------------
    public String Description;
    public String CsDefinition;
    public Func< String, String > ComDeclaration;
    public String ComBody;

  }
}
