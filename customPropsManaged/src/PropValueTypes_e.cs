/*
 * Lists the value kinds a property can hold, each with a fixed number.
 */
namespace customPropsManaged
{
    public enum PropValueTypes_e
    {
        Text = 30,
        Date = 64,
        Number = 3,
        YesOrNo = 11,
    }
}
