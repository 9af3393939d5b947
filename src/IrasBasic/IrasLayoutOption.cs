/*
 * Names the two layouts the app can use: phone and tablet.
 */
namespace IrasBasic
{
    public enum IrasLayoutOption
    {
        Phone,
        Tablet
    }


}
