namespace Ragtime.Doc.Static;




/// <summary>
/// A named value shown with a page.
/// </summary>
public class Property
{
    public string Name { get; set; }

    public string Value { get; set; }
}
