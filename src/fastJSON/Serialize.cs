/*
 * Delegate type that turns an object into a string.
 */
namespace fastJSON
{
    public delegate string Serialize(object data);
}
