namespace Ragtime.Assignments
{
	/// <summary>
	/// Marks a trait that makes an Assignment a particular kind of assignment; Service.Create
	/// accepts only such traits, so an assignment is never given an unrelated trait.
	/// </summary>
	public interface IAssignment
	{
	}
}
