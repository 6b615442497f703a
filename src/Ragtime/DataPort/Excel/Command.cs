/*
 * Command codes for the Excel data port, numbered 0 (Eof) through 6 (Property).
 */
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.DataPort.Excel
{
	public enum Command
	{
		Eof,
		Add,
		Delele,
		Retain,
		Dup,
		Field,
		Property
	}
}
