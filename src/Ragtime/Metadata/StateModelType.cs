/*
 * Two state model kinds; TransitionFirst is set to 0, so it is the default value.
 */
namespace Ragtime.Metadata
{
    public enum StateModelType
    {
        TransitionFirst = 0,
        StateFirst,
    }
}
