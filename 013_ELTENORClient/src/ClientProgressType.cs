/*
 * Progress categories with implicit numbering, so None is zero and User is eight.
 */
namespace ELTENOR.Client
{
    public enum ClientProgressType
    {
        None,
        Overall,
        Launch,
        Background,
        Operation,
        Cloud,
        Local,
        Queued,
        User

    }
}
