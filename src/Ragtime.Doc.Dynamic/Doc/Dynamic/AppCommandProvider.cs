/*
 * Builds one command per Book record, each routed to the same show-book handler under a fixed
 * guard and the view action, and registers this provider as a service during initialization.
 */
using Ragtime.Runtime;
using System;
using System.Linq;

namespace Ragtime.Doc.Dynamic
{
	public class AppCommandProvider : IAppCommandProvider
	{
		Ragtime.Unit.Command[] IAppCommandProvider.Get()
		{
			// The book Id is embedded in Id, Name and Label, tying each command to its record.
			return Book.Records().ToArray().Select( book => 
			{
				var cmd = new Ragtime.Unit.Command();
				cmd.Id = "Ragtime.Doc.Dynamic.Book." + book.Id;
				cmd.Name = "Ragtime.Doc.Dynamic.Book." + book.Id;
				cmd.Text = book.Description;
				cmd.ModuleName = "Ragtime.Doc.Dynamic/Src/Book";
				cmd.HandlerExpression = "handleShowBookCommand";
				cmd.GuardId = new Guid("47BE3369-0301-4F5E-9E6B-30B9AFB044EB");
				cmd.ActionId =  Ragtime.Security.ViewAction.ID;
				cmd.Label = "{ Name: \"" + book.Id + "\" }";

				return cmd;
			} ).ToArray();
		}

		[Ragtime.Runtime.InitAttribute]
		static void Initialize()
		{
			// Registration happens at startup.
			Ragtime.Services.Add<Ragtime.IAppCommandProvider>(new AppCommandProvider());
		}
	}
}
